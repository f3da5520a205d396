/*
 * Starts, relays and ends enemy combat queues. Awake publishes the instance in current. StartQueue
 * or StartRandom picks an EnemyCombatQueue, subscribes OnQueueComplete to its onComplete so
 * callers hear completion through this object's onComplete, and starts it. HitCurrentEnemy delays
 * a strike in a coroutine before passing it to the running queue, and Exit and Stop end the queue
 * and drop the reference. Whether combat is running is read from EnemyCombatQueue.current, not
 * from currentQueue.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class CombatSystem : MonoBehaviour
{
    public static bool isRunning { get { return EnemyCombatQueue.current != null; } }
    public static CombatSystem current;
    public delegate void CombatSystemEvent();
    public CombatSystemEvent onComplete;
    public EnemyCombatQueue currentQueue;

    public bool blakeAttacking = false;

    void Awake()
    {
        current = this;
    }

    public void HitCurrentEnemy(float delay)
    {
        StartCoroutine(enemyHitDelay(delay));
    }

    /// <summary>
    /// The attacking flag is not raised for strikes landed during a PUSHBACK step, and it is
    /// cleared once the delayed hit has been passed on.
    /// </summary>
    IEnumerator enemyHitDelay(float delay)
    {
        if (currentQueue.currentCombatStepType != CombatSequenceStepType.PUSHBACK)
        {
            blakeAttacking = true;
        }

        float startTime = Time.time;
        // Polls Time.time each frame with a strict comparison, so a delay of 0 passes the hit on
        // in the same frame.
        while ((Time.time - startTime) < delay)
        {
            yield return null;
        }

        if (currentQueue)
        {
            currentQueue.hitCurrentEnemy();
        }
        blakeAttacking = false;
    }

    public void StartQueue(EnemyCombatQueue enemyCombatQueue)
    {
        // Only enabled queues are in EnemyCombatQueue.list, so a disabled queue is ignored here.
        if (EnemyCombatQueue.list.Contains(enemyCombatQueue) == false)
            return;
        currentQueue = enemyCombatQueue;
        // The handler is taken off before it is added, so starting the same queue twice still
        // raises onComplete once per completion.
        currentQueue.onComplete -= OnQueueComplete;
        currentQueue.onComplete += OnQueueComplete;
        currentQueue.StartQueue();
    }

    void OnQueueComplete()
    {
        if (onComplete != null)
            onComplete();
    }

    public EnemyCombatQueue GetRandomQueue()
    {
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        // - 1; at least one enabled queue is needed.
        int key = Random.Range(0, EnemyCombatQueue.list.Count);
        return EnemyCombatQueue.list[key];
    }

    public void StartRandom()
    {
        currentQueue = GetRandomQueue();
        currentQueue.onComplete -= OnQueueComplete;
        currentQueue.onComplete += OnQueueComplete;
        currentQueue.StartQueue();
    }

    /// <summary>
    /// With nullify false the queue's coroutine stops but EnemyCombatQueue.current and currentQueue
    /// stay set, so isRunning remains true.
    /// </summary>
    public void Exit(bool nullify = true)
    {
        if (currentQueue == null)
            return;

        currentQueue.Exit(nullify);
        if(nullify)
            currentQueue = null;
    }

    public void Stop()
    {
        if (currentQueue == null)
            return;
        currentQueue.StopQueue();
        currentQueue = null;
    }
}
