/*
 * Gives an enemy type its data: the sound category names used for each combat step, its name and
 * its stats. EnemyCombatQueueElement copies this data for each queue run with copyFrom.
 */
using UnityEngine;

[System.Serializable]
public class EnemyDefinition : MonoBehaviour {
    public EnemyDefinitionData data;
}

[System.Serializable]
public class EnemyDefinitionData
{
    /// <summary>
    /// Each name is a sound category passed to AudioManager.getRandomSoundByCategory. hitSoundName
    /// is used when a strike is blocked or hurts, and hurtSoundName for the HURT step and for
    /// strikes during pushback.
    /// </summary>
    public string introSoundName;
    public string watchfulSoundName;
    public string armSoundName;
    public string attackSoundName;
    public string pushbackSoundName;
    public string protectedSoundName;
    public string riposteSoundName;
    public string hurtSoundName;
    public string deathSoundName;
    public string hitSoundName;

    public string enemyName;
    public EnemyStats stats;

    /// <summary>
    /// Not used by the game.
    /// </summary>
    public enum SoundEventName
    {
        ARM,
        ATTACK,
        PUSHBACK,
        HURT,
        KILL
    }

    public void copyFrom(EnemyDefinitionData data)
    {
        this.introSoundName = data.introSoundName;
        this.watchfulSoundName = data.watchfulSoundName;
        this.armSoundName = data.armSoundName;
        this.attackSoundName = data.attackSoundName;
        this.riposteSoundName = data.riposteSoundName;
        this.protectedSoundName = data.protectedSoundName;
        this.hurtSoundName = data.hurtSoundName;
        this.deathSoundName = data.deathSoundName;
        this.hitSoundName = data.hitSoundName;
        this.pushbackSoundName = data.pushbackSoundName;

        this.enemyName = data.enemyName;
        stats = data.stats;
    }
}
