using System;
using UnityEngine;

/// <summary>
/// Base class for a character's stats.
/// </summary>
/// <remarks>
/// In a game composed of only one character, only this class is necessary.
/// </remarks>
[Serializable]
public class CharacterStats
{
    [HideInInspector]
    public CharacterType type = CharacterType.DEFAULT;
    public int level = 1;
    public int lives = 10;
    public int hp = 150; // Variable para la vida
    public int strength = 5; // Override para el castigo. Indica los puntos que se tienen que desaparecer de HP.

    public virtual void copyFrom(CharacterStats stats)
    {
        level = stats.level;
        lives = stats.lives;
        hp = stats.hp;
        strength = stats.strength;
    }
}

/// <summary>
/// Class to handle a character's combat stats.
/// </summary>
/// <remarks>
/// This is to be used in a game with several characters.
/// </remarks>
[Serializable]
public class CharacterCombatStats : CharacterStats
{
    public int attack = 10;
    public int defense = 5;
    public int armor = 2;
    public bool bIsUnblockable;

    public override void copyFrom(CharacterStats stats)
    {
        base.copyFrom(stats);

        // A plain CharacterStats has no combat stats, so only the base fields are copied.
        CharacterCombatStats s = stats as CharacterCombatStats;
        if (s == null)
            return;

        attack = s.attack;
        defense = s.defense;
        armor = s.armor;
        bIsUnblockable = s.bIsUnblockable;

    }
}
/// <summary>
/// Class to handle combat stats specific to enemies.
/// </summary>
[Serializable]
public class EnemyStats : CharacterCombatStats
{

    public EnemyStats()
    {
        this.type = CharacterType.ENEMY;
        // Enemies start with a single life instead of the base 10.
        this.lives = 1;
    }
}

/// <summary>
/// Class to handle combat stats specific to the hero.
/// </summary>
[Serializable]
public class HeroStats : CharacterCombatStats
{
    public HeroStats()
    {
        this.type = CharacterType.HERO;
    }

    /// <summary>
    /// Total lives of the hero.
    /// </summary>
    /// <remarks>The sum of basic and bought lives.</remarks>
    public int totalLives
    {
        get
        {
            return (this.lives + this.boughtLives);
        }
    }

    [HideInInspector]
    public int boughtLives = 0;

    #region Public Methods

    /// <summary>
    /// Removes a life from the hero.
    /// </summary>
    public void RemoveLife()
    {
        // Base lives are spent before bought lives; with none of either, nothing goes below zero.
        if(this.lives > 0)
        {
            this.lives--;
        }
        else
        {
            if(this.boughtLives > 0)
            {
                this.boughtLives--;
            }
            else
            {
                this.boughtLives = 0;
            }
        }
    }

    #endregion
}
