/*
 * Settings for one waypoint: its delay, the Rdelay and position Runner.ResetTimes derives, blocked
 * lanes, hit damage, instruction category, and checkpoints fired on arrival, hit or dodge.
 */
using UnityEngine;
using System;

[Serializable]
public class RunnerWaypoint {
  public int index;
  [Range(0f, 100f)]
  public float delay = 1f;
  public float Rdelay;
  public Vector3 position = Vector3.zero;
  public string instructions = string.Empty;
  public int damage = 10;
  public bool isUnblockable = true;
  public bool obstacleLeft;
  public bool obstacleCenter;
  public bool obstacleRight;
  public CheckPoint triggerCheckpoint;
  public CheckPoint triggerCheckpointHit;
  public CheckPoint triggerCheckpointDodge;
  public bool canJump;
}
