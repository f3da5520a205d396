/*
 * Builds one combat slot per direction from a GameObject and registers it in the static slots
 * dictionary, where a second slot for the same direction makes Dictionary.Add throw. With no
 * children, the object's own AudioSource and TBE_Filter serve both roles; with exactly two, the
 * children named Action and Reaction supply them, and any other count leaves them null.
 * HighlightDirection marks only the matching slot, and the sorter orders slots by the direction's
 * enum value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TBE_3DCore;

public class HeroCombatSlot {
	public static Dictionary<CombatDirection, HeroCombatSlot> slots = new Dictionary<CombatDirection, HeroCombatSlot>();

	public GameObject gameObject;
	public AudioSource audioSource1;
	public AudioSource audioSource2;
	public TBE_Filter filter1;
	public TBE_Filter filter2;
	public CombatDirection direction;

	public bool highlighted;

	public AudioSource audioSource {
		get { return audioSource1; }
	}
	
	public HeroCombatSlot(CombatDirection direction, GameObject gameObject) {
		this.direction = direction;
		this.gameObject = gameObject;

		int childCount = this.gameObject.transform.childCount;

		if(childCount == 0) {
			audioSource1 = audioSource2 = this.gameObject.GetComponent<AudioSource>();
			filter1 = filter2 = this.gameObject.GetComponent<TBE_3DCore.TBE_Filter>();
		}
		else if(childCount == 2) {
			GameObject action = this.gameObject.transform.FindChild("Action").gameObject;
			GameObject reaction = this.gameObject.transform.FindChild("Reaction").gameObject;
			audioSource1 = action.GetComponent<AudioSource>();
			audioSource2 = reaction.GetComponent<AudioSource>();
			filter1 = action.GetComponent<TBE_3DCore.TBE_Filter>();
			filter2 = reaction.GetComponent<TBE_3DCore.TBE_Filter>();

		}

		slots.Add(direction, this);
	}

	public static void HighlightDirection(CombatDirection direction) {
		foreach(KeyValuePair<CombatDirection, HeroCombatSlot> entry in HeroCombatSlot.slots) {
			entry.Value.highlighted = direction == entry.Value.direction;
		}
	}
}

public class HeroCombatSlotSorter : IComparer<HeroCombatSlot> {
	public int Compare(HeroCombatSlot s1, HeroCombatSlot s2) {
		if(s1.direction == s2.direction)
			return 0;
		
		if(s1.direction < s2.direction)
			return -1;
		
		return 1;
	}
}
