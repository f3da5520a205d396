/*
 * On Start, applies SampleRate as the audio output rate, logs it, then loads scene LevelNumber.
 */
using UnityEngine;

public class TBE_SRChange : MonoBehaviour 
{
	public int SampleRate	 = 44100;
	public int LevelNumber = 1;

	void Start () 
	{
		AudioSettings.outputSampleRate = SampleRate;
		Debug.Log("Audio Sample Rate Set To: " + AudioSettings.outputSampleRate );
		Application.LoadLevel(LevelNumber);
	}
}
