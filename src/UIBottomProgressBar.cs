/*
 * Shows progress by scaling the bar horizontally; Awake and Hide set it to zero width.
 */
using UnityEngine;

public class UIBottomProgressBar : MonoBehaviour 
{
	public RectTransform barRectTransform;

	private Vector3 scale = new Vector3(0f, 1f, 1f);

	void Awake () 
	{
		barRectTransform.localScale = scale;
	}

	public void Hide() 
	{
		barRectTransform.localScale = new Vector3(0f, 1f, 1f);
	}
	
	public void Progress(float progress01 = 0f) 
	{
		// Clamps to 0..1, so 1.3 fills the bar.
		scale.x = (progress01 < 0f ? 0f : (progress01 > 1f ? 1f : progress01));
		barRectTransform.localScale = scale;
	}
}
