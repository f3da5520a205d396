/*
 * Component that stores its WayPointItem, serialized but hidden from the inspector.
 */
using UnityEngine;

[System.Serializable]
public class WayPoint : MonoBehaviour {

    [HideInInspector] [SerializeField]
    public WayPointItem wpi;

}
