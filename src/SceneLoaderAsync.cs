using UnityEngine;
using System.Collections;

/// <summary>
/// Script of the scene "Nav - SceneLoader": cleans up, says it is loading, loads the next scene's asset
/// bundles, then loads that scene.
/// </summary>
public class SceneLoaderAsync : MonoBehaviour {

	public static int nextSceneIndex = -1;
	public static bool sayLoading = true;

	public AudioClip loadingSound;

	IEnumerator Start () {
		GameController game = GameController.current;
		game.CleanForLoading ();
		if (sayLoading) {
			game.audioSFX.PlayOneShot (loadingSound);
		}
		sayLoading = true;

		bool loaded = false;
		game.assetBundles.DoneLoadingNextSceneBundles = () => { loaded = true; };
		SceneDescriptor next = game.gameData.buildConfig.getSceneDescriptor (nextSceneIndex);
		game.assetBundles.LoadNextSceneABundles (Resources.Load<SceneData> (next.sceneDataPath), game.gameData.lang);
		while (!loaded) {
			yield return null;
		}
		Application.LoadLevel (nextSceneIndex);
	}
}
