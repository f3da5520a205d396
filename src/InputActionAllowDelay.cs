/*
 * Pairs an input action name with a delay value, serialized by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public class InputActionAllowDelay {
    [SerializeField]
    public InputActionName name;
    [SerializeField]
    public float delay;
}
