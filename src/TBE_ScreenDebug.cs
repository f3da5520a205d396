/*
 * Collects audio engine and device diagnostics into label strings, logs them, and draws them as a
 * column of on-screen labels. Start stores the instance in the static current field and calls
 * Refresh, which builds every string and sets ready. Stop clears ready, which hides the labels.
 * While ready, Update rebuilds only the source count each frame.
 */
using UnityEngine;
using TBE_3DCore;

public class TBE_ScreenDebug : MonoBehaviour 
{
	/// <summary>
	/// OnGUI and Update do nothing until Refresh has run and set this.
	/// </summary>
	private bool ready		   = false;
	/// <summary>
	/// Nothing here sets this to false; if it were false, the labels would be hidden and the source
	/// count would stop updating.
	/// </summary>
	private bool onScreen	   = true;
	private string version	   = string.Empty;
	private string unityVersion = string.Empty;
	private string expectedVersion = string.Empty;
	private string license	   = string.Empty;
	private string numSources  = string.Empty;
	private string sampleRate  = string.Empty;
	private string bufferSize  = string.Empty;
	private string deviceModel = string.Empty;
	private string os		   = string.Empty;

	/// <summary>
	/// Holds the last instance whose Start ran; a later instance overwrites it.
	/// </summary>
	public static TBE_ScreenDebug current;
	
	void Start () 
	{
		current = this;
		Refresh();
	}

	public void Refresh()
	{
		int oSampleRate		 = AudioSettings.outputSampleRate;
		int oDSPBufferSize	 = 0;
		int oNumBuffers	 	 = 0;

		// Only the buffer length is shown; the buffer count is read and then not used.
		AudioSettings.GetDSPBufferSize(out oDSPBufferSize, out oNumBuffers);
		
		Debug.Log("=================== TBE: On Start ===================");
		version     	= "Core: v" + TBEngine.getVersionMajor() + "." + TBEngine.getVersionMinor() + "." + TBEngine.getVersionPatch();
		unityVersion	= "Unity: 1.1.2";
		expectedVersion	= "Expected: 1.1.2";
		license			= "License: " + TBEngine.getLicenseStatus();
		numSources		= "Num Sources: " + TBSource.getNumberOfSources();
		sampleRate		= "Sample Rate: " + oSampleRate;
		bufferSize		= "Buffer Size: " + oDSPBufferSize;
		deviceModel		= "Model: " + SystemInfo.deviceModel;
		os 				= "OS: " + SystemInfo.operatingSystem;		
		
		Debug.Log( version );
		Debug.Log( unityVersion );
		Debug.Log( expectedVersion );	
		Debug.Log( license );
		Debug.Log( numSources );
		Debug.Log( sampleRate );
		Debug.Log( bufferSize );
		Debug.Log( deviceModel );
		Debug.Log( os );
		Debug.Log("=================== TBE: End Start ===================");

		ready = true;
	}

	public void Stop()
	{
		ready = false;
	}

	void Update()
	{
		if ( ready && onScreen )
		{
			numSources 		= "Num Sources: " + TBSource.getNumberOfSources();
		}
	}
	
	void OnGUI()
	{
		if ( !ready )
		{
			return;
		}

		if ( !onScreen ) 
		{
			return;
		}

		// Labels sit 20 pixels apart from y = 0, so the nine lines end at y = 160. License is
		// drawn above expectedVersion, the reverse of the log order.
		GUI.Label(new Rect(10,0,600,200), version);
		GUI.Label(new Rect(10,20,600,200), unityVersion);
		GUI.Label(new Rect(10,40,600,200), license);
		GUI.Label(new Rect(10,60,600,200), expectedVersion);
		GUI.Label(new Rect(10,80,600,200), numSources);
		GUI.Label(new Rect(10,100,600,200), sampleRate);
		GUI.Label(new Rect(10,120,600,200), bufferSize);
		GUI.Label(new Rect(10,140,600,200), deviceModel);
		GUI.Label(new Rect(10,160,600,200), os);
	}
}
