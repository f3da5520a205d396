// The example's level, reached from the menu's new game.
using UnityEngine;

public static partial class Scenes
{
	static void BuildLevel()
	{
		Config(Level, Menu, GameStates.Explore);
		Library("level");
		Obj("SpawnPoint").AddComponent<SpawnPoint>();
		var louise = Obj("Louise");
		var mouth = Obj("Mouth", louise);
		mouth.AddComponent<AudioSource>();
		mouth.AddComponent<AudioGameObject>();
		louise.AddComponent<AudioSource>();
		louise.AddComponent<Louise>();
		StoryObjects();
		DangerObjects();
	}
}
