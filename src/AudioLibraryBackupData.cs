/*
 * Stores, as a Unity asset, serialized path, name, language and data-path strings plus a list of
 * sounds.
 */
using UnityEngine;
using System.Collections.Generic;


public class AudioLibraryBackupData : ScriptableObject {
	[SerializeField]
	private string objectPath;
	[SerializeField]
	private string objetName;
	[SerializeField]
	private string langID;	
	[SerializeField]
	private string dataPath;
	[SerializeField]
	private List<Sound> sounds ;
}
