/*
 * Builds an audio-only main menu as a tree of nodes whose onSelect and onValidate callbacks queue
 * voice clips on a coroutine sequencer and load scenes, reset saves, change volume or toggle the
 * screen. Start wires every node, creates the sequencer last, then runs a greeting coroutine that
 * calls menuTree.init and sets started. Update ignores navigation input until started is true. It
 * then turns each input action into one tree move and plays a matching clip. Every clip is looked
 * up by description name in menuSounds, and PlaySoundCoroutine waits its length plus a delay, so
 * queued clips overlap or leave gaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GoogleAnalyticsV4;

using datastructure;

public class MainMenu : MonoBehaviour {
  protected TreeStructure menuTree;
  /// <summary>
  /// The only pool getSoundByName searches: clips outside the "speech" category and the four names
  /// added in Start are never found.
  /// </summary>
  protected List<Sound> menuSounds;
  protected CoroutineSequencer seq;
  protected AudioSource source;

  protected GameController game;
  protected InputController input;
  protected DialogueSequence tuto;
  
  /// <summary>
  /// True while the tutorial dialogue runs; it blocks the tap replay in Update and is cleared when
  /// the player moves up.
  /// </summary>
  protected bool tutoPlaying;
  /// <summary>
  /// Gates all navigation in Update; greeting and forced-speech coroutines hold it false until
  /// their clips finish.
  /// </summary>
  private bool started;
  TreeNode continuer = null;

  void Start() {
    game = GameController.current;
    input = game.input;
    source = game.audioSFX;
    GameController.godMode = true;
    // A name missing from the manager is added as null, which is why the loops over menuSounds
    // check each entry for null.
    menuSounds = AudioManager.instance.getSoundCategoryList("speech", false);
    menuSounds.Add(AudioManager.instance.getSoundByName("droite-gauche"));
    menuSounds.Add(AudioManager.instance.getSoundByName("gauche-droite"));
    menuSounds.Add(AudioManager.instance.getSoundByName("retour"));
    menuSounds.Add(AudioManager.instance.getSoundByName("selection"));

    GameObject tutoInstr;
    tutoInstr = GameObject.Find("Menu Instructions Dialogue");
    if(tutoInstr != null) {
        tuto = tutoInstr.GetComponent<DialogueSequence>();
    }

    AudioClip audioClip;
    foreach (Sound s in menuSounds) {
      if (s != null) {
        audioClip = s.m_clip.audioClip;
      }
    }

    menuTree = new TreeStructure();
    // Runs on every validate in the tree, so each confirmation is acknowledged with the same clip.
    menuTree.onAnyValidate = delegate(TreeNode node) {
      seq.AddPlay(PlaySoundCoroutine("selection", false, -0.3f));
    };

    menuTree.root.onSelect = (node) => {
      seq.AddPlay(PlaySoundCoroutine("selection", false, -0.3f));
      seq.AddPlay(PlaySoundCoroutine("speech_menuprincipal", true, 0));
      seq.AddPlay(PlaySoundCoroutine("instruction_commencer", false, 0.3f));
    };

    TreeNode nouveau, child;
    nouveau = new TreeNode();
    nouveau.name = "nouveaujeu";
    // Without a save, Introduction blocks input while the clip plays; with a save, only the speech
    // is queued and the overwrite confirmation sits one level down.
    nouveau.onSelect = (node) => {               //Son pour Nouveau Jeu
      if (!game.gameData.saveExists) {
        StartCoroutine(Introduction());
      }
      else {
        seq.AddPlay(PlaySoundCoroutine("speech_nouveaujeu", false, 0.3f));
      }
    };
    // Acts only when no save exists; with a save the player must go down to ecraseok, so a single
    // validate cannot wipe progress.
    nouveau.onValidate = (node) => {        //Supprime les Save et commencerait le nouveau jeu.
      if (!game.gameData.saveExists) {
        seq.AddPlay(PlaySoundCoroutine("glhf", false, -0.3f));
        GameController.current.analytics.SendEvent("menu.nouveauJeu");
        GAnalytics.gua.sendAppScreenHit("menu.nouveauJeu");
        game.gameData.Reset();
        game.gameData.StatsReset();
        game.LoadScene(SceneConfig.current.nextSceneIndex);
      }
    };

    TreeNode ecraseok;
    ecraseok = new TreeNode();
    ecraseok.name = "ecraseok";
    ecraseok.onSelect = delegate (TreeNode node) {    // Son pour confirmer le Nouveau Jeu.
      StartCoroutine(OverwriteWarning());
    };
    // Same reset and load as a first new game, but unconditional, since reaching this node already
    // means the overwrite warning was heard.
    ecraseok.onValidate = (node) => {       //Supprime les Save et commencerait le nouveau jeu.
      GameController.current.analytics.SendEvent("menu.nouveauJeu");
      GAnalytics.gua.sendAppScreenHit("menu.nouveauJeu");
      game.gameData.Reset();
      game.gameData.StatsReset();
      game.LoadScene(SceneConfig.current.nextSceneIndex);
    };
    
    continuer = new TreeNode();
    continuer.name = "continuer";
    continuer.onSelect = (node) => {
      Debug.Log("continuer : lives " + game.gameData.stats.lives + " + " + game.gameData.stats.boughtLives);
      seq.AddPlay(PlaySoundCoroutine("speech_continuer", false, -0.3f));
      seq.AddPlay(PlaySoundCoroutine("retourmenu", false, 0.3f));
    };
    continuer.onValidate = (node) => {
      // Zero or negative lives route to CantContinueSpeech instead of loading.
      bool playerCanPlay = game.gameData.stats.totalLives >0;
      if (playerCanPlay) {
        GameController.current.analytics.SendEvent("menu.continue");
        GAnalytics.gua.sendAppScreenHit("menu.continue");
        // Prefs are reread before asking for the last saved scene. When none is found, the game
        // starts from the configured next scene instead.
        GameController.current.gameData.ReadPlayerPrefs();
        SceneDescriptor nextScene = game.gameData.getLastSavedScene();
        if (nextScene != null) {
          game.LoadScene(nextScene.index);
        }
        else {
          game.LoadScene(SceneConfig.current.nextSceneIndex);
        }
      }
      else {
        StartCoroutine(CantContinueSpeech());
      }
    };

    // With a save, continuer is the first root child and ecraseok hangs under nouveau; without
    // one, nouveau is the only game entry.
    if (game.gameData.saveExists) {
      menuTree.root.AddChild(continuer);
      menuTree.root.AddChild(nouveau);
      menuTree.root.GetChildByName("nouveaujeu").AddChild(ecraseok);
    } else {
      menuTree.root.AddChild(nouveau);
    }

    // The scene-selection branch exists only when IsAfterLastSaved is false for the first scene in
    // gameScenes.
    if (!game.gameData.IsAfterLastSaved(game.gameData.gameScenes[0])) {
      TreeNode selectionnerScene;
      selectionnerScene = new TreeNode();
      selectionnerScene.name = "Selectionner une scene";
      selectionnerScene.onSelect = (node) => {          //Son pour Selectionner une Scene
        seq.AddPlay(PlaySoundCoroutine("CHEAT_SELECTIONNERSCENE_M_1", false, 0f));
      };
      selectionnerScene.onValidate = (node) => {
        GameController.current.analytics.SendEvent("menu.sceneSelect");
        GAnalytics.gua.sendAppScreenHit("menu.sceneSelect");
        Debug.Log("Selectionner Scene sans cheat");
      };
      menuTree.root.AddChild(selectionnerScene);
      TreeNode select = selectionnerScene;

      // One-based position used to build two-digit clip names: the third scene gives
      // "CHEAT_COUNT_M_1_03" and "SCENE_M_1_03".
      int index = 1;
      foreach (SceneDescriptor scene in game.gameData.gameScenes) {
        // Scenes are added in list order up to, but not including, the first one IsAfterLastSaved
        // reports true for.
        if(game.gameData.IsAfterLastSaved(scene)) {
          break;
        }

        child = new TreeNode();
        // Layout read by the callbacks: [0] one-based position, [1] display name, [2] build index
        // passed to LoadScene.
        child.data = new object[]{index, scene.fullName, scene.index};
        child.name = "Scene Launch : " + scene.fullName;
        child.onSelect = (node) => {                    //Son pour confirmer la scene a lancer.
          Debug.Log("Scene Selectionnée :" + ((int)node.data[0]).ToString("D2") + " " + node.data[1]);
          seq.AddPlay(PlaySoundCoroutine("CHEAT_SCENE_M_1", false, 0f));
          seq.AddPlay(PlaySoundCoroutine("CHEAT_COUNT_M_1_" + ((int)node.data[0]).ToString("D2"), false, 0f));
          seq.AddPlay(PlaySoundCoroutine("SCENE_M_1_" + ((int)node.data[0]).ToString("D2"), false, 0f));
        };
        child.onValidate = (node) => {                  //Lance la scene correspondant.
          game.LoadScene((int)node.data[2]);
        };

        select.AddChild(child);
        index ++;
      }
    }

    child = new TreeNode();
    child.name = "parametres";
    child.onSelect = (node) => {      //Son menu Parametres.
      seq.AddPlay(PlaySoundCoroutine("speech_parametres", false, -0.3f));
    };
    menuTree.root.AddChild(child);

    child = new TreeNode();
    child.name = "volume";
    child.onSelect = (node) => {      //Son pour Volume.
      seq.AddPlay(PlaySoundCoroutine("speech_volume", false, -0.3f));
    };
    menuTree.root.GetChildByName("parametres").AddChild(child);

    TreeNode volumeNode = child;

    // Maps the current volume onto the child list, which is added from volume10 to volume100 in
    // order. Volume 0.5 gives (int)5 - 1 = 4, the fifth child, volume50. The cast truncates, so a
    // volume under 0.1 yields -1.
    Action setVolumeDefaultChildIndex = (() => {
      volumeNode.defaultChildIndex = (int) (AudioListener.volume * 10) - 1;
    });

    // Computed once before the children exist, then again after every volume change so re-entering
    // the node lands on the chosen level.
    setVolumeDefaultChildIndex();

    child = new TreeNode();
    child.name = "volume10";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_10", false, 0f));
    };
    // Sets the listener volume and refreshes the default child. It then silences the source and
    // the queue so no clip outlives the change, and jumps back to the volume node. Every volume
    // child below repeats this with its own level.
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.1f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume20";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_20", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.2f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume30";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_30", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.3f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume40";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_40", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.4f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume50";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_50", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.5f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume60";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_60", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.6f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume70";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_70", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.7f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume80";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_80", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.8f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume90";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_90", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 0.9f;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);

    child = new TreeNode();
    child.name = "volume100";
    child.onSelect = (node) => {    //Son pour Niveau de Volume
      seq.AddPlay(PlaySoundCoroutine("speech_100", false, 0f));
    };
    child.onValidate = (node) => {    //Modifie le Volume du jeu en fonction du niveau selectionné
      AudioListener.volume = 1;
      setVolumeDefaultChildIndex();
      source.Stop();
      seq.StopSequence();
      menuTree.Goto(volumeNode);
    };
    menuTree.root.GetChildByName("parametres").GetChildByName("volume").AddChild(child);


    child = new TreeNode();
    child.name = "screen";
    child.onSelect = (node) => {
      if(!game.gameData.screen) {
        seq.AddPlay(PlaySoundCoroutine("screenOn", false, -0.3f));
      }
      else {
        seq.AddPlay(PlaySoundCoroutine("screenOff", false, -0.3f));
      }
    };
    // Persists the flip before refreshing the screen hider. The clip is chosen from the new value
    // with the same mapping as onSelect.
    child.onValidate = (node) => {
      game.gameData.screen = !game.gameData.screen;
      game.gameData.WritePlayerPrefs();
      game.RefreshScreenHider();
      if(!game.gameData.screen) {
        seq.AddPlay(PlaySoundCoroutine("screenOn", false, -0.3f));
      }
      else {
        seq.AddPlay(PlaySoundCoroutine("screenOff", false, -0.3f));
      }
    };
    menuTree.root.GetChildByName("parametres").AddChild(child);

    
    TreeNode tutojeu = new TreeNode();
    tutojeu.name = "tutojeu";
    tutojeu.onSelect = (node) => {
      seq.AddPlay(PlaySoundCoroutine("instructions", false, -0.3f));
    };
    TreeNode tutodialog = new TreeNode();
    tutodialog.name = "tutodialog";
    tutodialog.onSelect = (node) => {
      if(tuto != null) {
        tuto.StartDialogue();
        tutoPlaying = true;
      }
    };
    
    child = new TreeNode();
    child.name = "credits";
    child.onSelect = (node) => {
      seq.AddPlay(PlaySoundCoroutine("credits", false, -0.3f));
    };
    // started is cleared before loading so no navigation is handled while the credits scene loads.
    child.onValidate = (node) => {
      game.menuMode = true;
      started = false;
      game.LoadScene("Nav - Credits");
    };
    menuTree.root.AddChild(child);

    child = new TreeNode();
    child.name = "quitter";
    child.onSelect = (node) => {
      seq.AddPlay(PlaySoundCoroutine("speech_quitter", false, -0.3f));
    };
    child.onValidate = (node) => {
      // Quitting is queued on the sequencer, so it runs only after clips already queued have
      // finished.
      seq.AddPlay(DelayCallCoroutine(() => { Application.Quit(); }));
    };
    menuTree.root.AddChild(child);

    // Created after all nodes, which is fine because each callback reads the seq field when
    // invoked, and none runs before menuTree.init in the greeting coroutines.
    seq = CoroutineSequencer.CreateSequencer(gameObject, false);

    // Returning players get only the greeting; first visits also hear the instructions. Both run
    // on the game's coroutine runner rather than this component's.
    if(game.gameData.menuPassed) {
      game.StartCoroutine(AlreadyVisited());
    } 
    else {
      game.StartCoroutine(Welcome());
    }
  }

  /// <summary>
  /// Plays the greeting directly on the effects source, bypassing the sequencer, and polls scaled
  /// time until the clip's length has passed before enabling the menu.
  /// </summary>
  IEnumerator AlreadyVisited() {
  
    Sound s = getSoundByName("bienvenue");
    float duration = s.audioClip.length;
    float startTime = Time.time;
    s.playOneShot(game.audioSFX,-1);
    while(duration > Time.time - startTime) yield return null; 
    menuTree.init();
    started = true;
 
  }
  /// <summary>
  /// After the greeting, queues four instruction clips and waits for the sequencer to go idle. Only
  /// then does it set menuPassed and save it, so later visits take AlreadyVisited.
  /// </summary>
  IEnumerator Welcome() {
  
    Sound s = getSoundByName("bienvenue");
    float duration = s.audioClip.length;
    float startTime = Time.time;
    s.playOneShot(game.audioSFX,-1);
    while(duration > Time.time - startTime) yield return null; 
    seq.AddPlay(PlaySoundCoroutine("speech_instructions", false, 0.3f));
    seq.AddPlay(PlaySoundCoroutine("instruction_selectionner", false, 0.3f));
    seq.AddPlay(PlaySoundCoroutine("instruction_retourner", false, 0.3f));
    seq.AddPlay(PlaySoundCoroutine("retourmenu", false, 0.3f));
    while(seq.isPlaying) yield return null; 
    game.gameData.menuPassed = true;
    game.gameData.WritePlayerPrefs();
    menuTree.init();
    started = true;
  }
  /// <summary>
  /// Blocks navigation for exactly as long as the queue stays busy with the new-game speech.
  /// </summary>
  IEnumerator Introduction() {           //Fonction qui joue le son quand on choisit Nouveau Jeu
    started = false;
    seq.AddPlay(PlaySoundCoroutine("speech_nouveaujeu", false, -0.3f));
    while(seq.isPlaying) yield return null; 
    started = true;

  }
  IEnumerator OverwriteWarning() {           //Fonction qui joue le son quand on veut commencer un Nouveau Jeu apres avoir commence le premiere.
    started = false;
    seq.AddPlay(PlaySoundCoroutine("overwrite", false, -0.3f));
    while(seq.isPlaying) yield return null; 
    started = true;

  }
  /// <summary>
  /// The lives-delay coroutine from GameOver is queued between two clips, so all three play in
  /// order before input is re-enabled.
  /// </summary>
  IEnumerator CantContinueSpeech() {
    started = false;

    seq.AddPlay(PlaySoundCoroutine("plusdevies", false, -0.3f));
    seq.AddPlay( GameOver.NextLivesIn(game));
    seq.AddPlay(PlaySoundCoroutine("ouachetervies", false, -0.3f));

    while(seq.isPlaying) yield return null; 
    started = true;
  }

  /// <summary>
  /// Only queues clips and yields once; it does not wait for playback. Counts above 25 share clip
  /// "26", so 7 lives gives "M_VIES_COMPTE_M_07". French says the remaining clip before the count,
  /// English after it.
  /// </summary>
  IEnumerator RemainingLives(bool sayDelay = false) {

    game.UpdateLifeCounter(false);

    int totalLives = game.gameData.stats.totalLives;
    int normalLives = game.gameData.stats.lives;

    if (totalLives <= 0) {
      seq.AddPlay(PlaySoundCoroutine("plusdevies", false, -0.3f));   
    }
    else if (game.lang == Lang.FR) {
      seq.AddPlay(PlaySoundCoroutine("M_VIES_RESTE_M_1", false, -0.3f));
      

      string soundName = "M_VIES_COMPTE_M_";
      if (totalLives > 25) {
        soundName += "26";
      }
      else {
        soundName += totalLives.ToString("D2");
      }
      seq.AddPlay(PlaySoundCoroutine(soundName, false, -0.3f));
    }
    else if (game.lang == Lang.EN) {

      string soundName = "M_VIES_COMPTE_M_";
      if (totalLives > 25) {
        soundName += "26";
      }
      else {
        soundName += totalLives.ToString("D2");
      }
      seq.AddPlay(PlaySoundCoroutine(soundName, false, -0.3f));
      seq.AddPlay(PlaySoundCoroutine("M_VIES_RESTE_M_1", false, -0.3f));
    }

    // The delay until the next lives is announced only when asked and when normal lives are below
    // five.
    if (sayDelay && normalLives < 5) {
      seq.AddPlay( GameOver.NextLivesIn(game));
    }

    yield return null;
  }

  /// <summary>
  /// Plays immediately on the source, outside the sequencer. It returns a coroutine that waits the
  /// clip length, or 1 second for clips under 0.1 s, then runs onComplete. A missing sound returns
  /// null and onComplete never runs.
  /// </summary>
  public Coroutine PlaySound(string soundName, Action onComplete = null, float v = 1) {
    Sound s = getSoundByName(soundName);
    if (s != null) {
      s.playOneShot(source);
      return game.StartCoroutine(WaitForSoundEnd(s.audioClip.length < 0.1f ? 1 : s.audioClip.length, onComplete));
    }
    else {
      Debug.Log("Sound " + soundName + " not found");
    }
    return null;
  }

  /// <summary>
  /// Waits in unscaled real time; with the default duration of 0 the call runs on the first step
  /// without yielding.
  /// </summary>
  protected IEnumerator DelayCallCoroutine(Action call, float duration = 0) {
    float startTime = Time.realtimeSinceStartup;
    while (Time.realtimeSinceStartup - startTime < duration) {
      yield return null;
    }

    if (call != null) {
      call();
    }
  }

  /// <summary>
  /// A negative delay lets the next queued clip start early: a 2.0 s clip with -0.3 releases the
  /// queue at 1.7 s, while a positive delay adds a gap. With stop set, whatever is playing on the
  /// source is cut first. A missing sound logs an error and finishes at once.
  /// </summary>
  protected IEnumerator PlaySoundCoroutine(string soundName, bool stop = false, float delay = -0.3f) {
    Sound s = getSoundByName(soundName);
    if (s != null) {

      if (stop) {
        source.Stop();
      }

      s.playOneShot(source);
      float startTime = Time.realtimeSinceStartup;
      while (Time.realtimeSinceStartup - startTime < s.audioClip.length + delay) {
        yield return null;
      }
    }
    else {
      Debug.LogError("Couldn't find sound named : " + soundName);
    }
  }

  /// <summary>
  /// Waits in scaled time, unlike the other waits here that use real time.
  /// </summary>
  protected IEnumerator WaitForSoundEnd(float duration, Action onComplete) {
    yield return new WaitForSeconds(duration);
    if (onComplete != null) {
      onComplete();
    }
  }

  /// <summary>
  /// Logs how many menu sounds resolved and how many carry a description when the app is paused or
  /// resumed.
  /// </summary>
  void OnApplicationPause(bool paused) {
    Debug.LogWarning("[MainMenu] "+CountMenuSounds());
    Debug.LogWarning("[MainMenu] "+CountMenuSoundsDesc());
  }

  int CountMenuSounds() {
    int count = 0;
    foreach (Sound s in menuSounds) {
      if (s != null) {
        count++;
      }
    }
    return count;
  }

  int CountMenuSoundsDesc() {
    int count = 0;
    foreach (Sound s in menuSounds) {
      if (s != null && s.description != null) {
        count++;
      }
    }
    return count ;
  }

  /// <summary>
  /// Returns the first entry whose description name matches, or null when none does.
  /// </summary>
  protected Sound getSoundByName(string name) {
    foreach (Sound s in menuSounds) {
      if (s != null && s.description.name == name) {
        return s;
      }
    }
    return null;
  }

  // Update is called once per frame
  void Update() {

    // Checked before the started gate, so this action quits even while a greeting or speech is
    // blocking navigation.
    if (input.justDid(InputActionName.META_1) != null) {
      // Stops the coroutines on this component, the game and the sequencer before quitting, which
      // also halts greetings started on the game's runner.
      this.StopAllCoroutines();

      if (game != null) {
        game.StopAllCoroutines();
      }
      if(seq != null) {
        seq.StopSequence();
        seq.StopAllCoroutines();
      }
      Application.Quit();
        return;
    }

    if(!started) return;

    // The else-if chain allows one tree move per frame, in the order right, left, up, down.
    if (input.justDid(InputActionName.ATTACK_RIGHT) != null && menuTree.HasRight()) {
      source.Stop();
      seq.StopSequence();
      seq.AddPlay(PlaySoundCoroutine("gauche-droite", false, -0.3f));
      menuTree.Right();
    } else if (input.justDid(InputActionName.ATTACK_LEFT) != null && menuTree.HasLeft()) {
      source.Stop();
      seq.StopSequence();
      seq.AddPlay(PlaySoundCoroutine("droite-gauche", false, -0.3f));
      menuTree.Left();
    } else if (input.justDid(InputActionName.ATTACK_FRONT) != null && menuTree.currentNode.parent != null && menuTree.currentNode.parent.name != "root") {
      if(tutoPlaying) {
        tuto.StopDialogue();
        source.Stop();
        tutoPlaying = false;
      }
      source.Stop();
      seq.StopSequence();
      seq.AddPlay(PlaySoundCoroutine("retour", false, -0.3f));
      menuTree.Up();
    } else if (input.justDid(InputActionName.DRAW) != null) {
      source.Stop();
      seq.StopSequence();
      seq.AddPlay(PlaySoundCoroutine("selection", false, -0.3f));
      menuTree.Down();
      // Returning here keeps a tap in the same frame from replaying the node just entered.
      return;
    }

    // Replays the current node's select sound only when nothing is queued and no tutorial is
    // running.
    if (input.justDid(InputActionName.TAP) != null && !seq.isPlaying && !tutoPlaying) {
      menuTree.currentNode.onSelect(menuTree.currentNode);
    }
  }

  /// <summary>
  /// Destroys the sequencer component that Start created on this object, then releases the tree.
  /// </summary>
  void OnDestroy() {
    Destroy(seq);

    if(menuTree != null) menuTree.Destroy();
  }
}
