/*
 * Names input actions such as attacks, movement and turning, with NULL as the final member.
 */
using UnityEngine;

public enum InputActionName
{
    PROTECT,
    PUSHAWAY,
    BAIL,
    DRAW,
    ATTACK_FRONT,
    ATTACK_BEHIND,
    ATTACK_LEFT,
    ATTACK_RIGHT,
    MOVE_FORWARD,
    MOVE_BACKWARD,
    TURN_LEFT,
    TURN_RIGHT,
    META_1,
    TAP,
    ACTION,
    WALK,
    RUN,
    NULL
}
