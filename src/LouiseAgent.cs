/*
 * Holds inspector data for joystick speed steps and the hero's audio sources, plus a comparer that
 * orders JoystickValue entries by minThreshold, highest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class JoystickValue
{
    public int palier;
    [Range(0.0f, 1.0f)]
    public float minThreshold = 0.0f;
    [Range(0.0f, 10.0f)]
    public float speed = 1.0f;
    [Range(0.0f, 100.0f)]
    public float turnSpeed = 30.0f;
}

public class BlakeAudio
{
    public GameObject gameObject;
    public AudioSource blakeSource;
    public AudioSource sfxSource;
    public AudioSource cinematicSource;
}

[Serializable]
public class JoystickSteps
{
    public JoystickValue[] steps;
}

// Sort in DESC order (compare greater to smaller ones)
class JoystickValueSorter : IComparer
{
    /// <summary>
    /// Example: a=0.3 and b=0.8 returns 1, placing 0.8 first; arguments that are not JoystickValue
    /// make the cast throw.
    /// </summary>
    public int Compare(object a , object b)
    {
        if (((JoystickValue)a).minThreshold == ((JoystickValue)b).minThreshold)
        {
            return 0;
        }

        if (((JoystickValue)a).minThreshold < ((JoystickValue)b).minThreshold)
        {
            return 1;
        }

        return -1;
    }
}
