using UnityEngine;

/// <summary>
/// The asset bundles a scene needs, kept as a data asset at SceneDescriptor.sceneDataPath. Scene
/// bundles are loaded in the current language, common bundles in every language.
/// </summary>
public class SceneData : ScriptableObject {
	public string[] sceneAssetBundleNames;
	public string[] commonAssetBundleNames;
}
