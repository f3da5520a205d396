/*
 * Serializable entry pairing an AudioClip with a lookup name and category.
 */
using UnityEngine;
using System;

[System.Serializable]
public class EmbedAudioClip
{
	[SerializeField]
	public string name;
	[SerializeField]
	public string category;
	[SerializeField]
	public AudioClip audioClip;
}
