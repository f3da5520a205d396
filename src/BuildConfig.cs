/*
 * Holds serialized lists of scene descriptions and build descriptions, with one build marked
 * active, and looks up scenes in that build by index or by full name. Setup runs once per
 * component and resets both lists to one default entry each.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuildConfig : MonoBehaviour {

	[SerializeField]
    [HideInInspector]
	public List<SceneDescriptor> sceneDescriptions;
	[SerializeField]
    [HideInInspector]
	public List<BuildDescriptor> builds;
	[HideInInspector]
	[SerializeField]
	public int activeBuildIndex = 0;

    [HideInInspector]
    public bool setup = false;

    [SerializeField]
    [HideInInspector]
    public bool showScenesList = true;

    public void Setup()
    {
        if (setup) return;
        int sceneDescriptionsCount = 0;
        if (sceneDescriptions != null)
            sceneDescriptionsCount = sceneDescriptions.Count;
        // The static counter takes the existing scene count before the lists are replaced.
        SceneDescriptor.counter = sceneDescriptionsCount;
        if (setup) return;
        sceneDescriptions = new List<SceneDescriptor>();
        builds = new List<BuildDescriptor>();
        // Both lists were just created, so each receives exactly one default entry.
        if (sceneDescriptions.Count < 1) sceneDescriptions.Add(new SceneDescriptor());
        if (builds.Count < 1) builds.Add(new BuildDescriptor());
        setup = true;
    }

    // Use this for initialization
    void Start () {
		
	}

	public SceneDescriptor getSceneDescriptor(int id)
	{
		// An activeBuildIndex outside the list throws here instead of returning null.
		if(builds[activeBuildIndex] == null)
		{
			Debug.LogWarning("[BuildConfig] warning, selected build doesn't exist.");
			return null;
		}

		if (builds[activeBuildIndex].scenes == null)
		{
			Debug.LogWarning("[BuildConfig] warning, selected build has no scenes.");
			return null;
		}

		List<SceneDescriptor> scenes = builds[activeBuildIndex].scenes;
		foreach(SceneDescriptor s in scenes)
		{
			// Matches on index, not sceneID; the first match wins and null means none.
			if (s.index == id)
				return s;
		}
		return null;
	}

	public SceneDescriptor getSceneDescriptor(string name)
	{
		// Assumes the active build and its scene list exist; a null list throws.
		List<SceneDescriptor> scenes = builds[activeBuildIndex].scenes;
		foreach(SceneDescriptor s in scenes)
		{
			if (s.fullName == name)
				return s;
		}
		return null;
	}
}

[System.Serializable]
public class SceneDescriptor
{
	/// <summary>
	/// Static, so shared by all descriptors; in this code only Setup writes it.
	/// </summary>
	public static int counter = 0;

	[SerializeField]
	public int sceneID;
	[SerializeField]
	public string level;
	[SerializeField]
	public string sceneName;
	[SerializeField]
	public string fullName;
	[SerializeField]
	public string scenePath;
	[SerializeField]
	public bool enabled = true;
	[SerializeField]
	public int nextSceneID = -1;
	[SerializeField]
	public int index = -1;
	[SerializeField]
	public int nextSceneIndex = -1;
	
	[SerializeField]
	public bool canSave;
	[SerializeField]
	public string sceneDataPath;
}

[System.Serializable]
public class BuildDescriptor
{
	[SerializeField]
	public string buildName;
	[SerializeField]
	public List<SceneDescriptor> scenes;

	/// <summary>
	/// Every new build starts with one default scene.
	/// </summary>
	public BuildDescriptor()
	{
		scenes = new List<SceneDescriptor>();
		scenes.Add(new SceneDescriptor());
	}
}
