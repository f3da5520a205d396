/*
 * Loads audio clips for a scene from asset bundle files under the persistent data path and keeps
 * them in a table keyed by name. LoadNextSceneABundles builds bundle file names from the scene
 * data and language, can clear the previous table, and starts LoadLocal. LoadLocal reads each
 * existing file, keeps its AudioClips and unloads the bundle container.
 * DoneLoadingNextSceneBundles fires once all files have been tried, after which GetAsset reads
 * from the table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class AssetBundleLoader : MonoBehaviour {

	GameController game;

	public string server = "http://assets.example/abl/assetbundles/";
	/// <summary>
	/// Replaced by GameController.VERSION in Awake; it picks the versioned folder in both local and
	/// remote paths.
	/// </summary>
	public string assetBundlesVersion = "1";
	public delegate void AssetBundleLoaderEvent();
	public AssetBundleLoaderEvent DoneLoadingNextSceneBundles;

	public class AssetDefinition
	{
		public Object asset;
		public string assetSourceName;
	}

	public class LoadingQueueElement
	{
		public string url;
		public AssetBundle assetBundle;
	}

	string platformURLDir = "";

	void Awake()
	{
		assetBundlesVersion = GameController.VERSION;
	}
	List<LoadingQueueElement> loadingQueue = new List<LoadingQueueElement>();
	/// <summary>
	/// Keys are lower-cased file names without extension; the first bundle to supply a name keeps
	/// it.
	/// </summary>
	Dictionary<string, AssetDefinition> assets = new Dictionary<string, AssetDefinition>();

	void Start ()
	{
		platformURLDir = Utils.GetCurrentPlatformSmallName();
		platformURLDir += "/";
		game = GameController.current;
		return;
	}

	void OnApplicationPause(bool paused)
	{
	}

	int CountValidAssets()
	{
		int c = 0;
		foreach(AssetDefinition a in assets.Values)
		{
			if (a.asset != null)
				c++;
		}
		return c;
	}

	public void LoadNextSceneABundles(SceneData nextSceneData, Lang lang, bool clearPreviousAssets = true)
	{
		if (clearPreviousAssets)
			ClearAssets();
		
		// Scene bundles get the lower-cased language as suffix and common bundles get commun;
		// bundle intro with Lang.FR becomes intro.fr.
		string langName = lang.ToString().ToLower();
		
		List<string> assetBundleNames = new List<string>();
		if (nextSceneData.sceneAssetBundleNames != null)
			foreach (string b in nextSceneData.sceneAssetBundleNames)
			{
				assetBundleNames.Add(b + "." + langName);
			}
		if (nextSceneData.commonAssetBundleNames != null)
			foreach (string b in nextSceneData.commonAssetBundleNames)
			{
				assetBundleNames.Add(b + ".commun");
			}
		
		// Loading is asynchronous, so callers must wait for DoneLoadingNextSceneBundles before
		// calling GetAsset.
		StartCoroutine(LoadLocal(assetBundleNames));
	}

	public IEnumerator LoadLocal(List<string> assetBundleNames)
	{
		WWW www = null;
		foreach(string assetBundleName in assetBundleNames)
		{
			string assetBundlePathLocal = getLocalPathToAssetBundles() + assetBundleName;
			string localPath = LocalPath(assetBundlePathLocal);

			// Existence is checked on the plain path, while the request uses its file URI form.
			if (File.Exists(assetBundlePathLocal))
			{
				using (www = new WWW(localPath))
				{
					yield return www;

					if (string.IsNullOrEmpty(www.error))
					{
						AssetBundle ab = null;
						try
						{
							// Reading the bundle can throw; the error is logged and the file is
							// treated as having no bundle.
							ab = www.assetBundle;
						}
						catch (System.Exception e)
						{
							Debug.LogError("[AssetBundleLoader] exception on www.get_assetBundle() : " + e.Message);
						}

						if (ab != null)
						{
							string[] names = ab.GetAllAssetNames();
							// Only AudioClips are loaded from each bundle.
							AssetBundleRequest abreq = ab.LoadAllAssetsAsync<AudioClip>();
							yield return abreq;
							yield return null;
							Object[] loadedObjs = abreq.allAssets;
							foreach (Object obj in loadedObjs)
							{
								if (obj == null)
									continue;
								if (!(obj is AudioClip))
									continue;
								string assetName = obj.name;
								assetName = Path.GetFileNameWithoutExtension(assetName).ToLower();
								if (!assets.ContainsKey(assetName))
								{
									assets.Add(assetName, new AssetDefinition { asset = obj, assetSourceName = ab.name });
								}
							}
							// Unload(false) drops the bundle but keeps the clips already loaded,
							// so the table entries stay usable.
							ab.Unload(false);
						}
					}
				}
			}
			else
			{
				Debug.Log("[AssetBundleLoader] local : " + localPath + " doesn't exist");
			}
		}
		yield return new WaitForEndOfFrame();
		yield return null;
		// The callback also fires when no file existed and the table is empty.
		if (DoneLoadingNextSceneBundles != null)
			DoneLoadingNextSceneBundles();
	}

	public void ClearAssets()
	{
		foreach (AssetDefinition a in assets.Values)
		{
			if(a.asset != null)
				DestroyImmediate(a.asset, true);
			a.asset = null;
			a.assetSourceName = null;
		}
		assets.Clear();
	}

	public Object GetAsset(string name, bool instantiate = false)
	{
		name = name.ToLower();
		if (!assets.ContainsKey(name))
		{
			Debug.LogError("[AssetBundleLoader] assets keys does not contain string : " + name);
			return null;
		}

		AssetDefinition ad = assets[name];
		if(ad.asset == null)
			Debug.LogError("[AssetBundleLoader] saved asset is null, name : " + name);
		if(instantiate)
			return Instantiate(ad.asset);
		return ad.asset;
	}

	public T GetAsset<T>(string name) where T : Object
	{
		// The shared asset itself, not a copy: clips are played, never changed.
		return GetAsset(name, false) as T;
	}

	public string LocalPath(string url)
	{
		string uriPath = System.Uri.EscapeUriString(url.Replace('\\', '/'));
		string uriPrefix = "file:///";

		return uriPrefix + uriPath;
	}

	void OnDestroy()
	{
		assets.Clear();
		Resources.UnloadUnusedAssets();
	}

	public bool HasAnyAssets()
	{
		return assets.Count > 0;
	}

	public bool Exists(string assetName)
	{
		assetName = assetName.ToLower();
		return assets.ContainsKey(assetName);
	}

	public string getURLToAssetBundles()
	{
		return server + assetBundlesVersion + '/' + Utils.GetCurrentPlatformSmallName() + '/';
	}

	public string getLocalPathToAssetBundles(bool up = false)
	{
		// up gives the parent folder that holds every version folder.
		if (!up)
			return Application.persistentDataPath + '/' + "assetbundles/" + assetBundlesVersion + '/';
		return Application.persistentDataPath + '/' + "assetbundles/";
	}
}
