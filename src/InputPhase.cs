/*
 * Lists six input phase values, declared in order from BEGIN through FINAL.
 */
using UnityEngine;

public enum InputPhase {
    BEGIN,
    BEGAN,
    ON,
    END,
    ENDED,
    FINAL
}
