using UnityEngine;

/// <summary>
/// One in each scene: it starts the scene (the game once, the hero at its spawn, the scene events and the
/// scene's first state) and knows which scene comes next.
/// </summary>
public class SceneConfig : MonoBehaviour {

	public static SceneConfig current;
	public static string currentFullSceneName;

	public int currentSceneIndex;
	public int nextSceneIndex = -1;
	public bool nextIsTheEnd;
	public FloorTypes defaultFloorType;
	public GameStates startState = GameStates.NULL;

	void Awake () {
		current = this;
	}

	void Start () {
		GameController game = GameController.current;
		if (!game.hasStarted) {
			game.DoStart ();
			game.hasStarted = true;
		}
		SceneDescriptor scene = game.gameData.buildConfig.getSceneDescriptor (currentSceneIndex);
		currentFullSceneName = game.gameData.currentScene = scene.fullName;
		game.canLoadNewScene = true;
		game.setupHeroAtSpawn ();
		if (GameController.onSceneStarted != null) {
			GameController.onSceneStarted (scene);
		}
		game.state = startState;
		if (game.onGameStarted != null) {
			game.onGameStarted ();
		}
		Hero.current.MasterFade (true);
	}

	public void TransportToNextScene () {
		GameController.current.LoadScene (nextSceneIndex);
	}
}
