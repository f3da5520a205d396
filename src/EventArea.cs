/*
 * Tracks which colliders are inside this trigger and replays trigger messages to them when the
 * area toggles. Enabling sends each remembered collider OnTriggerEnter with this area's collider.
 * Disabling sends OnTriggerExit and then forgets them all.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventArea : MonoBehaviour
{
    public delegate void EventAreaEvent(EventArea area);

    public enum EventAreaTypes : int
    {
        COMBAT,
        IN_TRIGGER,
    }

    public EventAreaTypes type;
    public EnemyCombatQueue combatQueue;
    public bool waitForManualCombat;
    public float forceCombatTriggerDelay;
    public string forceCombatSound;
    public bool doRandomCombat;

    [HideInInspector]
    public List<Collider> colliders;

    void Awake()
    {
        colliders = new List<Collider>();
    }

    void OnEnable()
    {
        foreach (Collider other in colliders)
        {
            if (other != null && GetComponent<Collider>() != null)
            {
                other.gameObject.SendMessage("OnTriggerEnter", GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // There is no duplicate check: a collider entering twice is listed twice, and Remove below
        // takes out one entry per exit.
        colliders.Add(other);
    }

    void OnTriggerExit(Collider other)
    {
        colliders.Remove(other);
    }

    void OnDisable()
    {
        foreach (Collider other in colliders)
        {
            if (other != null && GetComponent<Collider>() != null)
            {
                other.gameObject.SendMessage("OnTriggerExit", GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
            }
        }

        // Cleared so that a later enable does not resend enters for colliders that were just told
        // they exited.
        colliders.Clear();
    }
}
