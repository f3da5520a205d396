/*
 * Opens the configured url through Unity's Application.OpenURL when invoked.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
	public string url;

	void OpenURL()	{
		Application.OpenURL(url);
	}
	
}
