using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TBE_3DCore;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.CrashLog;


public class GameController : MonoBehaviour
{
	public static bool MENU_DEV = false;
	public static bool MENU_INAPP = false;
	public static bool MENU_NEWSLETTER = true;

	public static string VERSION = "0.3";

	[HideInInspector]
	public static bool godMode = false;

	public delegate void GameControllerEvent ();
	public delegate void SceneEvent (SceneDescriptor scene);
	protected GameState _gameState;
	protected GameStates _stateName;

	[HideInInspector]
	public GameStates startState = GameStates.NULL;

	[HideInInspector]
	public InputController input;

	[HideInInspector]
	public AnalyticsHelper analytics;

	[HideInInspector]
	public AssetBundleLoader assetBundles;

	[HideInInspector]
	public GameObject cameraObject;

	public static GameController current;
	
	[HideInInspector]
	public BlakeAudio blakeAudio;

	[HideInInspector]
	public	AudioSource audioSourceSelf;
	[HideInInspector]
	public AudioSource	audioCinematic;
	[HideInInspector]
	public  AudioSource	audioSFX;



	/*** VIRTUAL STATES ***/
	
	public JoystickSteps joystickBackwardSpeedConfig;
	public JoystickSteps joystickForwardSpeedConfig;

	public float joystickTurnSpeed;
	public AnimationCurve joystickTurn;
	
	public AudioClip turnSound;
	

	[HideInInspector]
	public bool inCombatArea;
	[HideInInspector]
	public EventArea currentArea;

	public JoystickValue currentJoystickConfig;
	[HideInInspector]
	public int joystickValueIndex;

	protected JoystickValue baseJoystickValue = new JoystickValue();
	
	public JoystickValue joystickSpeed{
		get { return currentJoystickConfig != null ? currentJoystickConfig : baseJoystickValue; }
	}

	public bool hasStarted = false;
	
	protected Vector2 previousAxis = Vector2.zero;
	protected Vector2 currentAxis = Vector2.zero;

	protected float axisStayTime = 4.0f;

	protected bool movingForward = true;

	public static GameControllerEvent onLevelLoaded;
	public static GameControllerEvent onNewState;
	public static SceneEvent onSceneStarted;

	public GameStates state
	{
		get
		{
			return _stateName;
		}
		set
		{
			if( value == GameStates.Combat && !Hero.current.hasSword ){
				return;
			}

			if( _gameState ) {
				_gameState.Destroy();
				Destroy(_gameState);
			}

			if(input != null)
			{
				input.ResetActions();
			}
			
			Debug.Log ("[GameController] state change to " + value);
			
			_stateName = value;
			
			_gameState = ScriptableObject.CreateInstance( _stateName.ToString() ) as GameState;
			
			_gameState.init( gameObject,  input, cameraObject, audioSourceSelf, this );
			
			if ( onNewState != null )
			{
				onNewState();
			}
			
			_gameState.Initialize();
			
			if(onStateChanged != null)
			{
				onStateChanged();
			}
		}
	}

	public GameState getGameState()
	{
		return _gameState;
	}

	private void DestroyState(){
		_gameState.Destroy();
		Destroy(_gameState);
	}

	void OnLevelWasLoaded(int level){
		Debug.Log("[GameController] OnLevelWasLoaded " + level );
		if(onLevelLoaded != null){
			onLevelLoaded();
		}
	}
	
	public Lang lang = Lang.FR;
	
	public EasyTouch easyTouch;
	public ETCJoystick joystick;
	public Camera cam;
	public TrailRenderer trail;
	public CloudUI clouds;
	
	public GameObject screenHider;
	
	public GameOver defaultGameOver;
	
	[HideInInspector]
	public bool menuMode;

	public BuildConfig buildConfigComponent;
	[HideInInspector]
	public GameData gameData;
	
	private void Awake()
	{
		transform.localPosition = Vector3.zero;
		transform.position = Vector3.zero;
		
		if(current == null)
		{
			current = this;
			
			DontDestroyOnLoad(this.gameObject);
			DontDestroyOnLoad(this);			
		}
		else
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		Cursor.visible = false;

		Application.runInBackground = true;
		
		Application.targetFrameRate = 30;
		
		Debug.Log("[GameController] Lang: " + Application.systemLanguage);
		
#if UNITY_IPHONE
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
#else
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
#endif
		
		Debug.Log ("TBE_VERSION " + TBE_GlobalListener.VERSION);
		
		joystick.activated = false;
		easyTouch.enabled = false;

		onSceneStarted += HandleSceneStarted;
	}
	

	private IEnumerator nextLifeCoroutine;
	public static float lifeInterval = 1200000;//1000 * 60 * 20


	public VirtualControllerType virtualControl;

	public delegate void GameEventDelegate ();

	public GameEventDelegate onGameStarted;
	public GameEventDelegate onStateChanged;
	public GameEventDelegate onGameOver;
	
	private void Start()
	{
		input 		= this.gameObject.AddComponent<InputController> ();
		analytics 	= this.gameObject.AddComponent<AnalyticsHelper> ();
		assetBundles= this.gameObject.AddComponent<AssetBundleLoader>();

		CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", "1.0", string.Empty);
	}
	
	[SerializeField]
	public InputActionAllowDelay[] inputActionAllowDelay;
	
	[HideInInspector]
	public bool allowMovement = true;
	
	[HideInInspector]
	public bool canLoadNewScene = true;
	
	public void LoadScene(int sceneNum=-1)
	{
		if(!canLoadNewScene){
			return;
		}
		StopControl(true);
		canLoadNewScene = false;
		
		SceneDescriptor current	= gameData.buildConfig.getSceneDescriptor(SceneConfig.current.currentSceneIndex);
		SceneDescriptor nextScene					= gameData.buildConfig.getSceneDescriptor(sceneNum);

		LoadNextScene(current, nextScene);
	}
	public void LoadScene(string sceneName)
	{
		if(!canLoadNewScene){
			return;
		}
		StopControl(true);
		canLoadNewScene = false;
		
		SceneDescriptor current		= gameData.buildConfig.getSceneDescriptor(SceneConfig.current.currentSceneIndex);
		SceneDescriptor nextScene					= gameData.buildConfig.getSceneDescriptor(sceneName);

		LoadNextScene(current, nextScene);

	}

	private void LoadNextScene(SceneDescriptor currentScene, SceneDescriptor sceneToLoad){
		if(sceneToLoad == null){
			sceneToLoad = gameData.buildConfig.getSceneDescriptor(currentScene.nextSceneIndex);
		}
		
		Debug.Log("[GameController] loading scene "+sceneToLoad.sceneName);
		Hero.current.MasterFade(false, () => {
			if(SceneConfig.current.nextIsTheEnd)
			{
				SceneLoaderAsync.sayLoading = false;
			}
			SceneLoaderAsync.nextSceneIndex = sceneToLoad.index;
			audioSFX.Stop();
			audioSFX.mute = false;
			
			audioSourceSelf.Stop();
			audioSourceSelf.mute = true;
			
			Application.LoadLevel("Nav - SceneLoader");
		});
		
	}
	
	
	
	
	public void CleanForLoading(){
		setupBlakeAudio();
		AudioManager.Clean();
		GC.Collect();
	}
	
	public void HandleSceneStarted(SceneDescriptor scene){
		
		if(scene.canSave){
			gameData.Log();
			gameData.SaveProgression();
		}
	}
	
	public void setupHeroAtSpawn()
	{
		gameData.ReadFULLStats();
		RefreshScreenHider();
		SpawnPoint sp = SpawnPoint.current;
		
		if(sp == null){return;}
		
		GameObject spawn = sp.gameObject;
		if(spawn == null) {
			Debug.Log("No Spawn found.");
		}
		Hero.current.transform.position = spawn.transform.position;
		Hero.current.transform.rotation = spawn.transform.rotation;
		
		handleAreaExit(currentArea);
	}
	
	private void OnDestroy()
	{
		if(gameData != null){
			gameData.Destroy();
		}
		gameData = null;
		
		Hero.current.OnDeath -= handleHeroDeath;
		
		Hero.onAreaEnter 	-= handleAreaEnter;
		Hero.onAreaExit 	-= handleAreaExit;
		
		if( _gameState ) {
			_gameState.Destroy();
		}
		
		Destroy(input);
	}

	public void DoStart()
	{
		if(gameData == null){
			gameData = new GameData(this, buildConfigComponent);
		}
		setupBlakeAudio();
		Array.Sort(joystickForwardSpeedConfig.steps, new JoystickValueSorter());
		Array.Sort(joystickBackwardSpeedConfig.steps, new JoystickValueSorter());
		currentJoystickConfig = joystickForwardSpeedConfig.steps[0];


		Hero.onAreaEnter += handleAreaEnter;
		Hero.onAreaExit += handleAreaExit;
		
		Hero.current.OnDeath += handleHeroDeath;
	}

	public void handleMoreThan1FingerDown()
	{
	}
	public void handleFingersUp()
	{
	}

	protected Vector3 currentPosition;
	
	protected Rigidbody heroRigidBody;
	
	protected float fingerVelocity = 0f;
	protected float curveTime = 0f;
	protected float axisAccTime = 0f;//time used to start velocity acceleration

	private JoystickValue speedConfig;
	
	bool controlsStopped = false;
	protected bool isTurning = false;


	public void setupBlakeAudio(){
		if(blakeAudio == null){
			blakeAudio = new BlakeAudio();
			blakeAudio.gameObject = new GameObject();
			blakeAudio.gameObject.transform.position = Vector3.zero;
			blakeAudio.gameObject.name = "BlakeAudio";
			DontDestroyOnLoad(blakeAudio.gameObject);
		}
		
		
		
		if(blakeAudio.blakeSource != null){
			Destroy(blakeAudio.blakeSource);
		}
		blakeAudio.blakeSource 			= audioSourceSelf  	=  blakeAudio.gameObject.AddComponent<AudioSource>();
		blakeAudio.blakeSource.bypassListenerEffects 		= true;
		blakeAudio.blakeSource.bypassEffects 				= true;
		blakeAudio.blakeSource.spatialBlend 				= 0f;
		blakeAudio.blakeSource.spread 						= 360;
		blakeAudio.blakeSource.minDistance 					= 5000f;
		blakeAudio.blakeSource.maxDistance 					= 5001f;
		blakeAudio.blakeSource.outputAudioMixerGroup = Hero.current.DialogueMixGroup;
		
		
		if(blakeAudio.sfxSource != null){
			Destroy(blakeAudio.sfxSource);
		}
		
		blakeAudio.sfxSource 							= audioSFX  = blakeAudio.gameObject.AddComponent<AudioSource>();
		blakeAudio.sfxSource.bypassListenerEffects 		= true;
		blakeAudio.sfxSource.bypassEffects 				= true;
		blakeAudio.sfxSource.bypassReverbZones 			= true;
		blakeAudio.sfxSource.reverbZoneMix 				= 0f;
		blakeAudio.sfxSource.spatialBlend 				= 0f;
		blakeAudio.sfxSource.spread 					= 360;
		blakeAudio.sfxSource.minDistance 				= 5000f; 
		blakeAudio.sfxSource.maxDistance 				= 5001f;
		blakeAudio.sfxSource.outputAudioMixerGroup = Hero.current.SFXMixGroup;
		
		
		if(blakeAudio.cinematicSource != null){
			Destroy(blakeAudio.cinematicSource);
		}
		blakeAudio.cinematicSource 							= audioCinematic  = blakeAudio.gameObject.AddComponent<AudioSource>();
		blakeAudio.cinematicSource.bypassListenerEffects 	= true;
		blakeAudio.cinematicSource.bypassEffects 			= true;
		blakeAudio.cinematicSource.bypassReverbZones 		= true;
		blakeAudio.cinematicSource.reverbZoneMix 			= 0f;
		blakeAudio.cinematicSource.spatialBlend 			= 0f;
		blakeAudio.cinematicSource.spread 					= 360;
		blakeAudio.cinematicSource.minDistance 				= 5000f; 
		blakeAudio.cinematicSource.maxDistance 				= 5001f;
		blakeAudio.cinematicSource.outputAudioMixerGroup = Hero.current.CinematicsMixGroup;
	}

	private IEnumerator NextLifeTimer(float timeToNextLife)
	{
		if (timeToNextLife <= 0) {
			yield break;
		}
		
		float startTime = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < startTime + timeToNextLife ) {
			yield return null;
		}
		
		yield return null;
		UpdateLifeCounter();
	}

	public void DeleteNotifications(){
		#if UNITY_ANDROID
		LocalNotification.removeAllNotifications();
		#endif
		
		#if UNITY_IOS && !UNITY_EDITOR
		LocalNotification.removeAllNotifications();
        LocalNotification.CancelAllLocalNotifications();
		#endif
	}

	/// <summary>
	/// Updates the life counter. e.g. Add life according to last time played.
	/// </summary>
	public void UpdateLifeCounter(bool onHeroDeath = false){
		if(godMode){
			return;
		}

		double currentTime = Utils.TimeMSDouble();
		double lastLivesAddedTime = gameData.lastLivesAddedTime;
		
		double diffBetweenInterval = currentTime - lastLivesAddedTime;
		long timeToNextLife = 0;
		
			if(gameData.stats.lives == Hero.current.heroDefaultStats.lives - 1 && onHeroDeath){
				lastLivesAddedTime = gameData.lastLivesAddedTime = currentTime;
				gameData.WriteFULLStats();
			}else {
				if(diffBetweenInterval / lifeInterval >= 1 ) {
					int divisionResult = Mathf.FloorToInt((float) diffBetweenInterval / lifeInterval);
					if( divisionResult >= 0 ){
						gameData.stats.lives += divisionResult;
						
						if(gameData.stats.lives >= Hero.current.heroDefaultStats.lives){
							gameData.stats.lives = Hero.current.heroDefaultStats.lives;
						}
						
						lastLivesAddedTime = gameData.lastLivesAddedTime = currentTime;
						gameData.WriteFULLStats();
					}
				}
			}
		
		int missingLifes	= Hero.current.heroDefaultStats.lives - gameData.stats.lives;
		
		if(missingLifes > 0) {
			#if  UNITY_IOS || UNITY_ANDROID
				DeleteNotifications();
			if( nextLifeCoroutine != null ) {
				StopCoroutine(nextLifeCoroutine);
				nextLifeCoroutine = null;
			}
			
			diffBetweenInterval = currentTime - lastLivesAddedTime;
			float interval = 0;
			if( diffBetweenInterval >= lifeInterval ) {
				interval = lifeInterval;
			}else {
				interval = lifeInterval - (float)diffBetweenInterval;
			}
			
			
			StartCoroutine( nextLifeCoroutine = NextLifeTimer( ( interval ) / 1000f));
			
			timeToNextLife =  (long) (( ( missingLifes - 1 ) *  ( lifeInterval / 1000) ) + (( interval / 1000f ) ));
			#endif
		}
		
	}
	protected void handleHeroDeath(GameOver gameOver=null)
	{
		gameData.stats.RemoveLife();
		UpdateLifeCounter(true);
		bool gameOverActivate = gameData.stats.lives <= 0 && gameData.stats.boughtLives == 0;
		gameData.stats.hp = Hero.current.heroDefaultStats.hp;
		
		if(godMode && gameOverActivate){
			gameOverActivate = false;
			
			gameData.stats.lives = Hero.current.heroDefaultStats.lives;
			gameData.stats.boughtLives=0;
		}
		
		gameData.WriteFULLStats();
		
		if(onGameOver!=null){
			onGameOver();
		}
		
		if(gameOverActivate)
		{
			if(gameOver != null){
				gameOver.StartGameOver(true);
			}else{
				defaultGameOver.StartGameOver(true);
			}
		}else{
			if(gameOver != null){
				gameOver.StartGameOver(false);
			}else{
				defaultGameOver.StartGameOver(false);
			}
		}
	}

	[HideInInspector]
	public bool allowMoveStraight = true;
	[HideInInspector]
	public bool allowMoveTurn = true;

	protected Vector3 lastPosition = Vector3.zero;

	protected Vector3 lastStepPosition = Vector3.zero;

	protected float lastStepTime = 0.0f;//to control the sound of steps
	
	
	protected float lastTurnTime=0;

	protected int lastFPalier = -1;
	
	protected int currentFPalier = 1;
	
	protected StepSoundCategory currentStepSoundCategory = new StepSoundCategory();

	protected void handleAreaEnter(EventArea area){

		if(!area){ return; }
		
		currentArea = area;
		
		if(area.type == EventArea.EventAreaTypes.COMBAT)
		{			
			Combat.combatQueue = currentArea.combatQueue;
			inCombatArea = true;
			if(!area.waitForManualCombat && area.combatQueue!=null)
			{
				if(area.forceCombatTriggerDelay == 0f){
					state = GameStates.Combat;
				}else if(combatAreaDelayIenumerator == null){
					StartCoroutine(combatAreaDelayIenumerator = CombatAreaDelay(area.forceCombatTriggerDelay, area.forceCombatSound));
				}
			}
		}
	}
	protected void handleAreaExit(EventArea area){

		if(!area){ return; }


		Combat.combatQueue = null;
		currentArea = null;
		inCombatArea = false;
		if(combatAreaDelayIenumerator!=null){
			StopCoroutine(combatAreaDelayIenumerator);
		}
		combatAreaDelayIenumerator = null;
	}
	protected IEnumerator combatAreaDelayIenumerator;
	private IEnumerator CombatAreaDelay(float delay, string soundAlert="", System.Action complete=null){
		
		bool combatStartedManually = false;
		if(soundAlert == string.Empty){soundAlert = null;}
		Sound s = null;
		if(soundAlert != null) {
			s = AudioManager.instance.getRandomSoundByCategory(soundAlert);
		}


		float startTime = Time.time;
		float currentTime = 0; //The current time.
		float soundDuration=0;

		if(s != null){
			soundDuration = s.audioClip.length;
			s.playOneShot(audioSourceSelf, -1);
			while( currentTime < soundDuration){
				currentTime = Time.time - startTime;
				combatStartedManually = state == GameStates.Combat;
				if(combatStartedManually){
					break;
				}
				yield return null;
			}
		}

		

		startTime = Time.time;
		currentTime = 0;

		while( currentTime < delay){
			currentTime = Time.time - startTime;
			
			//If combat started manually, stop this coroutine.
			combatStartedManually = state == GameStates.Combat;
			if(combatStartedManually){
				break;
			}
			
			yield return null;
		}
		
		if(!combatStartedManually){
			state = GameStates.Combat;
			
			OnAxesReset();
			
			Hero.current.GetComponent<Rigidbody>().velocity = Vector3.zero;
			Hero.current.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

			if(complete != null){
				complete();
			}

		}
		combatAreaDelayIenumerator = null;

	}
	
	public JoystickValue GetForwardPalier(float x){//ATTENTION parte do principio que os passos estao ordenados por ordem do menor para o maior, no array
		joystickValueIndex = -1;
		foreach(JoystickValue step in joystickForwardSpeedConfig.steps){			
			joystickValueIndex++;
			if(x > step.minThreshold){
				return step;
			}
		}
		return null;
	}
	
	public JoystickValue GetBackwardsPalier(float x){
		joystickValueIndex = -1;
		foreach(JoystickValue step in joystickBackwardSpeedConfig.steps){			
			joystickValueIndex++;
			if(x > step.minThreshold){
				return step;
			}
		}
		return null;
	}
	private void Update()
	{
		if( _gameState ){
			_gameState.Update();
		}
		if(heroRigidBody == null){
			heroRigidBody = Hero.current.GetComponent<Rigidbody>();
		}
		
		currentAxis.x = 0;
		currentAxis.y = 0;

		InputAction action = null;

		if( (action = input.isDoing(InputActionName.MOVE_FORWARD)) != null )
		{
			currentAxis.y = action.value;	
			movingForward = true;
		}else if( (action = input.isDoing(InputActionName.MOVE_BACKWARD)) != null )
		{
			currentAxis.y = -action.value;
			movingForward = false;
		}else{
			currentAxis.y =0;
		}
		
		if( (action= input.isDoing(InputActionName.TURN_LEFT)) != null )
		{
			currentAxis.x = -action.value;
		}else if( (action = input.isDoing(InputActionName.TURN_RIGHT)) != null )
		{
			currentAxis.x = action.value;
		}else{
			currentAxis.x =0;
		}

		if (currentAxis.x == 0 && currentAxis.y == 0) {
			OnAxesReset ();
		}
		
		if(allowMovement)
		{
			
			float hSpeed = 0f;
			
			speedConfig = null;

			if(currentAxis.y > 0){
				speedConfig = joystickForwardSpeedConfig.steps[1];
				hSpeed = speedConfig.speed;

				if( input.isDoing(InputActionName.WALK) != null ){
					speedConfig = joystickForwardSpeedConfig.steps[2];
					hSpeed = speedConfig.speed;
					currentFPalier = 0;
				}else if(input.isDoing(InputActionName.RUN) != null){
					speedConfig = joystickForwardSpeedConfig.steps[0];
					hSpeed = speedConfig.speed;
					currentFPalier = 2;
				}else{//+walk
					currentFPalier = 1;
				}
				
			}else if(currentAxis.y < 0){
				
				speedConfig = joystickBackwardSpeedConfig.steps[0];
				hSpeed = -speedConfig.speed;
				
			}
			
			if(hSpeed != 0){
				if(movingForward && lastFPalier != currentFPalier){
					currentStepSoundCategory = Hero.current.stepsSoundCategories.GetByPalier(currentFPalier);
					lastFPalier = currentFPalier;
				}else if(!movingForward){
					currentStepSoundCategory = Hero.current.stepsSoundCategories.GetByPalier(1);
					lastFPalier = 1;//se esta a mover para traz mete-se sempre a velocidade de passo normal
				}
			}
			
				heroRigidBody.velocity = Vector3.zero;
				heroRigidBody.angularVelocity = Vector3.zero;

			if(hSpeed != 0 && allowMoveStraight){
				heroRigidBody.velocity = Hero.current.transform.forward * Time.deltaTime * hSpeed * 30f;
			}
					
			float hRotation= Math.Abs(currentAxis.x);
			
			isTurning=false;
			if(allowMoveTurn){
				
				if(hRotation > 0){
					
					float axisYVal = Math.Abs(currentAxis.y);//vertical val -> forward and backwards
					
					float curveEvaluation = virtualControl == VirtualControllerType.CONV_1 ? joystickTurn.Evaluate (axisYVal) : Mathf.Lerp(0, joystickTurn.Evaluate (axisYVal), curveTime) ;
					
					if(hRotation  > curveEvaluation)/*uma "deadzone"*/
					{
						
						if(heroRigidBody.velocity.sqrMagnitude <= 0.01){
							isTurning =true;	
						}
						float currentTurnSpeed = speedConfig != null ? speedConfig.turnSpeed : joystickTurnSpeed; 
						heroRigidBody.angularVelocity = Vector3.up * currentTurnSpeed * (currentAxis.x < 0 ? -1 : 1) * Time.deltaTime;
					}
					
				}else{
					heroRigidBody.angularVelocity = Vector3.zero;
				}
			}
			if(allowMoveStraight || allowMoveTurn){
				DoStepSounds();
			}
		}
	}
	
	public void ReturnToMainMenu()
	{
		if(!canLoadNewScene){
			return;
		}
		
		audioCinematic.Stop();
		
		audioSourceSelf.Stop();
		audioSourceSelf.mute = true;
		
		audioSFX.Stop();
		audioSFX.mute = true;
		
		state = GameStates.NULL;
		LoadScene(1);
	}

	public void StopControl(bool alsoTouch= true){

		trail.gameObject.SetActive(false);
		Debug.Log("[GameController] StopControl");

		if(alsoTouch){
			input.enabled = false;
		}else{
			input.enabled = true;
		}

		OnAxesReset ();

		controlsStopped = true;
		
	}

	public void EnableJoystick(bool value = true)
	{
	}

	public void Vibrate()
	{
	}

	public void ResetControls(){
		controlsStopped = false;

		input.enabled = true;
		OnAxesReset ();
	}

	protected void DoStepSounds(){
		if(!canLoadNewScene){
			return;
		}
		if(isTurning && Time.time - lastTurnTime > 1.2f){
			
			Hero.current.audioSource.Stop();
			Hero.current.audioSource.PlayOneShot(turnSound);
			lastTurnTime = Time.time;
		}
		
		currentPosition	= Hero.current.transform.position;

		float distFSLP = Vector3.Distance(currentPosition,lastPosition);//distance from Start Last Position
		if(distFSLP <= Mathf.Epsilon){
			return;
		}
		if(Hero.current.wall != null && distFSLP <= 0.6f){//the last step is a wall
			return;
		}
		
		float timeDistFromLastStep = Time.time - lastStepTime;
		if( timeDistFromLastStep >= currentStepSoundCategory.timeInterval )
		{
			
			if(Hero.current.currentFloor != null){
				List<Sound> steps = AudioManager.instance.getSoundListCategoryType(currentStepSoundCategory.category, Hero.current.currentFloor.floorType.ToString().ToUpper());
				if(steps!=null){
					Sound s = (AudioManager.instance.getRandomSoundFromList(steps));
					if(s != null){
						s.playOneShot(Hero.current.audioSource, currentStepSoundCategory.gain);
					}
				}
			}else{
				List<Sound> steps = AudioManager.instance.getSoundListCategoryType(currentStepSoundCategory.category, SceneConfig.current.defaultFloorType.ToString());
				if(steps!=null){
					Sound s = (AudioManager.instance.getRandomSoundFromList(steps));
					if(s != null){
						s.playOneShot(Hero.current.audioSource, currentStepSoundCategory.gain);
					}
				}
			}
			lastStepTime = Time.time;
			lastStepPosition = currentPosition;
		}
		
		lastPosition	= currentPosition;
	}
	private void OnAxesReset () {
		if (heroRigidBody != null) {
			heroRigidBody.velocity = Vector3.zero;
			heroRigidBody.angularVelocity = Vector3.zero;
		}
	}

	public void DelayCall(System.Action call, float duration=-1)  {
		StartCoroutine(waitDelay(call, duration));
	}

	private IEnumerator waitDelay(System.Action call, float duration=-1) {
		
		if(duration > 0){
			yield return new WaitForSeconds(duration);	
		}
		
		//delay
		yield return new WaitForEndOfFrame();
		
		if(call != null){
			call();
		}
	}
	
	public void RefreshScreenHider()
	{
		screenHider.SetActive(!gameData.screen);
	}
}

static class ExtensionMethods
{
	public static StepSoundCategory GetByPalier(this List<StepSoundCategory> soundStepCategories, int palier)
	{
		foreach (StepSoundCategory item in soundStepCategories)
		{
			if(item.palier == palier){
				return item;
			}
		}
		return null;
	}
}
