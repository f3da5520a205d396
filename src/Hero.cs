/*
 * Player character as a single persistent object: it keeps one instance across scene loads, drives
 * audio mixer parameters, applies enemy hits to the shared game stats, and tracks the floor and
 * event areas it overlaps. Each mixer fade runs as a coroutine whose handle is kept in a field, so
 * a new request stops the one still running before starting its own. Start reads the initial mixer
 * values and builds the four combat slots. Trigger callbacks keep the area list in step with the
 * static enter and exit events. Wall collisions turn or move the hero according to the wall's
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Audio;

public class Hero : MonoBehaviour {
	/// <summary>
	/// ReceiveHit invokes this with null, so listeners must accept a missing GameOver.
	/// </summary>
	public delegate void HeroEvent (GameOver gameOver = null);

	/// <summary>
	/// Raised at most once per overlap, because the areas list filters out repeats.
	/// </summary>
	public static EventArea.EventAreaEvent onAreaEnter;
	public static EventArea.EventAreaEvent onAreaExit;

	public static Hero current;

	public GameObject slotContainer;
	public GameObject NORTH;
	public GameObject EAST;
	public GameObject SOUTH;
	public GameObject WEST;

	/// <summary>
	/// Sorted by ascending palier in Awake.
	/// </summary>
	public List<StepSoundCategory> stepsSoundCategories;

	/// <summary>
	/// Filled in Start in the order north, east, south, west; slot1 to slot4 refer to the same
	/// objects.
	/// </summary>
	[HideInInspector] public List<HeroCombatSlot> slots;
	[HideInInspector] public HeroCombatSlot slot1;
	[HideInInspector] public HeroCombatSlot slot2;
	[HideInInspector] public HeroCombatSlot slot3;
	[HideInInspector] public HeroCombatSlot slot4;

	public HeroEvent OnDeath;
	public HeroStats heroDefaultStats;
	[HideInInspector] public AudioSource audioSource;
	[HideInInspector] public WallScript wall;


	//Slot for the player's sword
	[HideInInspector] public bool hasSword = true;

	//Mixer Audio Group
    public AudioMixer masterMix;
    public AudioMixerGroup DialogueMixGroup;
    public AudioMixerGroup CinematicsMixGroup;
    public AudioMixerGroup SFXMixGroup;
    public AudioMixerGroup EnvironmentalMixGroup;
    public AudioMixerGroup CombatMixGroup;

    /// <summary>
    /// Volume that an unmute restores; captured in SetupDefaultMixValues and again on the first
    /// mute.
    /// </summary>
    protected float lastEnvironmentVolume;
    private IEnumerator envFade;
    private bool environmentMuted;
    private IEnumerator lowpassTweenRef;
    private IEnumerator masterVolumeFade;

    /// <summary>
    /// Overwritten in Start with the mixer's GameVolume, which then becomes the target of a
    /// MasterFade fade-in.
    /// </summary>
    public float StartMasterVolume;

    private void Awake(){
		//Centrage de la zone d'impact de Blake
		transform.position = new Vector3(transform.position.x, 2.0f, transform.position.z);

		// The first instance becomes current and survives scene loads; any later copy destroys
		// itself and returns before the setup below runs.
		if (current == null) {
			current = this;
			DontDestroyOnLoad(gameObject);
			DontDestroyOnLoad(this);
		}
		else {
			DestroyImmediate(gameObject);
			return;
		}


		current = this;
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(this);
		// Requires a child named Feet carrying an AudioSource.
		audioSource = transform.FindChild("Feet").GetComponent<AudioSource>();

		// Subtracting the two palier values gives ascending order: palier 3 against 1 yields 2, so
		// the palier 1 entry comes first.
		stepsSoundCategories.Sort (delegate (StepSoundCategory a, StepSoundCategory b) {
			return a.palier - b.palier;
		} );

	}


    //clears methods that arranged the Mixer Volumes;

    public void ClearMixerValues()
    {
        // Clearing the exposed parameters hands their control back to the mixer snapshots.
        masterMix.ClearFloat("EnvironmentVolume");
        masterMix.ClearFloat("GameVolume");
        masterMix.ClearFloat("MasterVolume");
        masterMix.ClearFloat("CombatCutoff");
        masterMix.ClearFloat("EnvironmentCutoff");
    }

    public void SetupDefaultMixValues()
    {
        // Caches the current environment volume as the value to restore.
        masterMix.GetFloat("EnvironmentVolume",out lastEnvironmentVolume);
    }

    public void MuteEnvironmental(bool mute,float fadeDuration = 0)
    {
        // Stops a running fade so that two coroutines never write the same parameter.
        if (envFade != null) StopCoroutine(envFade);
        if (mute)
        {
            // Saves the live volume before the first mute, so the unmute restores it even after
            // a second mute or one during a mute fade.
            if (!environmentMuted) masterMix.GetFloat("EnvironmentVolume", out lastEnvironmentVolume);
            environmentMuted = true;
            // -80 dB is the mixer's silent floor; a timed mute fades from the saved volume, not
            // from the current one.
            if (fadeDuration == 0) masterMix.SetFloat("EnvironmentVolume", -80);
            else StartCoroutine(envFade = envFadeIn(lastEnvironmentVolume, -80, fadeDuration));

        }
        else
        {
            environmentMuted = false;
            // An unmute fade starts from the live value read below, so cutting into a mute fade
            // continues without a jump.
            if (fadeDuration == 0) masterMix.SetFloat("EnvironmentVolume", lastEnvironmentVolume);
            else
            {
                float currVol = 0;

               masterMix.GetFloat("EnvironmentVolume", out currVol);
               StartCoroutine(envFade = envFadeIn(currVol, lastEnvironmentVolume, fadeDuration));

                
            }
            
        }
        
    }


    /// <summary>
    /// Rising fades use t to the power 0.2 and falling fades use t to the power 5: at t = 0.5 they
    /// give about 0.87 and 0.03. A fade-in therefore climbs fast, and a fade-out holds near the
    /// start before dropping. The final SetFloat writes the exact target after the loop.
    /// </summary>
    private IEnumerator envFadeIn(float from, float to, float duration = 1f)
    {

        float startTime = Time.time;
        while (Time.time - startTime <= duration)
        {
            float t = (Time.time - startTime) / duration;
         
            masterMix.SetFloat("EnvironmentVolume", Mathf.Lerp(from, to, from < to ? Mathf.Pow(t, .2f) : t*t*t*t*t)); //quick on first half, slow after
            
            yield return null;
        }


        startTime = Time.time;

 

        masterMix.SetFloat("EnvironmentVolume", to);

        Debug.Log("[EnvFade] from: " + from + " to: " + to);

        yield return null;
    }

    public void FilterON()
    {
        if (lowpassTweenRef != null) StopCoroutine(lowpassTweenRef);
        // Both filter calls tween EnvironmentCutoff over 0.8 s; a new call replaces the running
        // tween.
        StartCoroutine(lowpassTweenRef = LowpassTween(LowPassFrequencies.ON, .8f));
    }
    public void FilterOFF()
    {
        if (lowpassTweenRef != null) StopCoroutine(lowpassTweenRef);
        StartCoroutine(lowpassTweenRef = LowpassTween(LowPassFrequencies.OFF, .8f));
    }

    /// <summary>
    /// Linear tween from the current cutoff. The loop stops before t reaches 1, so the last line
    /// sets endValue exactly.
    /// </summary>
    private IEnumerator LowpassTween(float endValue, float duration = .8f)
    {
        float startCutoff = 0;
        masterMix.GetFloat("EnvironmentCutoff", out startCutoff);
        float startTime = Time.time;

        while (Time.time - startTime < duration)
        {
            float currentTime = (Time.time - startTime) / duration;
            masterMix.SetFloat("EnvironmentCutoff", Mathf.Lerp(startCutoff, endValue, currentTime));
            yield return null;
        }
        masterMix.SetFloat("EnvironmentCutoff", endValue);
    }
        


    /// <summary>
    /// A fade-in first snaps GameVolume to -80 and then rises to StartMasterVolume over 2 s. A
    /// fade-out goes from the current value down to -80. If a later call stops this fade, its
    /// onComplete never runs.
    /// </summary>
    public void MasterFade(bool fadein = true, Action onComplete = null)
    {
        if (masterVolumeFade != null) StopCoroutine(masterVolumeFade);

        if (fadein)
        {
            masterMix.SetFloat("GameVolume", -80);           
            StartCoroutine(masterVolumeFade = MasterVolumeFade(StartMasterVolume, 2, onComplete));
        }
        else
        {
            StartCoroutine(masterVolumeFade = MasterVolumeFade(-80, 2, onComplete));
        }

    }

    /// <summary>
    /// Interpole le master volume vers la valeur endValue pendant une certaine duree. A la fin, la methode {onComplete} est appellee
    /// </summary>
    private IEnumerator MasterVolumeFade(float endValue, float duration = .8f, Action onComplete = null)
    {
        float currentVolume = 0;
        // Starting from the live value lets an interrupted fade continue from where it stopped.
        masterMix.GetFloat("GameVolume", out currentVolume);
        float startTime = Time.time;

        while (Time.time - startTime < duration)
        {
            float currentTime = (Time.time - startTime) / duration;
            masterMix.SetFloat("GameVolume", Mathf.Lerp(currentVolume, endValue, currentTime));
            yield return null;
        }
        masterMix.SetFloat("GameVolume", endValue);

        //Callbacks
        if (onComplete != null) onComplete();
    }



    void Start () {

        // Read here, before any fade has changed the mixer.
        masterMix.GetFloat("GameVolume" , out StartMasterVolume);
        SetupDefaultMixValues();

        slots = new List<HeroCombatSlot>();
		CreateSlot (CombatDirection.NORTH, NORTH, out slot1);
		CreateSlot (CombatDirection.EAST, EAST, out slot2);
		CreateSlot (CombatDirection.SOUTH, SOUTH, out slot3);
		CreateSlot (CombatDirection.WEST, WEST, out slot4);
	}

	/// <summary>
	/// Event areas the hero currently overlaps; used to deduplicate enter and exit events.
	/// </summary>
	protected List<EventArea> areas = new List<EventArea>();

	/// <summary>
	/// Validation du hit d'un ennemi qui a touche le Hero
	/// Retourne true si le Hero est mort
	/// </summary>
	/// <param name="other">L'ennemi</param>
	/// <param name="doDeath">Si false, la mort du Hero n'est pas appellee meme s'il en est une</param>
	public bool ReceiveHit(EnemyStats other, bool protectionEnabled = true, bool doDeath = true) {
		// An attack of zero does nothing and returns false.
		if (other.attack != 0) {
			int damage = other.attack;
			bool bIsUnblockable = other.bIsUnblockable;
			Sound sound = null; 
			// Protection counts only when protectionEnabled is set and the PROTECT input is
			// active; unblockable hits then deal full damage.
			if (protectionEnabled && GameController.current.input.isDoing(InputActionName.PROTECT) != null) {
				//Blake s'est protege					
                if (bIsUnblockable) {
					sound = AudioManager.instance.getRandomSoundByCategory("blake_hurt");
					Debug.Log("[Hero] ReceiveHit , Blake is protected but cannot block, current hp : "+(GameController.current.gameData.stats.hp - damage)  );
				} else { 
					sound = AudioManager.instance.getRandomSoundByCategory("blake_protected");
					// Armor is a percentage, and the reduction is rounded up: damage 10 with armor
					// 25 removes ceil(2.5) = 3, leaving 7.
					damage -= Mathf.CeilToInt(damage * (GameController.current.gameData.stats.armor / 100f));
					Debug.Log("[Hero] ReceiveHit , Blake is protected, current hp : "+(GameController.current.gameData.stats.hp - damage)  );
                }
			} else {//Not protected
				sound = AudioManager.instance.getRandomSoundByCategory("blake_hurt");
				Debug.Log("[Hero] ReceiveHit , Blake is not protected, current hp : "+(GameController.current.gameData.stats.hp - damage)  );
			}
			if (sound != null)
				sound.playOneShot (GameController.current.audioSourceSelf);
			GameController.current.gameData.stats.hp -= damage;
			// The device vibrates on every nonzero attack, but the red flash happens only when
			// damage remains after armor.
			GameController.current.Vibrate ();	
			if (damage > 0) 
			GameController.current.clouds.FlashRed ();

			// Returns true only when hp is at or below zero and OnDeath has a subscriber; doDeath
			// just suppresses the call.
			if (GameController.current.gameData.stats.hp <= 0  && OnDeath != null) {
                if (doDeath)
					OnDeath (null);
				return true;
			}
		}
		return false;
	}


	public void PushBack(ICombatable other, float amount)
	{ 

	} 

	/// <summary>
	/// Stores the new slot both in the slots list and in the caller's field.
	/// </summary>
	void CreateSlot(CombatDirection direction, GameObject go, out HeroCombatSlot slotRef) {
		slotRef = new HeroCombatSlot (direction, go);
		slots.Add (slotRef);
	}


	/// <summary>
	/// Retourne le CombatDirection a droite du CombatDirection fromDirection
	/// Utilisation: passer un negatif dans amount si on veut aller a gauche.
	/// </summary>
	CombatDirection CombatDirectionRight(CombatDirection fromDirection, int amount = 0) {
		// The step count is reduced modulo the number of directions, then applied one step at a
		// time with wraparound, which assumes the enum values are 0 to N-1. With four values,
		// index 3 and amount 5 give 5 % 4 = 1, one step, and index 0. Because C# keeps the sign,
		// -5 % 4 is -1, one step left.
		var maxEnumIndex = Enum.GetValues (typeof(CombatDirection)).Length-1; //Le dernier element de CombatDirection
		var enumIndex = (int)fromDirection;
		amount = amount % (maxEnumIndex+1);
		var abs = Mathf.Abs (amount);
		if (amount < 0) {//Gauche
			for ( var i=0; i < abs; i++) {
				enumIndex = getPrev (enumIndex, maxEnumIndex);
			}
		} else if (amount > 0) {//Droite
			for ( var i=0; i < abs; i++) {
				enumIndex = getNext (enumIndex, maxEnumIndex);
			}
		}
		return (CombatDirection)enumIndex;
	}

	/// <summary>
	/// getNext wraps from max to 0, and getPrev wraps from 0 to max.
	/// </summary>
	int getNext(int start, int max) {
		if (start + 1 <= max)
			return start + 1;
		return 0;
	}
	int getPrev(int start, int max) {
		if (start - 1 >= 0)
			return start - 1;
		return max;
	}


	/// <summary>
	/// Utils : conversion CombatDirection -> Angle unity
	/// </summary>
	/// <param name="direction">Direction.</param>
	int CombatDirectionToEulerAngle(CombatDirection direction)
	{
		switch (direction) {
		case CombatDirection.NORTH:
			return 0;
		case CombatDirection.EAST:
			return 90;
		case CombatDirection.SOUTH:
			return 180;
		case CombatDirection.WEST:
			// -90 is the same yaw as 270.
			return -90;
		}
		return 0; //impossible ...
	}
		

	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		var floor = other.GetComponent<FloorScript> ();
		if (floor != null) {
			// The floor is kept until any floor trigger is exited.
			currentFloor = floor;
		}

		var eventArea = other.GetComponent<EventArea> ();
		if (eventArea != null && !areas.Contains(eventArea)) {
			if (onAreaEnter != null)
				onAreaEnter (eventArea);
			areas.Add (eventArea);
		}
	}

	/// <summary>
	/// Repeats the enter logic every physics step, so a floor lost on exit is set again while
	/// another floor still overlaps; the Contains check keeps area events from firing twice.
	/// </summary>
	void OnTriggerStay(Collider other){
		var floor = other.GetComponent<FloorScript> ();
		if (floor != null) {
			currentFloor = floor;
		}

		var eventArea = other.GetComponent<EventArea> ();
		if (eventArea != null && !areas.Contains(eventArea)) {
			if (onAreaEnter != null)
				onAreaEnter (eventArea);
			areas.Add (eventArea);
		}
	}
	void OnTriggerExit(Collider other){
		var floor = other.GetComponent<FloorScript> ();
		if (floor != null) {
			// Leaving any floor clears currentFloor, even if the hero is still inside another.
			currentFloor = null;
		}

		var eventArea = other.GetComponent<EventArea> ();
		if (eventArea != null && areas.Contains(eventArea)) {
			if (onAreaExit != null)
				onAreaExit (eventArea);
			areas.Remove (eventArea);
		}
	}
	[HideInInspector] public FloorScript currentFloor;

	void OnCollisionEnter(Collision collision) {
		WallScript w = collision.collider.gameObject.GetComponent<WallScript> ();
		// Only the first wall touched is handled until OnCollisionExit clears it.
		if (w != null && wall == null){
			 wall = w;
			switch (w.wallName) {
				case "RedirectNS":
					// eulerAngles.y lies in [0, 360). A heading within 90 degrees of north snaps
					// to north, otherwise to south: y = 100 gives 180.
					if (Hero.current.transform.rotation.eulerAngles.y >= 0 && Hero.current.transform.rotation.eulerAngles.y <= 90 ||
						Hero.current.transform.rotation.eulerAngles.y >= 270 && Hero.current.transform.rotation.eulerAngles.y <= 360)
						Hero.current.transform.rotation = Quaternion.Euler(0, 0, 0);
					else
						Hero.current.transform.rotation = Quaternion.Euler(0, 180, 0);
					break;
				case "RedirectWE":
					// Headings from 0 to 180 inclusive snap east (90); the rest snap west.
					if(Hero.current.transform.rotation.eulerAngles.y>=0 && Hero.current.transform.rotation.eulerAngles.y <= 180)
						Hero.current.transform.rotation= Quaternion.Euler(0, 90f, 0);
					else
						Hero.current.transform.rotation = Quaternion.Euler(0, -90f, 0);
					break;
				case "RedirectN":
					Hero.current.transform.rotation = Quaternion.Euler(0, 0, 0);
					break;
				case "RedirectS":
					Hero.current.transform.rotation = Quaternion.Euler(0, 180f, 0);
					break;
				case "RedirectW":
					Hero.current.transform.rotation = Quaternion.Euler(0, -90f, 0);
					break;
				case "RedirectE":
					Hero.current.transform.rotation = Quaternion.Euler(0, 90f, 0);
					break;
				case "RedirectToLouise":
					Hero.current.transform.LookAt (Louise.current.transform);
					break;
				case "TutoSpeedWall":
					// Moves the hero 5 units toward negative x.
					Hero.current.transform.position = new Vector3(Hero.current.transform.position.x - 5, Hero.current.transform.position.y, Hero.current.transform.position.z);
						break;
			}
		}
	}

	void OnCollisionExit(Collision collision) {
		WallScript w = collision.collider.gameObject.GetComponent<WallScript>();
		// Leaving any wall clears the stored wall, whichever wall set it.
		if(w!=null && wall!=null){
			wall =null;
		}
	}

	void OnDestroy() {
		areas.Clear ();
	}

}
