/*
 * Moves an object along a Waypoints path over a fixed duration, optionally back again (YOYO), with
 * a delay before each leg and a set number of repeats. Awake initialises the path, places the
 * object at its start and can begin the movement right away. StartMovement and StopMovement own
 * the single Movement coroutine through the move field.
 */
using System.Collections;

using UnityEngine;

public class MovingObject : MonoBehaviour {

    public enum MovementType {
        A2B, // only go from A to B
        YOYO,
    };
    public MovementType type;

    public Waypoints waypoints;

    public float delay;
    public float duration;
    /// <summary>
    /// A negative value repeats forever; otherwise the path runs repeat + 1 times, so 2 gives three
    /// passes.
    /// </summary>
    public int repeat;

    Waypoints.WPData wpdata = new Waypoints.WPData();

    public bool startOnAwake = true;

    IEnumerator move;

    #region monobehaviour methods
    void Awake() {
        if(waypoints == null) {
            Debug.LogError("[Moving Object] " + gameObject.name + " has no waypoints.");
            return;
        }
        waypoints.Init();

        waypoints.GetPositionAtTime(0, wpdata);
        transform.position = wpdata.to;

        if(startOnAwake)
            StartMovement();
    }
    #endregion

    #region start and stop
    public void StartMovement() {
        StartCoroutine(move = Movement());
    }

    public void StopMovement() {
        if(move != null)
            StopCoroutine(move);
        move = null;
    }
    #endregion

    IEnumerator Movement() {

        float startTime = 0;
        int repeatCount = 0;

        while(repeat < 0 ? true : repeatCount <= repeat) {

            startTime = Time.time;
            if(delay > 0) {
                while(Time.time - startTime <= delay) {
                    yield return null;
                }
            }

            startTime = Time.time;
            float currTime = startTime;
            // A duration of zero makes the timed loops exit at once, so each leg becomes a jump to
            // its end point.
            float durinv = 1 / duration;
            while((currTime = Time.time - startTime) < duration) {
                waypoints.GetPositionAtTime(currTime * durinv, wpdata);
                // Each frame closes 85 percent of the gap to the path point, smoothing the motion;
                // the snap after the loop lands exactly on the end.
                transform.position = Vector3.Lerp(transform.position, wpdata.to, 0.85f);
                yield return null;
            }
            waypoints.GetPositionAtTime(1f, wpdata);
            transform.position = wpdata.to;

            if(type == MovementType.YOYO) {
                startTime = Time.time;
                if(delay > 0) {
                    while(Time.time - startTime <= delay) {
                        yield return null;
                    }
                }

                startTime = Time.time;
                while((currTime = Time.time - startTime) < duration) {
                    // The reverse leg samples the path with 1 - t, running from the end back to
                    // the start.
                    waypoints.GetPositionAtTime(1 - currTime *durinv, wpdata);
                    transform.position = Vector3.Lerp(transform.position, wpdata.to, 0.85f);
                    yield return null;
                }
                waypoints.GetPositionAtTime(0f, wpdata);
                transform.position = wpdata.to;
            }
            yield return null;

            repeatCount ++;
        }

        // Clears move after a finite run so a later StartMovement begins from a clean state.
        StopMovement();
    }
}
