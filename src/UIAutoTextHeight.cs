using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
[RequireComponent(typeof(Text))]
public class UIAutoTextHeight : MonoBehaviour {

	private Text text;
	private LayoutElement layoutElement;

	// Use this for initialization
	void Start () 
	{
		text = GetComponent<Text>();
		layoutElement = GetComponent<LayoutElement>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		float h = text.preferredHeight;
		// Copied every frame so the layout follows text changes. Setting min equal to preferred
		// stops the layout shrinking it.
		layoutElement.minHeight = layoutElement.preferredHeight = h;
	}
}
