/*
 * Holds the player's persistent progress and settings in memory, mirrors them to Unity
 * PlayerPrefs, and builds the ordered list of playable scenes from the active build. The
 * constructor registers itself as the static instance, loads stats, and upgrades stored data older
 * than gameDataVersion. It then walks the scene chain and finally reloads every setting from
 * prefs. Changes are persisted through Sync, which writes the settings and reads them straight
 * back, so the fields are reloaded from what was stored. Stats live under separate keys and are
 * saved by WriteFULLStats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameData {

	/// <summary>
	/// Set by each constructor call, so the most recently built GameData is the one other code
	/// reaches through instance.
	/// </summary>
	public static GameData instance = null;
	public bool debug = true;
	public BuildConfig buildConfig;
	public List<SceneDescriptor> gameScenes;
	public List<SceneDescriptor> allScenes;
	public GameController game;
	public string currentScene;
	public bool firstLoadDone;
	public double lastStarted = -1;
	public bool menuPassed;
	public bool saveExists;
	public string lastSavedScene = string.Empty;
	public double lastLivesAddedTime = -1;
	public float nextLivesTime = -1;
	public bool allCreditsRead;
	public Lang lang = Lang.NULL;
	public bool vibration = true;
	public bool screen = true;
	public bool isLoggedIn;
	public HeroStats stats;

	/// <summary>
	/// Current layout of the stored data; a lower saved gameDataVersion triggers UpgradeData, and
	/// Sync stamps this value into prefs.
	/// </summary>
	public int gameDataVersion = 3;

	// the application version when the player prefs were last saved.
	public string savedApplicationVersion = string.Empty;

	public GameData (GameController game, BuildConfig bc) {
		GameData.instance = this;
		// GetInt returns the given default 0 when the key is missing, so a fresh install reads
		// false.
		this.firstLoadDone = PlayerPrefs.GetInt ("firstLoadDone", 0) == 1 ? true : false;
		this.isLoggedIn = PlayerPrefs.GetInt ("isLoggedIn", 0) == 1 ? true : false;

		// God mode follows the stored login flag; with it on, GameOver skips the remaining-lives
		// announcement.
		GameController.godMode = this.isLoggedIn;

		string langStr = PlayerPrefs.GetString ("lang");
		if (string.IsNullOrEmpty (langStr)) {
			this.lang = Lang.NULL;
		} else {
			// Enum.Parse throws if the stored text is not a Lang name.
			this.lang = (Lang)System.Enum.Parse (typeof(Lang), langStr);
		}
		GameController.current.lang = this.lang;


		this.stats = new HeroStats ();
		// Stats are read before the version check so that UpgradeData can replace them with
		// defaults and write them back.
		this.ReadFULLStats ();

		// A missing key reads as 0, so a first run also goes through UpgradeData.
		int savedGameDataVersion = PlayerPrefs.GetInt ("gameDataVersion");
		if (savedGameDataVersion < gameDataVersion) {
			UpgradeData (savedGameDataVersion);
		}



		// The start time is written to prefs before ReadPlayerPrefs runs at the end, so the
		// read-back keeps this session's value instead of an older one.
		this.lastStarted = double.Parse (Utils.TimeMS ());
		PlayerPrefs.SetString ("lastStarted", this.lastStarted.ToString ());

		this.game = game;
		this.buildConfig = bc;

		this.gameScenes = new List<SceneDescriptor> ();
		this.allScenes = new List<SceneDescriptor> ();
		// Scenes of the active build sorted by index; scenes[0] below requires the build to have
		// at least one scene.
		List<SceneDescriptor> scenes = this.buildConfig.builds [this.buildConfig.activeBuildIndex].scenes.OrderBy (s => s.index).ToList ();

		SceneDescriptor currentScene = scenes [0];
		SceneDescriptor nextScene = currentScene;
		int nextSceneID = -1;

		this.allScenes = scenes.ToList ();

		// Walks the nextSceneID chain from the first scene, collecting enabled, saveable scenes in
		// play order; disabled scenes are skipped by following nextSceneIndex instead. The loop
		// runs Count times, so a chain longer than that is cut short and a cycle just repeats
		// scenes.
		for (int i = 0; i < scenes.Count; i++) {
			if (nextScene.enabled) {
				if (nextScene.canSave) {
					this.gameScenes.Add (nextScene);
				}
				nextSceneID = nextScene.nextSceneID;
				// There is no break, so if several scenes share the ID the last one wins, and if
				// none matches nextScene stays the same and is visited again on the next pass.
				foreach (SceneDescriptor desc in scenes) {
					if (desc.sceneID == nextSceneID) {
						nextScene = desc;
					}
				}
			} else {
				int nextSceneIndex = nextScene.nextSceneIndex;
				foreach (SceneDescriptor desc in scenes) {
					if (desc.index == nextSceneIndex) {
						nextScene = desc;
					}
				}
			}
		}

		// Runs last, so the settings re-read from prefs replace the values set earlier; an unset
		// lang becomes FR here even though it was NULL above.
		this.ReadPlayerPrefs ();
	}

	/* METHODS */


	private void UpgradeData (int fromVersion) {
		Debug.Log ("[GameData] local data in player prefs doesn't look up to date... will try to upgrade.");

		// from anything to basic stats and new stats system.
		if (fromVersion < 3) {
			// full reset
			this.stats = new HeroStats ();
			this.stats.copyFrom (Hero.current.heroDefaultStats);

			// FullReset ends in Sync, which stores gameDataVersion 3, so the upgrade does not
			// repeat on the next launch; stats are written separately because FullReset does not
			// touch them.
			this.FullReset ();
			this.WriteFULLStats ();
		}

	}

	/// <summary>
	/// Linear search over all build scenes, enabled or not; returns the first match or null.
	/// </summary>
	public SceneDescriptor GetScene (string sceneFullName) {
		foreach (SceneDescriptor scene in this.allScenes) {
			if (scene.fullName == sceneFullName) {
				return scene;
			}
		}
		return null;
	}

	public SceneDescriptor GetScene (int index) {
		foreach (SceneDescriptor scene in this.allScenes) {
			if (scene.index == index) {
				return scene;
			}
		}
		return null;
	}

	/// <summary>
	/// Searches only the enabled, saveable scenes gathered by the constructor.
	/// </summary>
	public SceneDescriptor GetGameScene (string sceneFullName) {
		foreach (SceneDescriptor scene in this.gameScenes) {
			if (scene.fullName == sceneFullName) {
				return scene;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the scene's own index field, not its position in gameScenes.
	/// </summary>
	public SceneDescriptor GetGameScene (int index) {
		foreach (SceneDescriptor scene in this.gameScenes) {
			if (scene.index == index) {
				return scene;
			}
		}
		return null;
	}

	/// <summary>
	/// True when sd lies at or after the last saved scene in play order. Example with gameScenes
	/// [A, B, C] and B saved: C and B give true, A gives false. A scene outside gameScenes, or
	/// null, gives false; if the saved scene can't be found, the comparison is against position 0,
	/// so any game scene counts.
	/// </summary>
	public bool IsAfterLastSaved (SceneDescriptor sd) {
		int index = this.gameScenes.IndexOf (sd);
		if (index == -1) {
			return false;
		}

		// getLastSavedScene re-reads PlayerPrefs, replacing any unsynced in-memory settings.
		int lastIndex = this.gameScenes.IndexOf (this.getLastSavedScene ());
		if (lastIndex == -1) {
			lastIndex = 0;
		}

		if (index >= lastIndex) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Restores the hero's default stats, clears both life timers to -1 and saves them at once.
	/// </summary>
	public void StatsReset () {
		this.stats.copyFrom (Hero.current.heroDefaultStats);
		this.nextLivesTime = -1;
		this.lastLivesAddedTime = -1;

		this.WriteFULLStats ();
	}

	/// <summary>
	/// Missing keys read as 0, so stats that were never saved come back as zero.
	/// </summary>
	public void ReadFULLStats () {
		this.nextLivesTime = PlayerPrefs.GetFloat ("nextLivesTime");
		this.lastLivesAddedTime = Utils.StringToDouble (PlayerPrefs.GetString ("lastLivesAddedTime"));
		this.stats.armor = PlayerPrefs.GetInt ("stats.armor");
		this.stats.attack = PlayerPrefs.GetInt ("stats.attack");
		this.stats.lives = PlayerPrefs.GetInt ("stats.lives");
		this.stats.boughtLives = PlayerPrefs.GetInt ("stats.boughtLives");
		this.stats.defense = PlayerPrefs.GetInt ("stats.defense");
	}

	public void WriteFULLStats () {
		PlayerPrefs.SetFloat ("nextLivesTime", this.nextLivesTime);
		PlayerPrefs.SetString ("lastLivesAddedTime", Utils.DoubleToString (this.lastLivesAddedTime));
		PlayerPrefs.SetInt ("stats.armor", this.stats.armor);
		PlayerPrefs.SetInt ("stats.attack", this.stats.attack);
		PlayerPrefs.SetInt ("stats.lives", this.stats.lives);
		PlayerPrefs.SetInt ("stats.boughtLives", this.stats.boughtLives);
		PlayerPrefs.SetInt ("stats.defense", this.stats.defense);
	}

	/// <summary>
	/// isLoggedIn is not written here; only FullReset stores it, and savedApplicationVersion is
	/// written by Sync.
	/// </summary>
	public void WritePlayerPrefs () {
		PlayerPrefs.SetInt ("firstLoadDone", this.firstLoadDone ? 1 : 0);
		PlayerPrefs.SetInt ("menuPassed", this.menuPassed ? 1 : 0);
		PlayerPrefs.SetInt ("saveExists", this.saveExists ? 1 : 0);
		PlayerPrefs.SetString ("lastSavedScene", this.lastSavedScene);
		PlayerPrefs.SetString ("lastStarted", this.lastStarted.ToString ());

		PlayerPrefs.SetString ("lang", this.lang.ToString ());
		PlayerPrefs.SetInt ("vibration", this.vibration ? 1 : 0);
		PlayerPrefs.SetInt ("screen", this.screen ? 1 : 0);

		PlayerPrefs.SetInt ("allCreditsRead", this.allCreditsRead ? 1 : 0);
	}

	public void ReadPlayerPrefs () {
		this.firstLoadDone = PlayerPrefs.GetInt ("firstLoadDone") == 1;
		this.menuPassed = PlayerPrefs.GetInt ("menuPassed") == 1;
		this.saveExists = PlayerPrefs.GetInt ("saveExists") == 1;
		this.lastSavedScene = PlayerPrefs.GetString ("lastSavedScene");
		// TryParse leaves lastStarted at 0 when the stored text is missing or not a number.
		double.TryParse (PlayerPrefs.GetString ("lastStarted"), out this.lastStarted);

		string langStr = PlayerPrefs.GetString ("lang");
		// An empty lang falls back to FR here, unlike the constructor, which keeps NULL;
		// GameController's lang is updated to match.
		if (!string.IsNullOrEmpty (langStr)) {
			this.lang = (Lang)System.Enum.Parse (typeof(Lang), PlayerPrefs.GetString ("lang"));
		} else {
			this.lang = Lang.FR;
		}
		GameController.current.lang = this.lang;
		this.vibration = PlayerPrefs.GetInt ("vibration") == 1;
		this.screen = PlayerPrefs.GetInt ("screen") == 1;

		this.savedApplicationVersion = PlayerPrefs.GetString ("savedApplicationVersion");

		this.allCreditsRead = PlayerPrefs.GetInt ("allCreditsRead") == 1;
	}

	/// <summary>
	/// Clears only the saved progress and persists it; settings and stats stay as they are.
	/// </summary>
	public void Reset () {
		this.saveExists = false;
		this.lastSavedScene = string.Empty;
		this.Sync ();
	}

	/// <summary>
	/// Returns progress, login and settings to first-run defaults and persists them; stats are left
	/// to the caller.
	/// </summary>
	public void FullReset () {
		this.saveExists = false;
		this.lastSavedScene = string.Empty;
		this.firstLoadDone = false;
		this.isLoggedIn = false;
		GameController.godMode = false;
		PlayerPrefs.SetInt ("firstLoadDone", this.firstLoadDone ? 1 : 0);
		PlayerPrefs.SetInt ("isLoggedIn", this.isLoggedIn ? 1 : 0);
		this.lastStarted = double.Parse (Utils.TimeMS ());

		this.lang = Lang.FR;
		this.vibration = true;
		this.screen = true;

		// Stamps the running version so the Sync below stores it.
		this.savedApplicationVersion = GameController.VERSION;

		this.allCreditsRead = false;

		this.Sync ();
	}

	/// <summary>
	/// Writes the version keys and all settings, then reads them back so the fields reflect what is
	/// stored.
	/// </summary>
	public void Sync () {
		PlayerPrefs.SetInt ("gameDataVersion", this.gameDataVersion);
		PlayerPrefs.SetString ("savedApplicationVersion", this.savedApplicationVersion);

		this.WritePlayerPrefs ();
		this.ReadPlayerPrefs ();
		this.Log ();
	}

	/// <summary>
	/// Saves only when the current scene is a game scene at or after the last save, so replaying an
	/// earlier scene does not move the save back.
	/// </summary>
	public void SaveProgression () {
		SceneDescriptor sd = this.GetGameScene (this.currentScene);
		if (this.IsAfterLastSaved (sd)) {
			this.saveExists = true;
			Debug.Log ("[GameData] saving progression.");
			this.lastSavedScene = this.currentScene;

			this.Sync ();
		}
	}

	/// <summary>
	/// Reloads prefs first; without a save it returns the game scene whose index is 0, which is
	/// null if that scene is disabled or not saveable.
	/// </summary>
	public SceneDescriptor getLastSavedScene () {
		this.ReadPlayerPrefs ();
		if (this.saveExists) {
			return this.GetGameScene (this.lastSavedScene);
		}
		return this.GetGameScene (0);
	}

	public void Log () {
		Debug.Log ("[GameData] Log : saveExists : " + this.saveExists);
		Debug.Log ("[GameData] Log : currentScene : " + this.currentScene);
		Debug.Log ("[GameData] Log : lastSavedScene : " + this.lastSavedScene);
	}
	public void Destroy () {

	}
}
