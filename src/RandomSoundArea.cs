using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class RandomSoundArea : MonoBehaviour {
	public string[] colliderNames;

	public string soundCategory;
	public string soundCategorySlow;
	public string soundCategorySlower;

	public float stepDistance;

	[Range(0,1)]
	public float rolloffFactor = 1;

	public float volume			= 0.5f;
	public float elevation		= 0.5f;

	public float sideOffset		= 0;
	public float frontOffset	= 0;

	private Vector3 offset;

	public bool bFollow;

	public bool random;

	[HideInInspector]
	public bool soundPlaying;

	[HideInInspector]
	public AudioGameObject audioGameObject;

	[HideInInspector]
	public AudioSource audioSource;

	[HideInInspector]
	public TBE_3DCore.TBE_Filter audioFilter;

	public float minRandomRadius = 0;
	public float maxRandomRadius = 4;
	private InputController input;

	protected Vector3 lastPosition		= Vector3.zero;
	protected Vector3 currentPosition	= Vector3.zero;
	protected Vector3 currentRotatedOffset = Vector3.zero;

	// Track mutiple colliders for 360 to avoid onEnter/onExit lag
	private List<Collider> touchingColliders = new List<Collider>();

	void Awake() {
		// Create seperate gameobject to store audio componenties
		GameObject childObject = new GameObject();
		childObject.name		= "sound";
		childObject.transform.parent = this.transform;

		// Add components to sub object
		audioSource		= childObject.AddComponent<AudioSource>();
		audioFilter		= childObject.AddComponent<TBE_3DCore.TBE_Filter> ();
		audioGameObject = childObject.AddComponent<AudioGameObject>();

		audioFilter.rollOffFactor	= rolloffFactor;
		audioSource.volume			= volume;
		audioFilter.dopplerToggle	= false;

		audioSource.dopplerLevel	= 0;
		audioSource.reverbZoneMix	= 1;
		audioFilter.roomToggle 		= false;

		audioSource.outputAudioMixerGroup = Hero.current.EnvironmentalMixGroup;
		audioGameObject.environmental = true;

		offset = new Vector3 (sideOffset, elevation, frontOffset);
	}

	// Use this for initialization
	void Start () {
		input = GameController.current.input;

		// Pick a random sound from category and play at least once
		Preset();
	}

	private void Preset()
	{
		Sound s = AudioManager.instance.getRandomSoundByCategory (soundCategory);

		if (s != null) {
			// The first preview uses the hero's pose, not a collider's, so it plays near the
			// player even outside the zone.
			audioGameObject.transform.position = Hero.current.transform.position + Hero.current.transform.rotation * offset;
			s.playOneShot (audioSource, 0f);
		}
	}

	/// <summary>
	/// Called when collider enter
	/// </summary>
	/// <param name="other">The hitting 3D Collider.</param>
	void Enter(Collider other)
	{
		currentPosition	= lastPosition = Vector3.zero;
		currentRotatedOffset = Vector3.zero;
	}

	/// <summary>
	/// Called when Collider leaves
	/// </summary>
	/// <param name="other">The hitting 3D Collider.</param>
	void Exit(Collider other)
	{
		currentPosition	= lastPosition = Vector3.zero;
		currentRotatedOffset = Vector3.zero;
	}

	/// <summary>
	/// Called every frame for every Collider hitting this
	/// </summary>
	/// <param name="other">The hitting 3D Collider.</param>
	void Stay(Collider other)
	{
		// If the collider does not match the one in the list, do nothings
		if(Array.LastIndexOf(colliderNames, other.gameObject.name) <= -1) {
			return;
		}

		currentPosition = other.gameObject.transform.position;

		if (!random) {
			currentRotatedOffset = other.gameObject.transform.rotation * offset;
		} else {
			// Random mode: a new angle around world up and a new radius in [minRandomRadius,
			// maxRandomRadius) are drawn every frame, ignoring the mover's facing; elevation is
			// added as a plain world-up lift.
			currentRotatedOffset = Quaternion.AngleAxis (360 * UnityEngine.Random.value, Vector3.up) * (Vector3.right * ((maxRandomRadius - minRandomRadius) * UnityEngine.Random.value + minRandomRadius)) + Vector3.up * elevation;
		}

		// Only proceed if we exceeded our step change
		if( Vector3.Distance(currentPosition, lastPosition) >= stepDistance)
		{
			Sound s = AudioManager.instance.getRandomSoundByCategory (soundCategory);
			if (other.gameObject == Hero.current.gameObject) {
				// Walk is checked before run, so walking wins if both are active; an empty slow
				// category falls back to the base one.
				if (input.isDoing (InputActionName.WALK) != null && soundCategorySlower != string.Empty) {
					s = AudioManager.instance.getRandomSoundByCategory (soundCategorySlower);
				} else if (input.isDoing (InputActionName.RUN) == null && soundCategorySlow != string.Empty) {
					s = AudioManager.instance.getRandomSoundByCategory (soundCategorySlow);
				}
			}

			if (s != null) {
				StartCoroutine (playSoundAtPosition (s, currentPosition, currentRotatedOffset));
			} else {
				// No sound found in the chosen category switches this whole area off for good, not
				// just this step.
				gameObject.SetActive (false);
			}

			// Store last position
			lastPosition = currentPosition;
		}
		// If surface follow does not change our distance threshold and sound will not repeat, follow sound with surface itself
		else if( bFollow )
		{
			// Without follow, a playing sound stays where it started while the mover walks on.
			audioGameObject.transform.position = currentPosition + currentRotatedOffset;
		}
	}

	void Update()
	{
		// Stay runs for every tracked collider each frame, so two matching movers share one
		// lastPosition and reset each other's step distance. A collider destroyed inside gets no
		// exit event, so it is dropped first.
		touchingColliders.RemoveAll(c => c == null);
		IEnumerator e = touchingColliders.GetEnumerator();
		while(e.MoveNext()){
			Collider c = (Collider)e.Current;
			Stay(c);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if( touchingColliders.Contains(other) == true ){
			return;
		}

		// Enter resets the shared step state for all movers, not just the new one.
		touchingColliders.Add(other);
		Enter(other);
	}

	private void OnTriggerStay(Collider other)
	{
		if( touchingColliders.Contains(other) == false ){
			// Catches colliders already inside on enable, for which no enter event fires.
			touchingColliders.Add(other);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if( touchingColliders.Contains(other) == true ){
			touchingColliders.Remove(other);
			Exit(other);
		}
	}

	private IEnumerator playSoundAtPosition(Sound s, Vector3 position, Vector3 rotatedOffset)
	{
		// Only one step sounds at a time; requests while one plays are dropped, but Stay has
		// already moved lastPosition on.
		if (!soundPlaying) {
			float soundDuration = s.audioClip.length;
			float startTime = Time.time;

			audioGameObject.transform.position = position + rotatedOffset;
			soundPlaying = true;
			s.playOneShot (audioGameObject.audioSource, -1);

			while (Time.time - startTime < soundDuration) {
				yield return null;
			}

			// Restarts step counting from where the mover is when the clip ends, so the next step
			// needs a full stepDistance from there.
			lastPosition = currentPosition;
			soundPlaying = false;
		}
	}
}
