/*
 * Drives a timed falling hazard. When startFallCheckpoint validates, it plays a start sound, waits
 * timeTillDrop seconds, and hits the hero if the hero is then inside the trigger. A hit that
 * leaves hp at zero or below records areaName as the game-over cause and raises the hero's death
 * event; otherwise endFallCheckpoint is marked done. Trigger callbacks keep touchingColliders
 * current and, through Enter and Exit, a canStart/canExit pair that can deactivate the area when
 * the hero leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallingObstacleArea : MonoBehaviour
{
    public string areaName;
    public EnemyStats obstacleStats;
    public string startSoundCategory;
    public AudioGameObject audioGameObject;
    public CheckPoint startFallCheckpoint;
    public CheckPoint endFallCheckpoint;
    public GameOver gameOver;
    public bool disableOnExit;
    public float timeTillDrop = 5.0f;

    Hero h;
    bool canExit = false;
    bool canStart = true;
    List<Collider> touchingColliders = new List<Collider>();

    void Start()
    {
        h = Hero.current;
    }

    void OnEnable()
    {
        if (startFallCheckpoint != null)
        {
            startFallCheckpoint.RegisterGameObject(gameObject);
        }

    }

    void OnCheckPointValidation(CheckPoint c)
    {
        if (c == startFallCheckpoint)
        {
            StartCoroutine(FallingObstacle());
        }
    }

    IEnumerator FallingObstacle()
    {
        Sound startSound = AudioManager.instance.getRandomSoundByCategory(startSoundCategory);
        if (startSound != null)
        {
            startSound.playOneShot(audioGameObject.audioSource, -1);
        }

        float startTime = Time.time;
        while ((Time.time - startTime) < timeTillDrop)
        {
            yield return null;
        }

        // Checked after the wait, so only standing in the area when the drop lands counts.
        bool heroTouching = false;
        foreach (Collider c in touchingColliders)
        {
            if (c.gameObject == h.gameObject)
            {
                heroTouching = true;
            }
        }

        if (heroTouching)
        {
            h.ReceiveHit(obstacleStats, true, false);
            // On a fatal hit the coroutine ends here, so endFallCheckpoint is not completed.
            if (GameController.current.gameData.stats.hp <= 0)
            {
                // game over by falling
                GameOver.gameOverCause = areaName;
                if (h.OnDeath != null)
                {
                    h.OnDeath(gameOver);
                }
                yield break;
            }
        }

        if (endFallCheckpoint != null)
        {
            endFallCheckpoint.OnCheckPointDone();
        }

        yield return null;
    }

    void Enter(Collider other)
    {
        // canStart and canExit pair each enter with one exit, so repeated enters are ignored until
        // the hero leaves.
        if (other.gameObject == Hero.current.gameObject && canStart)
        {
            canExit = true;
            canStart = false;
        }
    }

    void Exit(Collider other)
    {
        if (other.gameObject == h.gameObject && canExit)
        {
            canExit = false;
            canStart = true;

            if (disableOnExit)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (touchingColliders.Contains(other))
        {
            return;
        }

        touchingColliders.Add(other);
        Enter(other);
    }

    void OnTriggerStay(Collider other)
    {
        // Adds colliders whose enter was missed, without calling Enter, so they can still count as
        // touching the hero.
        if (!touchingColliders.Contains(other))
        {
            touchingColliders.Add(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (touchingColliders.Contains(other))
        {
            touchingColliders.Remove(other);
            Exit(other);
        }
    }

    void OnDisable()
    {
        // Stopping coroutines here cancels a pending drop whenever the area is disabled, including
        // through disableOnExit.
        StopAllCoroutines();
    }
}
