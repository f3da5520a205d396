using UnityEngine;
using TBE_3DCore;

public class AudioTestBehaviour : MonoBehaviour 
{
	private Camera cam;

	private float angle = 0;

	// Use this for initialization
	void Start () 
	{
		cam = GameObject.Find ("Main Camera").GetComponent<Camera>();

		transform.position = cam.transform.position + Vector3.right * 4.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Orbits 4 units from the camera at 2 degrees per frame, so one turn takes 180 frames.
		transform.position = cam.transform.position + 
			Quaternion.AngleAxis(angle, Vector3.up) * (Vector3.right * 4.0f);

		angle += 2;
	}

}
