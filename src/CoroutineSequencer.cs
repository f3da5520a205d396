/*
 * Runs queued coroutines one after another on a single Unity coroutine. Each frame, the player
 * advances the first unfinished enumerator one step, drops the ones that have finished, and stops
 * once none advanced. Coroutines are queued with Add before StartSequence, or with AddPlay at any
 * time. StopSequence empties the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineSequencer : MonoBehaviour {

    private IEnumerator sequencePlayer;

    public bool autoDestroy;
    public CoroutineSequence sequence = new CoroutineSequence();

    private List<IEnumerator> garbage = new List<IEnumerator>();
    protected bool _isPlaying;
    public bool isPlaying { get { return _isPlaying; } }

    public static CoroutineSequencer CreateSequencer(GameObject go, bool autoDestroy = false)
    {
        CoroutineSequencer sequencer   = go.AddComponent<CoroutineSequencer>();
        sequencer.autoDestroy = autoDestroy;

        return sequencer;
    }

    public void StartSequence()
    {
        _isPlaying = true;
        StartCoroutine(sequencePlayer = SequencePlayer());
    }

    public void Add(IEnumerator coroutine)
    {
        // Adding is refused while the sequence plays; the call only logs.
        if(_isPlaying) { Debug.Log("Warning, can't add coroutine to sequence when its playing."); return; }
        sequence.ienumerators.Add(coroutine);
    }

    public void AddPlay(IEnumerator coroutine)
    {
        sequence.ienumerators.Add(coroutine);
        if(!_isPlaying) { StartSequence(); }
    }

    /// <summary>
    /// Each pass steps the first enumerator whose MoveNext returns true, then waits one frame.
    /// Enumerators ahead of it that returned false are removed after the pass. For a queue [A, B]
    /// where A is finished, the pass drops A and steps B. What an enumerator yields is not acted
    /// on, so each of its steps lasts exactly one frame.
    /// </summary>
    private IEnumerator SequencePlayer()
    {
        bool somethingPlayed = true;
        while(somethingPlayed)
        {
            somethingPlayed = false;
            foreach(IEnumerator e in sequence.ienumerators)
            {
                if(e.MoveNext() == true)
                {
                    _isPlaying = true;
                    somethingPlayed = true;
                    yield return null;
                    break;
                }
                else
                {
                    garbage.Add(e);
                }
            }

            if(garbage.Count > 0)
            {
                foreach(IEnumerator ge in garbage)
                {
                    sequence.ienumerators.Remove(ge);
                }

                garbage.Clear();
            }
        }

        if(!somethingPlayed) { _isPlaying = false; }

        // Destroy(this) removes only this component, leaving its GameObject.
        if(!somethingPlayed && autoDestroy) { Destroy(this); }
    }

    public void StopSequence()
    {
        _isPlaying = false;
        StopAllCoroutines();
        sequence.ienumerators.Clear();

        if(autoDestroy) { Destroy(this); }
    }

    void OnDestroy()
    {
    }
}
