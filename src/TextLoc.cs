/*
 * On each enable, shows textFR when GameController.current.lang is FR, else textEN.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLoc : MonoBehaviour {

	public Text text;

	[TextArea(3,10)]
	public string textFR;

	[TextArea(3,10)]
	public string textEN;

	void OnEnable () 
	{
		GameController gc = GameController.current;

		if(gc.lang == Lang.FR)
		{
			text.text = textFR;
		}
		else
		{
			text.text = textEN;
		}
	}
}
