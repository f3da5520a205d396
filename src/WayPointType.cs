/*
 * Marks a waypoint as either PASS or OBSTACLE, and carries the Serializable attribute.
 */
using UnityEngine;

[System.Serializable]
public enum WayPointType {
    PASS,
    OBSTACLE
}
