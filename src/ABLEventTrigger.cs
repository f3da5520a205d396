/*
 * Fires a list of timed actions when a named object enters a trigger volume or when a bound
 * checkpoint validates, and runs a matching undo step on exit. Start resolves each item's
 * localized delay and clip and adds the instance to the static list. Entering starts one
 * TriggerCoroutine per eligible item, which waits the delay and then acts on the item's GameObject
 * or on the hero's sword flag. Exiting stops the pending coroutine of paired audio items and
 * reverses them, and deactivates EnableDisable objects. triggerOnce guards entering and exiting
 * separately, and with doOnCheckpointUnlock only the checkpoint path fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ABLEventTrigger : MonoBehaviour
{
	public static List<ABLEventTrigger> list = new List<ABLEventTrigger>();

	/// <summary>
	/// When set, solid collisions are routed into the same enter and exit handlers as trigger
	/// contacts.
	/// </summary>
	public bool isNotTrigger;
	public bool triggerOnce = true;
	public bool doOnCheckpointUnlock;
	public CheckPoint checkpoint;

	protected bool entered;
	protected bool exited;

	public List<ABLEventTriggerItem> triggerItems;

	/// <summary>
	/// Names of the GameObjects whose colliders set off this trigger; matching is by exact name,
	/// not by reference.
	/// </summary>
	[HideInInspector]
	public List<string> triggers;
	
	void Start()
	{
		foreach(ABLEventTriggerItem item in triggerItems)
		{
			if(LangConfig.instance != null)
			{
				// With a language config present, the extern values are pointed at its current
				// data before they are read below, so the delay and clip follow the active
				// language.
				item.m_forceClip.setExternData(LangConfig.instance.currentAudioClipData);
				item.m_delay.setExternData(LangConfig.instance.currentFloatData);
			}
			// The resolved delay and clip are copied into the plain fields that TriggerCoroutine
			// and DoEXIT read.
			item.delay = item.m_delay;
			item.forceClîp	= item.m_forceClip.audioClip;
		}
		if(doOnCheckpointUnlock && checkpoint != null) {
			checkpoint.RegisterGameObject(gameObject);
		}
		
		list.Add(this);
	}
	
	protected void OnCheckPointValidation(CheckPoint c) {
		if(c == checkpoint) {
			DoENTER();
		}
	}
	
	protected void OnCollisionEnter(Collision collision) {
		if(isNotTrigger) {
			OnTriggerEnter(collision.collider);
		}
	}
	
	protected void OnDestroy() {
		list.Remove(this);
	}
	
	protected void OnCollisionExit(Collision collision) {
		if(isNotTrigger) {
			OnTriggerExit(collision.collider);
		}
	}
	
	protected void OnTriggerEnter(Collider collider) {
		// Checkpoint-driven triggers ignore physical contact entirely, so only
		// OnCheckPointValidation can fire them.
		if(doOnCheckpointUnlock) {
			return;
		}
		if(triggers.Contains(collider.gameObject.name)) {
			DoENTER();
		}
	}

	protected void DoENTER()
	{
		if(triggerOnce && entered) return;

		foreach(ABLEventTriggerItem item in triggerItems)
		{
			// The coroutine increments triggerCounter before its first yield, so the next entry
			// already sees it: with retriggerCount 0 an item fires only once (0 <= 0, then 1 <= 0
			// fails), and with 2 it fires three times.
			if(item.infiniteRetrigger || item.triggerCounter <= item.retriggerCount)
			{
				// The enumerator is stored on the item so DoEXIT can stop it if the exit comes
				// before the delay runs out.
				StartCoroutine(item.coroutine = TriggerCoroutine(item));
			}
		}

		if(triggerOnce)
		{
			entered = true;
		}
	}

	protected void OnTriggerExit(Collider collider)
	{
		if(doOnCheckpointUnlock) {
			return;
		}
		if(triggers.Contains(collider.gameObject.name))
		{
			DoEXIT ();
		}
	}

	protected void DoEXIT()
	{
		// exited is tracked apart from entered, so with triggerOnce the exit actions run at most
		// once, however many entries happened.
		if(triggerOnce && exited) return;

		GameObject go;
		AudioSource source;

		foreach(ABLEventTriggerItem item in triggerItems)
		{
			go = item.gameobject;
			// Items without a GameObject get no exit handling at all, so their pending coroutine
			// is not stopped here.
			if(go == null) continue;

			switch(item.triggerType)
			{
				case ABLEventTriggerItemType.PlayStopAudioObject:
				case ABLEventTriggerItemType.PlayLoopStopAudioObject:
					StopCoroutine(item.coroutine);
					source = go.GetComponent<AudioSource>();
					if(source != null)
					{
						source.Stop();
					}
					break;
				case ABLEventTriggerItemType.StopPlayAudioObject:
					StopCoroutine(item.coroutine);
					source = go.GetComponent<AudioSource>();
					if(source == null) break;
				
					if(item.forceClîp != null)
						source.clip = item.forceClîp;
				
					source.Play();
					break;
				case ABLEventTriggerItemType.StopPlayLoppeAudioObject:
					StopCoroutine(item.coroutine);
					source = go.GetComponent<AudioSource>();
					if(source == null) break;
				
					if(item.forceClîp != null)
						source.clip = item.forceClîp;
				
					source.loop = true;
				
					source.Play();
					break;
				case ABLEventTriggerItemType.EnableDisable:
					go.SetActive(false);
					break;
			}
		}

		if(triggerOnce)
		{
			exited = true;
		}
	}

	protected IEnumerator TriggerCoroutine(ABLEventTriggerItem triggerItem) {
		
		triggerItem.triggerCounter++;

		float startTime = Time.time;
		// The comparison is inclusive, so even a zero delay waits one frame; with delay 0.5 the
		// actions run on the first frame more than 0.5 s after the start.
		while(Time.time - startTime <= triggerItem.delay) {
			yield return null;
		}

		switch(triggerItem.triggerType) {
			// The sword flags act on the hero and need no GameObject, so they are applied before
			// the null check.
			case ABLEventTriggerItemType.BlakeSwordFALSE:
				Hero.current.hasSword = false;
				break;
			case ABLEventTriggerItemType.BlakeSwordTRUE:
				Hero.current.hasSword = true;
				break;
		}

		GameObject go = triggerItem.gameobject; 
		
		if(go != null) {
			switch(triggerItem.triggerType) {
				case ABLEventTriggerItemType.DisableGameObject:
					go.SetActive(false);
					break;
				

				case ABLEventTriggerItemType.EnableDisable:
				case ABLEventTriggerItemType.EnableGameObject:
					go.SetActive(true);
					break;

				case ABLEventTriggerItemType.ActivateCheckpoint:
					go.SendMessage("OnCheckPointDone");
					break;

				case ABLEventTriggerItemType.PlayAudioObject:
				case ABLEventTriggerItemType.PlayStopAudioObject:
					AudioSource source = go.GetComponent<AudioSource>();
					if(source != null) {
						source.loop = false;
						
						if(triggerItem.forceClîp != null)
							source.clip = triggerItem.forceClîp;
						
						source.Play();
					}
					break;

				case ABLEventTriggerItemType.PlayLoopAudioObject:
				case ABLEventTriggerItemType.PlayLoopStopAudioObject:
					AudioSource loopSource = go.GetComponent<AudioSource>();
					if(loopSource != null) {
						if(triggerItem.forceClîp != null)
							loopSource.clip = triggerItem.forceClîp;
						
						loopSource.loop = true;				
						loopSource.Play();
					}
					break;

				case ABLEventTriggerItemType.StartMoveObject:
					MovingObject mo = go.GetComponent<MovingObject>();
					if(mo != null) {
						mo.StartMovement();
					}
					break;

				case ABLEventTriggerItemType.StartDialogue:
					DialogueSequence ds = go.GetComponent<DialogueSequence>();
					if(ds != null) {
						ds.StartDialogue();
					}
					break;
					
				case ABLEventTriggerItemType.StopAudioObject:
				case ABLEventTriggerItemType.StopPlayAudioObject:
				case ABLEventTriggerItemType.StopPlayLoppeAudioObject:
					AudioSource stopSource = go.GetComponent<AudioSource>();
					
					if(stopSource != null) {
						stopSource.Stop();
					}
					break;
					
				case ABLEventTriggerItemType.ActivateSource:
					AudioGameObject sourceToActivate = go.GetComponent<AudioGameObject>();
					sourceToActivate.FadeInToActivate();
					break;
					
				case ABLEventTriggerItemType.DeactivateSource:
					AudioGameObject sourceToDeactivate = go.GetComponent<AudioGameObject>();
					sourceToDeactivate.FadeOutToDeactivate();
					break;
					
				case ABLEventTriggerItemType.RegisterAudioLibrary:
					// BroadcastMessage reaches the object and all its children;
					// DontRequireReceiver avoids an error when nothing handles the message.
					go.BroadcastMessage("RegisterAL", SendMessageOptions.DontRequireReceiver);
					break;
					
				case ABLEventTriggerItemType.UnregisterAudioLibrary:
					go.BroadcastMessage("UnRegisterAL", SendMessageOptions.DontRequireReceiver);
					break;
			}
		}
	}
}

[Serializable]
public class ABLEventTriggerItem {
	public GameObject gameobject;
	public ABLEventTriggerItemType triggerType;
	public float delay;
	
	public ExternFloat m_delay;
	
	public bool infiniteRetrigger;
	public int retriggerCount = 0;
	public AudioClip forceClîp;

	[SerializeField]
	public ExternAudioClip		m_forceClip;
	[HideInInspector]
	public int triggerCounter = 0;
	[HideInInspector]
	public IEnumerator coroutine;
}
