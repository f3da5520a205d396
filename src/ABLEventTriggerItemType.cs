using UnityEngine;

/// <summary>
/// 规定 EventTrigger Item type
/// </summary>
[System.Serializable]
public enum ABLEventTriggerItemType
{
    /// <summary>
    /// Serialized by integer value, so add new items only at the end. EnableGameObject and
    /// DisableGameObject are separate values.
    /// </summary>
    EnableDisable,

    ActivateCheckpoint,     // 激活 Checkpoint 

    PlayAudioObject,        // 播放对应 Audio object

    StopAudioObject,        // 终止对应 Audio object

    PlayStopAudioObject,

    StopPlayAudioObject,

    PlayLoopAudioObject,

    PlayLoopStopAudioObject,

    StopPlayLoppeAudioObject,

    // 移动
    StartMoveObject,

    StartDialogue,

    EnableGameObject,   DisableGameObject,


    BlakeSwordTRUE,

    BlakeSwordFALSE,

    ActivateSource,

    DeactivateSource,

    RegisterAudioLibrary,

    UnregisterAudioLibrary,
}
