// The credits scene, opened from the menu.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void BuildCredits()
	{
		Config(Credits, Menu, GameStates.Credits);
		Obj("Credits").AddComponent<ScrollingCredits>().scrollTime = 10f;
		var voice = Obj("MenuVoice");
		var dialogue = Obj("Dialog credits").AddComponent<DialogueSequence>();
		dialogue.startOnAwake = true;
		dialogue.dseq = new List<DialogueSequenceItem>();
		// One item per row of data/clips/credits.txt, in file order, all played on MenuVoice. Only
		// the clip name column is read.
		foreach (string[] row in Table("credits"))
		{
			dialogue.dseq.Add(new DialogueSequenceItem { targetSource = voice, m_audioClip = new ExternAudioClip { m_defaultAudioClipPath = "Audio/" + row[0] + ".wav" } });
		}
	}
}
