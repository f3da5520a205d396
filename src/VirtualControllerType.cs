/*
 * Names three virtual controller kinds: a joystick, a two-step control and CONV_1.
 */
using UnityEngine;

public enum VirtualControllerType {
    JOYSTICK,
    TWOSTEPCONTROL,
    CONV_1
}
