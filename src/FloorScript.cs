/*
 * Keeps the colliders currently inside this object's trigger and mirrors its own enabling onto
 * them. When disabled, it sends each one OnTriggerExit with this collider and empties the list;
 * when enabled, it sends OnTriggerEnter to any colliders still listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FloorScript : MonoBehaviour
{
	public FloorTypes floorType;
	
	[HideInInspector]
	public List<Collider> colliders;
	
	private void Awake() {
		colliders = new List<Collider>();
	}
	
	private void OnEnable()
	{
		foreach(Collider c in colliders)
		{
			if(c != null && GetComponent<Collider>() != null) {
				c.gameObject.SendMessage("OnTriggerEnter", GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			}
		}
		
	}

	private void OnTriggerEnter(Collider other)
	{
		colliders.Add(other);
	}

	void OnTriggerExit(Collider other)
	{
		colliders.Remove(other);
	}

	private void OnDisable()
	{
		foreach(Collider c in colliders)
		{
			if(c != null && GetComponent<Collider>() != null) {
				c.gameObject.SendMessage("OnTriggerExit", GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
			}
		}
		colliders.Clear();
	}
}
