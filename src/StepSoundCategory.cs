/*
 * Inspector settings naming a step-sound category with its time interval and gain.
 */
using UnityEngine;

[System.Serializable]
public class StepSoundCategory
{
    public int palier;
    public float timeInterval = 0.1f;
    [Range(0.0f, 1.0f)]
    public float gain = 1.0f;
    public string category = "category";
}
