/*
 * Runs a spoken language menu. StartWithLanguage builds a tree with an FR node and, unless
 * onlyFrench, an EN node; when selected, each node queues three prompt clips on a
 * CoroutineSequencer, and when validated it parses its node name into selectedLanguage and sets
 * done. StartMenu waits one second before enabling input. Update then maps right and left attacks
 * to moving between nodes and a draw to menuTree.Down, stopping any speech and queueing a cue clip
 * first, while a tap replays the current node's prompts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MenuLanguageSelector : MonoBehaviour { 
    datastructure.TreeStructure menuTree;

    CoroutineSequencer seq;

    AudioSource source;

    GameController game;

    InputController input;

	public EmbedAudioLibrary audioLibrary;

	public AudioClip selection;
	public AudioClip francais;
	public AudioClip english;

	public AudioClip frConfirm;
	public AudioClip enConfirm;

	public AudioClip frChange;
	public AudioClip enChange;

	public bool onlyFrench = false;

	public bool done = false;
	
	public Lang selectedLanguage;

	bool started = false;

	void Start() {
		game = GameController.current;
		input = game.input;
		source = game.audioSFX;
	}

	public void StartWithLanguage() {
		menuTree = new datastructure.TreeStructure();
		menuTree.onAnyValidate = (node) =>
			seq.AddPlay(PlaySoundCoroutine(selection,false,-0.3f));

		datastructure.TreeNode fr = new datastructure.TreeNode();
		fr.name = "FR";
		fr.onSelect = (node) => {
			seq.AddPlay(PlaySoundCoroutine(francais,false, -0.3f));
			seq.AddPlay(PlaySoundCoroutine(frConfirm,false, -0.3f));
			seq.AddPlay(PlaySoundCoroutine(frChange,false, -0.3f));
		};
		
        fr.onValidate = (node) =>
        {
            this.selectedLanguage = (Lang)Enum.Parse(typeof(Lang), node.name);
            done = true;
        };
		
		
		if(!onlyFrench) {
			datastructure.TreeNode en = new datastructure.TreeNode();
			en.name = "EN";
			en.onSelect = (node) => {
				seq.AddPlay(PlaySoundCoroutine(english,false,-0.3f));
				seq.AddPlay(PlaySoundCoroutine(enConfirm,false, -0.3f));
				seq.AddPlay(PlaySoundCoroutine(enChange,false, -0.3f));
			};
			
			en.onValidate = (node) => {
				this.selectedLanguage = (Lang)Enum.Parse(typeof(Lang), node.name);
				done = true;
			};
			
			// The system language only sets the order: French puts FR first, and every other
			// language puts EN first.
			switch(Application.systemLanguage) {
				case SystemLanguage.French:
					menuTree.root.AddChild(fr);
					menuTree.root.AddChild(en);
					break;
					
				case SystemLanguage.English:
					menuTree.root.AddChild(en);
					menuTree.root.AddChild(fr);
					break;
					
				default:
					menuTree.root.AddChild(en);
					menuTree.root.AddChild(fr);
					break;
			}
		} else {
			menuTree.root.AddChild(fr);
		}
		
       

        // The callbacks read the seq field when they run, so it must exist before the menu is
        // initialised and started.
        seq = CoroutineSequencer.CreateSequencer(base.gameObject,false);

        menuTree.init();

		StartCoroutine(StartMenu());
		Debug.Log("MENU LANG SELECTOR START");
    }

    IEnumerator SecureSpeech(AudioClip speech)
    {
		// Clearing started blocks Update's input handling until the queued speech has finished.
		started = false;
        seq.AddPlay(PlaySoundCoroutine(speech, false, -0.3f));
		
		while(seq.isPlaying)
			yield return null;
		
		started = true;
	}

	IEnumerator StartMenu() {
		// Real time is used, so the one-second wait still ends when Time.timeScale is 0.
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < 1f) yield return null;
		menuTree.Down(false);

		started = true;
	}

    void Update()
    {
		if(!started)
			return;

		if(input.justDid(InputActionName.ATTACK_RIGHT)!= null && menuTree.HasRight()) {
            source.Stop();
            seq.StopSequence();
            seq.AddPlay(PlaySoundCoroutine(this.audioLibrary.getSoundByName("droite-gauche").audioClip, false, -0.3f));
            menuTree.Right(false);
            
        }

        else if (input.justDid(InputActionName.ATTACK_LEFT)!= null && menuTree.HasLeft()) {
            source.Stop();
            seq.StopSequence();
            seq.AddPlay(PlaySoundCoroutine(this.audioLibrary.getSoundByName("gauche-droite").audioClip, false, -0.3f));
            menuTree.Left(false);
        } else if (input.justDid(InputActionName.ATTACK_FRONT) == null && input.justDid(InputActionName.DRAW) != null) {
            source.Stop();
            seq.StopSequence();
            seq.AddPlay(PlaySoundCoroutine(selection, false, -0.3f));
           menuTree.Down(false);
           return;
        }

        // A tap while nothing is queued replays the current node's prompts by calling its onSelect
        // again.
        if (input.justDid(InputActionName.TAP) != null && !seq.isPlaying)
        {
            menuTree.currentNode.onSelect(menuTree.currentNode);
        }
    }

    public Coroutine PlaySound(AudioClip clip, System.Action onComplete = null, float v = 1)
    {
        if (clip != null)
        {
            source.PlayOneShot(clip);
            // The wait runs on the GameController and uses scaled time through WaitForSeconds, so
            // onComplete fires after the clip's length.
            return game.StartCoroutine(WaitForSoundEnd(clip.length, onComplete));
        }
        return null;
    }
    protected IEnumerator DelayCallCoroutine(System.Action call, float duration =0)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < duration) yield return null;

        if (call != null)
            call();
    }

    protected IEnumerator PlaySoundCoroutine(AudioClip clip, bool stop= false, float delay = -0.3f)
    {
        if (clip != null)
        {

            if (stop)
                source.Stop();
            source.PlayOneShot(clip);

			// The coroutine ends clip.length + delay real seconds after starting; with the default
			// -0.3, a 2.0 s clip waits 1.7 s, so the sequencer's next clip starts 0.3 s before
			// this one ends. A null clip finishes at once.
			float startTime = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup - startTime < clip.length + delay) yield return null;
        }
       
    }
    protected IEnumerator WaitForSoundEnd(float duration, System.Action onComplete)
    {

        yield return new WaitForSeconds(duration);
        if (onComplete != null)
            onComplete();
    }
}
