using UnityEngine;

/// <summary>
/// Scrolls the credits of the credits scene upwards, and reports done once scrollTime has passed.
/// </summary>
public class ScrollingCredits : MonoBehaviour {

	public static ScrollingCredits current;

	[SerializeField]
	public float scrollTime = 60f;
	[SerializeField]
	public float scrollSpeed = 20f;

	[HideInInspector]
	public bool done = false;

	float elapsed = 0f;

	void Awake() {
		current = this;
	}

	void Update() {
		if (done)
			return;

		transform.localPosition = transform.localPosition + Vector3.up * (scrollSpeed * Time.deltaTime);

		elapsed += Time.deltaTime;
		if (elapsed >= scrollTime)
			done = true;
	}

	void OnDestroy() {
		if (current == this)
			current = null;
	}
}
