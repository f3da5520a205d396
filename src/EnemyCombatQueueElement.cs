/*
 * Holds one enemy entry of a combat queue: the definition and sequence to use, the direction its
 * sounds come from, how many extra copies to play, and whether it follows the previous enemy when
 * that one cycles.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCombatQueueElement {

    public string name;
    public CombatDirection direction;
    public EnemyDefinition definition;
    [HideInInspector]
    public EnemyDefinitionData definitionData;
    public EnemyCombatSequence sequence;
    public int repeat = 0;
    public bool cycleWithPreviousEnemy = false;

    [HideInInspector]
    public int currentPlayCount = 0;

    public bool allowPushBack = true;

    public void cloneSelf(GameObject go)
    {
        setDefinitionData();
        sequence = EnemyCombatSequence.Clone(sequence, go);
    }

    public void setDefinitionData()
    {
        EnemyDefinitionData newData = new EnemyDefinitionData();
        newData.copyFrom(definition.data);
        definitionData = newData;
    }

    /// <summary>
    /// Copies only the configuration; definitionData and currentPlayCount are left alone, so
    /// callers run setDefinitionData afterwards, as setupCurrentQueueElement does.
    /// </summary>
    public void copyFrom(EnemyCombatQueueElement from)
    {
        name = from.name;
        direction = from.direction;
        definition = from.definition;
        sequence = from.sequence;
        allowPushBack = from.allowPushBack;
        repeat = from.repeat;
        cycleWithPreviousEnemy = from.cycleWithPreviousEnemy;
    }
}
