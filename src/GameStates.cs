/*
 * Top-level game states, from menu and exploration to combat and credits.
 */
using UnityEngine;

public enum GameStates
{
    Menu,

    Explore,

    Combat,

    Cinematic,

    GameState,

    Instructions,

    NULL,

    Credits,
}
