/*
 * Moves an object endlessly between random points inside a BoxCollider on movementBounds, and can
 * toggle its audio on and off at random intervals. Each move eases with a sine curve, and its
 * completion callback starts the next move, so the chain never ends. The object needs an
 * AudioSource, whose starting volume is restored whenever the sound turns back on.
 */
using System;
using System.Collections;

using UnityEngine;

public class RandomMoveCube : MonoBehaviour {

    public GameObject movementBounds;

    protected AudioSource source;
    protected bool mute = false;
    protected float baseVol = 1f;

    public bool randomVolume = true;

    public float speedUnit = 10f;

    private void Start(){
        source = gameObject.GetComponent<AudioSource>();
        baseVol = source.volume;
        transform.position = getRandomV3InBounds();
        StartMovement();
    }

    void StartMovement(){
        OnMoveComplete();
        if(randomVolume)
            StartCoroutine(RandomVolume());
    }

    IEnumerator RandomVolume(){
        while(true){
            // Silent periods last 0 to 1 second and audible periods 0.2 to 2.7 seconds.
            var time = mute ? UnityEngine.Random.value * 1f : UnityEngine.Random.value * 2.5f + 0.2f;
            yield return new WaitForSeconds(time);
            mute = !mute;
            source.volume = mute ? 0f : baseVol;
        }
    }

    public void OnMoveComplete(){
        var nextPosition = getRandomV3InBounds();
        StartCoroutine(MoveTo(
            gameObject, speedUnit, nextPosition, OnMoveComplete));
    }

    IEnumerator MoveTo(GameObject gameObject, float speed, Vector3 nextPosition, System.Action onComplete){
        var currentPosition = gameObject.transform.position;
        float distance = Vector3.Distance(transform.position, nextPosition);
        // Duration follows distance so the average speed stays at speedUnit; for example, 20 units
        // at 10 takes 2 seconds.
        float time = distance / speed;
        var startTime = Time.time;
        float t = 0f;
        while(time > Time.time - startTime){
            t = (Time.time - startTime) / time;
            // Eases progress so each move starts and ends slowly.
            t = (float)Easing.SineEaseInOut(t, 0, 1, 1);
            gameObject.transform.position = Vector3.Lerp(currentPosition, nextPosition, t);
            yield return null;
        }
        gameObject.transform.position = nextPosition;
        if(onComplete != null){
            onComplete();
        }
    }

    public Vector3 getRandomV3InBounds(){
        var movementBoundsCollider = movementBounds.GetComponent<BoxCollider>();
        // Scales the box size by a random factor per axis, then offsets it by the box center less
        // half the size, in the box's local space.
        Vector3 localPosition = movementBoundsCollider.size;
        localPosition.x *= UnityEngine.Random.value;
        localPosition.y *= UnityEngine.Random.value;
        localPosition.z *= UnityEngine.Random.value;
        // Example: size.x 4, center.x 1 and random 0.25 give 1 + 1 - 2 = 0, and the full range is
        // -1 to 3.
        localPosition.x += movementBoundsCollider.center.x - movementBoundsCollider.size.x * 0.5f;
        localPosition.y += movementBoundsCollider.center.y - movementBoundsCollider.size.y * 0.5f;
        localPosition.z += movementBoundsCollider.center.z - movementBoundsCollider.size.z * 0.5f;
        // Converting to world space applies the box object's position, rotation and scale.
        return movementBounds.transform.TransformPoint(localPosition);
    }
}
