/*
 * Serializable record linking a waypoint's object, component and node data.
 */
using UnityEngine;

[System.Serializable]
public class WayPointItem {

    [SerializeField]
    public GameObject waypointObject;

    public WayPoint wp;

    public WayPointNodeData data;
}
