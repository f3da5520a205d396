/*
 * Game-wide events: start, sword out or in, combat, game over.
 */
using UnityEngine;

public enum GameEvent
{
    GAME_STARTED,

    SWORD_OUT,

    SWORD_IN,

    ENTERED_COMBAT,

    EXIT_COMBAT,

    GAME_OVER,

    SCENE_START,
}
