/*
 * Names four sound groups: SFX, VOICE, CINEMATIC and BGM.
 */
using UnityEngine;

public enum SoundGroup { 
    SFX,
    VOICE,
    CINEMATIC,
    BGM
}
