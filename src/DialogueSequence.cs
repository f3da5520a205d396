/*
 * Plays an inspector-built list of audio lines in order, once or looping, from a coroutine started
 * by StartDialogue. StartDialogue first copies each item's clip, duration and delay out of
 * LangConfig's current data. When louiseCanTalk is false, it also idles and silences Louise and
 * raises her stateLock, which the sequencer's end, StopDialogue, OnDestroy or a restart lowers
 * again. The static running, current and louiseCantTalk fields are shared by all instances, so
 * whichever sequence last starts or ends sets them. Validation of checkpointStop can end a
 * sequence early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class DialogueSequence : MonoBehaviour
{
    [HideInInspector]
    public bool startOnAwake;

    /// <summary>
    /// Starts true; a talk-allowed start and every end path set it false, and only a silencing
    /// start with Louise present sets it true.
    /// </summary>
    public static bool louiseCantTalk = true;
    public static bool running;
    /// <summary>
    /// Set to the sequence whose coroutine last began, and cleared to null by any sequence ending.
    /// </summary>
    public static DialogueSequence current;

    public bool louiseCanTalk;
    public bool isDone;
    public bool loopSequence;
    public float postDelay;
    public bool stopUsingCheckpoint;
    public CheckPoint checkpointStop;

    [HideInInspector]
    public int playCount;
    /// <summary>
    /// Incremented before the post delay, so during that wait it is one ahead of playCount; both
    /// reset to 0 on start and on stop.
    /// </summary>
    [HideInInspector]
    public int playCountNoPostDelay;

    [SerializeField]
    public List<DialogueSequenceItem> dseq = new List<DialogueSequenceItem>();

    private IEnumerator seq;

    void Start()
    {
        if (startOnAwake)
        {
            StartDialogue();
        }
    }

    public void StartDialogue()
    {
        // Restarting cancels any sequence already running on this object, so calling this twice
        // never runs two sequencers on it; a silencing run cut this way gives its lock back.
        if (!louiseCanTalk && seq != null && !isDone && Louise.current != null)
        {
            Louise.current.stateLock--;
        }
        StopAllCoroutines();
        isDone = false;

        // Re-resolved on every start, so a language change takes effect at the next restart; the
        // runtime fields are read from the m_ fields even when LangConfig is absent.
        foreach (DialogueSequenceItem d in dseq)
        {
            if (LangConfig.instance != null)
            {
                d.m_audioClip.setExternData(LangConfig.instance.currentAudioClipData);
                d.m_duration.setExternData(LangConfig.instance.currentFloatData);
                d.m_delay.setExternData(LangConfig.instance.currentFloatData);
            }

            d.audioClip = d.m_audioClip.audioClip;
            d.duration = d.m_duration;
            d.delay = d.m_delay;
        }

        // A silencing sequence needs Louise present; without her it neither sets the flag nor
        // takes the lock.
        if (louiseCanTalk)
        {
            louiseCantTalk = false;
        }
        else if (Louise.current != null)
        {
            louiseCantTalk = true;
            Louise.current.currentState = Louise.States.Idle;
            // One lock per silencing start; the matching decrement comes from whichever end path
            // runs.
            Louise.current.stateLock++;

            if (Louise.current.audioSource != null)
            {
                Louise.current.audioSource.Stop();
            }

            if (Louise.current.mouth.audioSource != null)
            {
                Louise.current.mouth.audioSource.Stop();
            }
        }

        if (stopUsingCheckpoint && checkpointStop != null)
        {
            // Only this checkpoint matters: OnCheckPointValidation ignores any other one passed to
            // it.
            checkpointStop.RegisterGameObject(gameObject);
        }

        StartCoroutine(seq = DialogueSequencer());
    }

    void OnCheckPointValidation(CheckPoint c)
    {
        if (!stopUsingCheckpoint || c != checkpointStop)
        {
            return;
        }

        StopDialogue();
    }

    /// <summary>
    /// Ends the run immediately and clears the shared flags and both counters; it does not stop the
    /// AudioSource, so a line already playing keeps sounding.
    /// </summary>
    public void StopDialogue()
    {
        StopCoroutine(seq);
        isDone = true;
        louiseCantTalk = false;
        running = false;
        current = null;

        if (!louiseCanTalk && Louise.current != null)
        {
            Louise.current.stateLock--;
        }

        playCount = playCountNoPostDelay = 0;
    }

    void OnDestroy()
    {
        // isDone stays false while a silencing run holds its lock, including a checkpoint-stopped
        // run that has finished playing, so the lock is released here only when no other path
        // released it.
        if (!louiseCanTalk && !isDone && Louise.current)
        {
            Louise.current.stateLock--;
        }

        louiseCantTalk = false;
        running = false;
        current = null;
    }

    /// <summary>
    /// Each item waits its delay, then plays its clip and waits either the clip length or its
    /// duration; items without a clip are skipped with no wait. The target's name picks the source:
    /// MenuVoice and CinemaFader redirect to GameController's SFX and cinematic sources, any other
    /// target uses its own AudioSource (skipped if it has none), and no target means blakeSource.
    /// Example: delay 0.5 with a 2 s clip and useSoundDuration gives 2.5 s before the next item.
    /// </summary>
    private IEnumerator DialogueSequencer()
    {
        running = true;
        current = this;
        playCount = playCountNoPostDelay = 0;
        // Runs at least once; with loopSequence set it repeats until StopDialogue, a restart or
        // the object's destruction stops the coroutine.
        do {

            foreach (DialogueSequenceItem seqitem in dseq)
            {
                if (seqitem.audioClip != null)
                {
                    if (seqitem.targetSource != null && seqitem.targetSource.name == "MenuVoice")
                    {
                        AudioSource sfxSource = GameController.current.audioSFX;
                        // The source is stopped and given the clip before the delay but only
                        // played after it, so it stays silent through the delay.
                        sfxSource.Stop();
                        sfxSource.clip = seqitem.audioClip;

                        float startTime = Time.time;
                        while (Time.time - startTime < seqitem.delay)
                        {
                            yield return null;
                        }

                        startTime = Time.time;
                        // With useSoundDuration off, a duration shorter than the clip lets the
                        // next item on the same source cut it off, since each item calls Stop
                        // first; a longer duration leaves silence.
                        float duration = seqitem.useSoundDuration
                            ? seqitem.audioClip.length
                            : seqitem.duration;
                        sfxSource.Play();
                        while (Time.time - startTime < duration)
                        {
                            yield return null;
                        }
                    }
                    else if (seqitem.targetSource != null && seqitem.targetSource.name == "CinemaFader")
                    {
                        AudioSource cineSource = GameController.current.audioCinematic;
                        cineSource.Stop();
                        cineSource.clip = seqitem.audioClip;

                        float startTime = Time.time;
                        while (Time.time - startTime < seqitem.delay)
                        {
                            yield return null;
                        }

                        startTime = Time.time;
                        float duration = seqitem.useSoundDuration
                            ? seqitem.audioClip.length
                            : seqitem.duration;
                        cineSource.Play();
                        while (Time.time - startTime < duration)
                        {
                            yield return null;
                        }
                    }
                    else if (seqitem.targetSource != null)
                    {
                        AudioSource source = seqitem.targetSource
                            .GetComponent<AudioSource>();

                        if (source != null)
                        {
                            source.Stop();
                            source.clip = seqitem.audioClip;

                            float startTime = Time.time;
                            while (Time.time - startTime < seqitem.delay)
                            {
                                yield return null;
                            }

                            startTime = Time.time;
                            float duration = seqitem.useSoundDuration
                                ? seqitem.audioClip.length
                                : seqitem.duration;
                            source.Play();
                            while (Time.time - startTime < duration)
                            {
                                yield return null;
                            }
                        }
                    }
                    else
                    {
                        AudioSource nativeSource = GameController.current.blakeAudio.blakeSource;

                        if (nativeSource != null)
                        {
                            nativeSource.Stop();
                            nativeSource.clip = seqitem.audioClip;

                            float startTime = Time.time;
                            while (Time.time - startTime < seqitem.delay)
                            {
                                yield return null;
                            }

                            startTime = Time.time;
                            float duration = seqitem.useSoundDuration
                                ? seqitem.audioClip.length
                                : seqitem.duration;
                            nativeSource.Play();
                            while (Time.time - startTime < duration)
                            {
                                yield return null;
                            }
                        }
                    }
                }
            }

            // This frame wait guarantees a yield per pass, so a looping sequence with no playable
            // items cannot spin forever inside one frame.
            yield return null;
            
            playCountNoPostDelay++;

            if (postDelay != 0)
            {
                float startPostDelay = Time.time;
                while (Time.time - startPostDelay < postDelay)
                {
                    yield return null;
                }
            }

            playCount++;

        } while (loopSequence);

        running = false;
        current = null;

        // Checkpoint-stopped sequences are only marked done, and their lock only released, by
        // StopDialogue (or OnDestroy).
        if (!stopUsingCheckpoint)
        {
            isDone = true;
        }

        if (!louiseCanTalk && !stopUsingCheckpoint && Louise.current != null)
        {
            Louise.current.stateLock--;
        }

        louiseCantTalk = false;
    }
}

/// <summary>
/// One line of a sequence: the m_ fields hold the language-dependent sources, and StartDialogue
/// copies them into audioClip, duration and delay, which are the fields the sequencer reads.
/// </summary>
[Serializable]
public class DialogueSequenceItem
{
    public string name = "DialogueSequenceItem";

    public AudioClip audioClip;
    public ExternAudioClip m_audioClip;
    public GameObject targetSource;
    public float delay;
    public ExternFloat m_delay;
    public float duration;
    public ExternFloat m_duration;
    /// <summary>
    /// When true, the clip's own length sets how long the item lasts and duration is ignored.
    /// </summary>
    public bool useSoundDuration = true;
}
