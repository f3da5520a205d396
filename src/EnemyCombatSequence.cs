/*
 * Describes how an enemy behaves. activeCombatSequenceList is the ordered loop of steps an
 * EnemyCombatQueue plays, and reactionList holds the single items played when a strike lands.
 * Awake turns each item's ExternFloat timing fields into the plain floats the queue reads. The
 * lookup methods return the first item with a given step type, and Clone builds a separate copy on
 * another GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyCombatSequence : MonoBehaviour
{
    public List<EnemyCombatSequenceItem> activeCombatSequenceList;
    public List<EnemyCombatSequenceItem> reactionList;
    public string sequenceName = "sequence name";

    void Awake()
    {
        // When LangConfig.instance exists, each ExternFloat is first given its float data. delay,
        // duration and stepDelay are then assigned from the ExternFloat fields, so any values set
        // on the plain floats beforehand are replaced.
        foreach (EnemyCombatSequenceItem item in activeCombatSequenceList)
        {
            if (LangConfig.instance != null)
            {
                item.m_duration.setExternData(LangConfig.instance.currentFloatData);
                item.m_delay.setExternData(LangConfig.instance.currentFloatData);
                item.m_stepDelay.setExternData(LangConfig.instance.currentFloatData);
            }
            item.delay = item.m_delay;
            item.duration = item.m_duration;
            item.stepDelay = item.m_stepDelay;
        }
        foreach (EnemyCombatSequenceItem item in reactionList)
        {
            if (LangConfig.instance != null)
            {
                item.m_duration.setExternData(LangConfig.instance.currentFloatData);
                item.m_delay.setExternData(LangConfig.instance.currentFloatData);
                item.m_stepDelay.setExternData(LangConfig.instance.currentFloatData);
            }
            item.delay = item.m_delay;
            item.duration = item.m_duration;
            item.stepDelay = item.m_stepDelay;
        }
    }

    public EnemyCombatSequenceItem getReactionByStepType(CombatSequenceStepType type)
    {
        // Returns the first reaction with the step type, or null, and marks it REACTION so
        // PlaySoundOnSlot routes it to audioSource2. The item itself is returned, so changes to it
        // such as hitCount stay on this sequence.
        foreach (EnemyCombatSequenceItem item in reactionList)
        {
            if (item.step == type)
            {
                item.stepCategory = CombatSequenceStepCategory.REACTION;
                return item;
            }
        }
        return null;
    }
    public EnemyCombatSequenceItem getActionByStepType(CombatSequenceStepType type)
    {
        foreach (EnemyCombatSequenceItem item in activeCombatSequenceList)
        {
            if (item.step == type)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// True for any step type found in reactionList, and for WATCHFUL.
    /// </summary>
    public bool isItemPlayOnce(CombatSequenceStepType type)
    {
        foreach (EnemyCombatSequenceItem item in reactionList)
        {
            if (item.step == type)
            {
                return true;
            }
        }
        if (type == CombatSequenceStepType.WATCHFUL)
            return true;
        return false;
    }

    public static EnemyCombatSequence Clone(EnemyCombatSequence toClone, GameObject go)
    {
        // Items are copied field by field with their categories set, ACTION for the loop and
        // REACTION for reactions. The resolved delay, duration and stepDelay floats are copied;
        // the ExternFloat fields are not.
        EnemyCombatSequence seq = go.AddComponent<EnemyCombatSequence>();
        List<EnemyCombatSequenceItem> newActiveSeq = new List<EnemyCombatSequenceItem>();

        foreach (EnemyCombatSequenceItem item in toClone.activeCombatSequenceList)
        {
            EnemyCombatSequenceItem newItem = new EnemyCombatSequenceItem();
            newItem.currentPlayCount = item.currentPlayCount;
            newItem.delay = item.delay;
            newItem.dontPlaySound = item.dontPlaySound;
            newItem.duration = item.duration;
            newItem.durationFromSound = item.durationFromSound;
            newItem.repeat = item.repeat;
            newItem.combo = item.combo;
            newItem.step = item.step;
            newItem.stepName = item.stepName;
            newItem.stopAllSounds = item.stopAllSounds;
            newItem.stepDelay = item.stepDelay;
            newItem.hitCount = item.hitCount;
            newItem.maxHitPushback = item.maxHitPushback;
            newItem.sound = item.sound;
            newItem.noDirectionForSound = item.noDirectionForSound;

            newItem.stepCategory = CombatSequenceStepCategory.ACTION;
            newActiveSeq.Add(newItem);
        }

        seq.activeCombatSequenceList = newActiveSeq;

        List<EnemyCombatSequenceItem> newReactionSeq = new List<EnemyCombatSequenceItem>();
        foreach (EnemyCombatSequenceItem item in toClone.reactionList)
        {
            EnemyCombatSequenceItem newItem = new EnemyCombatSequenceItem();
            newItem.currentPlayCount = item.currentPlayCount;
            newItem.delay = item.delay;
            newItem.dontPlaySound = item.dontPlaySound;
            newItem.duration = item.duration;
            newItem.durationFromSound = item.durationFromSound;
            newItem.repeat = item.repeat;
            newItem.combo = item.combo;
            newItem.step = item.step;
            newItem.stepName = item.stepName;
            newItem.stopAllSounds = item.stopAllSounds;
            newItem.stepDelay = item.stepDelay;
            newItem.hitCount = item.hitCount;
            newItem.maxHitPushback = item.maxHitPushback;
            newItem.sound = item.sound;
            newItem.noDirectionForSound = item.noDirectionForSound;

            newItem.stepCategory = CombatSequenceStepCategory.REACTION;
            newReactionSeq.Add(newItem);
        }

        seq.reactionList = newReactionSeq;

        // A component's name is its GameObject's name, so this renames go.
        seq.name = toClone.name + " (Clone)";
        return seq;
    }
}

public class CombatStepType
{
    public string typeName;
    public string someString;
    public static List<CombatStepType> types = new List<CombatStepType>();
}

/// <summary>
/// One step: its type, its timing in seconds, its sound options and, for PUSHBACK reactions, a hit
/// counter.
/// </summary>
[System.Serializable]
public class EnemyCombatSequenceItem
{
    public string stepName;
    public CombatSequenceStepType step;
    public float delay, duration;
    public ExternFloat m_delay;
    public ExternFloat m_duration;
    public ExternFloat m_stepDelay;
    /// <summary>
    /// Read only on WATCHFUL steps, where it lets a following RIPOSTE skip the next WATCHFUL.
    /// </summary>
    public bool combo = true;

    public bool durationFromSound = false;
    public bool stopAllSounds = false;
    public bool dontPlaySound = false;
    public int repeat = 0;
    [HideInInspector]
    public int currentPlayCount = 0;
    [HideInInspector]
    public bool playAgain = true;
    public string sound = string.Empty;
    [HideInInspector]
    public CombatSequenceStepCategory stepCategory = CombatSequenceStepCategory.ACTION;
    public bool noDirectionForSound = false;
    /// <summary>
    /// Seconds after an ARM or WATCHFUL step starts before isStepDelayDone is set, unless the
    /// sound's description gives its own value.
    /// </summary>
    public float stepDelay = 0.2f;
    /// <summary>
    /// Counts landing hits during a PUSHBACK reaction; at maxHitPushback the counter resets and the
    /// enemy returns to its normal sequence.
    /// </summary>
    public int hitCount = 0;
    public int maxHitPushback = 3;
}
