/*
 * Runs front-end startup once its start checkpoint validates. It sets the language and voice
 * library, plays three tap-to-continue headphone warning screens when no first load is recorded,
 * then checks that bundles for the chosen language variant and "commun" exist locally. Missing
 * bundles are downloaded one at a time with retries while a heartbeat loop and voiced percentages
 * report progress; an unreachable server gets a spoken message and the application quits.
 * Coroutines hand results to callers through fields such as missingFiles, allRequiredFilesAreHere
 * and isServerAccessible, so each check is awaited with yield return before its field is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;

/// <summary>
/// Es el script que inicializa toda la parte de FRONTEND
/// </summary>
public class CheckInitConfigs : MonoBehaviour
{

    /// <summary>
    /// Voice libraries for English and French; the active one is held in audioLibraryloc, which
    /// every localized sound lookup reads.
    /// </summary>
    public EmbedAudioLibrary soundsEN;


    public EmbedAudioLibrary soundsFR;

    /// <summary>
    /// Language-independent sounds: the "selection" click between warning screens and the
    /// "heartbeat" loop during downloads.
    /// </summary>
    public EmbedAudioLibrary generic;

    /// <summary>
    /// Deberia unificarse en el Canvas General.
    /// </summary>
    public UIBottomProgressBar progressUI;

    public CanvasIntro canvasIntro;

    public GameObject headphonesWarningGO;

    /// <summary>
    /// When set, an extra entry named forcingFailure404 is added to the download queue in
    /// ServerIsAccessibleStartLoading.
    /// </summary>
    public bool forceFailure = false;

    /// <summary>
    /// Todos los assetBundleNames (para fuerza bruta) SE TIENEN QUE DECLARAR A MANO.
    /// </summary>
    public string[] assetBundleNames;

    /// <summary>
    /// Queue donde se almacenan todos los Assets que se tienen que cargar.
    /// </summary>
    public List<AssetDesc> loadingQueue;

    /// <summary>
    /// Queue donde van a parar todos los Assets con errores, OJO: Hay que dar una especie de feedback al usuario que en este momento NO lo estamos haciendo.
    /// </summary>
    public List<AssetDesc> assetsWithErrors;

    /// <summary>
    /// Clase ayuda para las descargas.
    /// </summary>
    public class AssetDesc
    {
        /// <summary>
        /// Bundle name appended to both the local directory and the server URL.
        /// </summary>
        public string fileName;
        /// <summary>
        /// Failed download attempts so far, compared with maxRetries in Load.
        /// </summary>
        public int retries;
        /// <summary>
        /// Last download error, logged by CompletedWithErrors.
        /// </summary>
        public string error;
    }

    /// <summary>
    /// Numero maximo de intentos que se pueden ejecutar si ha habido algun fallo con un asset en particular..
    /// </summary>
    public int maxRetries = 4;

    /// <summary>
    /// Checkpoint that starts the sequence.
    /// </summary>
    public CheckPoint start;

    /// <summary>
    /// If true, the current warning screen is skipped.
    /// </summary>
    private bool skipScreen;

    /// <summary>
    /// Assigned from GameController.current in StartSequence, not in Start, so each method that
    /// reads it runs only after the sequence has begun.
    /// </summary>
    [HideInInspector]
    private GameController game;

    // Use this for initialization
    void Start()
    {
        // Registering makes the start checkpoint send OnCheckPointValidation to this object when
        // it completes; nothing in this class starts the sequence otherwise.
        if (start != null)
        {
            start.RegisterGameObject(this.gameObject);
        }
    }


    /// <summary>
    /// Receiver for the checkpoint's SendMessage; validations from any other checkpoint are
    /// ignored.
    /// </summary>
    void OnCheckPointValidation(CheckPoint c)
    {
        if (c != start)
        {
            return;
        }

        StartCoroutine(StartSequence());
    }

    /// <summary>
    /// Library used by every localized sound lookup; reassigned in StartSequence and CheckConfigs.
    /// </summary>
    private EmbedAudioLibrary audioLibraryloc;

    /// <summary>
    /// 2D source panned fully left (panStereo -1), so the Screen2 prompts are heard only in the
    /// left ear; it exists only while the warning screens run.
    /// </summary>
    private AudioSource leftOnlySource;

    IEnumerator StartSequence()
    {
        game = GameController.current;

        SystemLanguage language = Application.systemLanguage;

        switch (language)
        {
            case SystemLanguage.French:
                {
                    game.lang = Lang.FR;
                    audioLibraryloc = soundsFR;
                    Debug.Log("Warning Screen FR");
                }
                break;
            default:
                {
                    game.lang = Lang.EN;
                    audioLibraryloc = soundsEN;
                    Debug.Log("Warning Screen EN");
                }
                break;
        }

        // These assignments come after the switch, so French is set whatever the system language
        // is.
        game.lang = Lang.FR;
        audioLibraryloc = soundsFR;

        // The warning screens play only when no first load has been recorded.
        if (!game.gameData.firstLoadDone)
        {

            leftOnlySource = this.gameObject.AddComponent<AudioSource>();
            leftOnlySource.spatialBlend = 0;
            leftOnlySource.bypassEffects = true;
            leftOnlySource.bypassListenerEffects = true;
            leftOnlySource.loop = false;
            leftOnlySource.panStereo = -1;
            leftOnlySource.reverbZoneMix = 0f;
            leftOnlySource.maxDistance = 5001;
            leftOnlySource.minDistance = 5000;
            yield return StartCoroutine(WarningScreen());
            Destroy(leftOnlySource);


        }

        // The warning object is destroyed whether or not the screens were shown.
        Destroy(headphonesWarningGO);

        // Saved preferences are loaded before CheckConfigs compares the saved application version
        // and language.
        game.gameData.ReadPlayerPrefs();
        yield return StartCoroutine(CheckConfigs());

    }

    /// <summary>
    /// Cuts the current prompt on both sources and plays the selection click; it uses
    /// leftOnlySource, so it only works while the warning screens run.
    /// </summary>
    void NextScreen()
    {
        leftOnlySource.Stop();
        game.audioSFX.Stop();
        game.audioSFX.PlayOneShot(generic.getSoundByName("selection").audioClip);
    }

    /// <summary>
    /// Runs the three screens in order, each ending on a tap; the argument is the pause in seconds
    /// before a screen repeats its prompts.
    /// </summary>
    IEnumerator WarningScreen()
    {
        headphonesWarningGO.SetActiveRecursively(true);
        yield return StartCoroutine(Screen1(3));
        NextScreen();
        yield return StartCoroutine(Screen2(1f));
        NextScreen();
        yield return StartCoroutine(Screen3(3));
        NextScreen();
        headphonesWarningGO.SetActiveRecursively(false);
        yield return null;
    }

    /// <summary>
    /// Repeats its prompt and the continue prompt, then waits loopinterval seconds, until the tap
    /// callback ends the loop. With 3, a screen left alone replays both clips with a 3 second pause
    /// between rounds.
    /// </summary>
    IEnumerator Screen1(float loopinterval = 10)
    {
        bool looping = true;
        // Cleared first so a tap from the previous screen does not end this one.
        skipScreen = false;
        // The callback sets both flags: skipScreen also cuts the clip wait in
        // PlayAudioLibraryLocSound, and looping stops the repeat.
        StartCoroutine(WaitForTap(()=> {
            skipScreen = true;
            looping = false;
        }));
        while (looping)
        {
            yield return StartCoroutine(PlayAudioLibraryLocSound("START_METTEZCASQUE_M_1"));

            yield return StartCoroutine(PlayAudioLibraryLocSound("START_CONTINUER_M_1"));

            float startTime = Time.time;

            while (Time.time - startTime < loopinterval && looping)
            {
                if (skipScreen)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same as Screen1, but both clips play through leftOnlySource.
    /// </summary>
    IEnumerator Screen2(float loopinterval = 10)
    {
        bool looping = true;
        skipScreen = false;
        StartCoroutine(WaitForTap(() => {
            skipScreen = true;
            looping = false;
        }));
        while (looping)
        {
            yield return StartCoroutine(PlayAudioLibraryLocSound("START_VOIXGAUCHE_M_1",leftOnlySource));

            yield return StartCoroutine(PlayAudioLibraryLocSound("START_CONTINUER_M_1", leftOnlySource));

            float startTime = Time.time;

            while (Time.time - startTime < loopinterval && looping)
            {
                if (skipScreen)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same as Screen1, with the download announcement as its prompt.
    /// </summary>
    IEnumerator Screen3(float loopinterval = 10)
    {
        bool looping = true;
        skipScreen = false;
        StartCoroutine(WaitForTap(() => {
            skipScreen = true;
            looping = false;
        }));
        while (looping)
        {
            yield return StartCoroutine(PlayAudioLibraryLocSound("START_VATELECHARGER_M_1"));

            yield return StartCoroutine(PlayAudioLibraryLocSound("START_CONTINUER_M_1"));

            float startTime = Time.time;

            while (Time.time - startTime < loopinterval && looping )
            {
                if (skipScreen)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Waits for a DRAW input, then calls onComplete. It yields before its first check, so input in
    /// the frame where it starts is not counted.
    /// </summary>
    IEnumerator WaitForTap(Action onComplete = null)
    {
        bool tapped = false;

        while (!tapped)
        {
            yield return null;
            if (game.input.justDid(InputActionName.DRAW) != null)
            {
                tapped = true;
            }
        }

        if (onComplete != null)
        {
            onComplete.Invoke();
        }

    }


    /// <summary>
    /// Plays a clip from the active library on source, or on game.audioSFX when none is given, and
    /// waits the clip's length unless skipScreen is set. Only a full playback writes true into
    /// data[0], and only when that slot holds a bool.
    /// </summary>
    IEnumerator PlayAudioLibraryLocSound(string soundName,AudioSource source = null, object[] data = null)
    {
        float startTime = Time.time;

        EmbedAudioClip sound = audioLibraryloc.getSoundByName(soundName);

        float len = sound.audioClip.length;

        if (source == null)
        {
            game.audioSFX.PlayOneShot(sound.audioClip);
        }
        else
        {
            source.PlayOneShot(sound.audioClip);
        }

        // Waiting out the clip length keeps the two prompts of a screen from overlapping.
        while (Time.time - startTime < len)
        {
            if (skipScreen)
            {
                yield break;
            }
            yield return null;
        }

        //Hacemos la conversion y cambiamos el estado de la variable en el frame actual, ya que estamos en el frame posterior a la ejecucion.
        if (data != null && data[0] is bool)
        {
            data[0] = true;
        }
    }

    /// <summary>
    /// Result of CheckServerResponse, read by CheckConfigs right after awaiting it.
    /// </summary>
    bool isServerAccessible;

    /// <summary>
    /// Requests lastupdate.txt from the bundle server as a reachability probe; the server counts as
    /// accessible only when the request has no error and the parsed text is not negative.
    /// </summary>
    IEnumerator CheckServerResponse()
    {
        WWW www = new WWW(game.assetBundles.server + "/lastupdate.txt"); // Creamos un dummy check para comprovar la disponibilidad del servidor de descargas.
        yield return www;
        string txt = www.text;
        float time = -1;
        float.TryParse(txt, out time);
        if (!String.IsNullOrEmpty(www.error) || time < 0)
        {
            isServerAccessible = false;
        }
        else
        {
            isServerAccessible = true;
        }
        www.Dispose();

    }

    /// <summary>
    /// Set by CheckIfAllFilesAreHere; true when missingFiles is empty.
    /// </summary>
    bool allRequiredFilesAreHere;

    /// <summary>
    /// Bundles found missing by CheckIfAllFilesAreHere; ServerIsAccessibleStartLoading builds the
    /// download queue from it, so that check must run first.
    /// </summary>
    List<string> missingFiles; 

    /// <summary>
    /// Chooses between starting the intro directly, downloading missing bundles or quitting; both
    /// queues are recreated on every run.
    /// </summary>
    IEnumerator CheckConfigs()
    {

        // Se inicializan las queues.
        loadingQueue = new List<AssetDesc>();
        assetsWithErrors = new List<AssetDesc>();


        bool versionChanged = false;
        //First check the templateApplicationVersion
        if (game.gameData.savedApplicationVersion != GameController.VERSION)
        {
            // On a version change the first-load flag is cleared and saved, and the local bundle
            // directory is deleted with its contents, so every required bundle counts as missing
            // below.
            game.gameData.firstLoadDone = false;

            game.gameData.WritePlayerPrefs();

            string dataDir = game.assetBundles.getLocalPathToAssetBundles(true);

            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);    
            }

            versionChanged = true;
        }
            

        //Comprobamos si previamente ya se ha cargado
        if (game.gameData.firstLoadDone)
        {
            // Se hace del chequeo pertinente...
            yield return StartCoroutine(CheckIfAllFilesAreHere(game.gameData.lang));

            if (allRequiredFilesAreHere)
            {
                // The saved language picks the voice library used by the logo sounds after
                // Completed.
                audioLibraryloc = (game.gameData.lang == Lang.FR) ? soundsFR : soundsEN;
                Completed();
            }
            else
            {

                yield return StartCoroutine(CheckServerResponse());
                if (isServerAccessible)
                {
                    yield return StartCoroutine(ServerIsAccessibleStartLoading(game.gameData.lang));
                }
                else
                {
                    yield return StartCoroutine(ServerIsNotAccessibleStop(game.gameData.lang));
                }
            }

        }
        else
        {

            // With no first load recorded, French is the language checked and downloaded.
            Lang chosenLang = Lang.FR;
   

            // After a version change the saved language is left as it was; otherwise French is
            // stored.
            if (!versionChanged)
            {
                audioLibraryloc = soundsFR;
                game.lang = game.gameData.lang = Lang.FR;
                game.gameData.WritePlayerPrefs();
            }

            yield return StartCoroutine(CheckIfAllFilesAreHere(chosenLang));


            if (!allRequiredFilesAreHere)
            {
                yield return StartCoroutine(CheckServerResponse());

                if (isServerAccessible)
                {
                    yield return StartCoroutine(ServerIsAccessibleStartLoading(chosenLang));
                }
                else
                {
                    yield return StartCoroutine(ServerIsNotAccessibleStop(chosenLang));
                }
            }
            else
            {
                Completed();
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fills missingFiles with each declared bundle whose variant matches and has no local file. A
    /// name is split on '.', and its second part must equal the lowercased language or "commun":
    /// with French, "sounds.fr" and "ui.commun" are checked, while "sounds.en" and a name with no
    /// dot are skipped.
    /// </summary>
    IEnumerator CheckIfAllFilesAreHere(Lang chosenLang = Lang.FR)
    {
        missingFiles = new List<string>();

        string localDir = game.assetBundles.getLocalPathToAssetBundles(false);

        Debug.Log("[CheckInitConfigs] check if all files are in " + localDir);

        string[] acceptedVariants = new string[] { chosenLang.ToString().ToLower(),"commun"}; // Used to make a list of assetbundles for not downloading assetBundles out of our selected version. Language : We need that our local archive is exactly what we want

        foreach (string bundleName in assetBundleNames)
        {
            string[] n = bundleName.Split('.');
            if (n.Length < 2)
            {
                continue;
            }

            string variant = n[1];


            if (System.Array.LastIndexOf(acceptedVariants, variant) < 0)
            {
                continue;
            }

            // The path is formed by plain concatenation with the local directory.
            string assetBundlePathLocal = localDir + bundleName;// Generation of the AssetBundle paths, We need to check if they exist
            if (!File.Exists(assetBundlePathLocal))
            {
                missingFiles.Add(bundleName);
            }
        }

        foreach (string missingFile in missingFiles)
        {
            Debug.Log("[CheckInitConfigs] missing file : " + missingFile);
        }

        // With an empty assetBundleNames, or no matching variants, this is true and nothing is
        // downloaded.
        allRequiredFilesAreHere = missingFiles.Count == 0;

        yield return null;
    }

    /// <summary>
    /// Speaks the no-connection message, then the exit message, each followed by a 0.5 second
    /// margin, and quits the application.
    /// </summary>
    IEnumerator ServerIsNotAccessibleStop(Lang chosenLang = Lang.FR)
    {
        EmbedAudioClip sound = audioLibraryloc.getSoundByName("noconnection");

        // Playing the clip
        game.audioSFX.PlayOneShot(sound.audioClip);
        float startTime = Time.time;
        while (Time.time - startTime < sound.audioClip.length + 0.5f)
        {
            yield return null;
        }

        EmbedAudioClip exit = audioLibraryloc.getSoundByName("exit");
        game.audioSFX.PlayOneShot(exit.audioClip);

        startTime = Time.time;
        while (Time.time - startTime < exit.audioClip.length + 0.5f)
        {
            yield return null;
        }

        Application.Quit();

        yield return null;
    }

    /// <summary>
    /// Queues an AssetDesc for each missing bundle that passes the same variant filter as
    /// CheckIfAllFilesAreHere, then clears Unity's bundle cache, waits for unused assets to unload
    /// and processes the queue.
    /// </summary>
    IEnumerator ServerIsAccessibleStartLoading(Lang chosenLang = Lang.FR)
    {
        string[] acceptedVariants = new string[] { chosenLang.ToString().ToLower(), "commun" };
        foreach (string bundleName in missingFiles)
        {
            string[] n = bundleName.Split('.');
            if (n.Length<2)
            {
                continue;
            }

            string variant = n[1];

            if (System.Array.LastIndexOf(acceptedVariants, variant) < 0)
            {
                continue;
            }
            // La creacion de todos los queues para navegar entre los diferentes assets que son necesarios cargar.
            AssetDesc asset = new AssetDesc { fileName = bundleName };
            loadingQueue.Add(asset);
        }



        if (forceFailure)
        {
            AssetDesc asset = new AssetDesc { fileName = "forcingFailure404" };
            loadingQueue.Add(asset);
        }

        Caching.CleanCache();
        yield return Resources.UnloadUnusedAssets();

        yield return StartCoroutine(ProcessQueue(audioLibraryloc));
    }

    /// <summary>
    /// Aqui se tienen que poner todos los sonidos asociados a las descargas y errores.
    /// </summary>
    /// <param name="audiolib"></param>
    /// <returns></returns>
    IEnumerator ProcessQueue(EmbedAudioLibrary audiolib)
    {

        // The heartbeat loops on its own source, so it keeps playing while voice clips are stopped
        // and started on game.audioSFX.
        AudioSource heartbeat = this.gameObject.AddComponent<AudioSource>();
        heartbeat.spatialBlend = 0;
        heartbeat.bypassEffects = true;
        heartbeat.bypassReverbZones = true;
        heartbeat.bypassListenerEffects = true;

        heartbeat.clip = generic.getSoundByName("heartbeat").audioClip;
        heartbeat.loop = true;
        heartbeat.Play();


        // Sound playing of the loading
        AudioSource source = game.audioSFX;


        EmbedAudioClip loading = audiolib.getSoundByName("loading");
        source.PlayOneShot(loading.audioClip);

        float startTime = Time.time;
        while (Time.time - startTime < loading.audioClip.length)  // Para y oye la lista de elementos q se van a descargar jay
        {
            yield return null;
        }

        // Captured before any download, so re-queued entries do not change the denominator.
        float totalCount = (float)loadingQueue.Count;

        // Minimum gain in percentage points between spoken percentages.
        float space = 10f;

        // For loading each file!
        float percent = 0;
        float lastPercent = 0;
        // Starting the timer 10 seconds in the past brings the first voice check about 4 seconds
        // after downloads begin, then one every 14 seconds.
        float time = (Time.realtimeSinceStartup - space);
        int downloadingSoundCounter = 0;

        while (loadingQueue.Count > 0)   // Mientras queden por cargar
        {
            AssetDesc asset = loadingQueue[0];
            // Slot 0 is the current file's fraction and slot 1 marks completion; both are written
            // by Load.
            object[] progress = new object[2] { 0 , false};
            IEnumerator load = Load(asset, progress);
            // StartCoroutine runs Load up to its first yield, and both of Load's paths store a
            // float in progress[0] before any yield, so the boxed int 0 is replaced before the
            // cast below.
            StartCoroutine(load);

            // Files finished before this one. With 5 queued at the start and 3 left, filesSoFar is
            // 2, and a progress of 0.5 gives (2 + 0.5) / 5 = 0.5 for the bar and 50 for the voice.
            float filesSoFar = (totalCount - (float)loadingQueue.Count); // Conseguimos el progreso en base al porcentaje de descarga que tenemoss
            while (((float)progress[0]) <= 1 && !((bool)progress[1]))
            {
                percent = ((filesSoFar + (float)progress[0]) / totalCount);
                progressUI.Progress(percent);

                percent *= 100f;

                // Playing Voice
                if (Time.realtimeSinceStartup - time >= 14f)
                {
                    Debug.Log(percent - lastPercent);
                    // A gain of at least 10 points since the last spoken value announces that
                    // value rounded down to a multiple of ten, such as "percent30" for 37.5; a
                    // missing clip is skipped but still counts as spoken.
                    if(percent - lastPercent >= space)
                    {
                        source.Stop();
                        int nearest10 = Mathf.FloorToInt(percent/10f) * 10;
                        EmbedAudioClip p = audiolib.getSoundByName("percent" + nearest10.ToString());
                        if (p != null)
                        {
                            source.PlayOneShot(p.audioClip);

                        }
                        lastPercent = percent;
                        downloadingSoundCounter = 0;
                    }
                    else
                    {
                        // Without that gain the counter goes 0, 1, 2, so "downloading" plays on
                        // every third check.
                        if(downloadingSoundCounter >= 2)
                        {
                            source.Stop();
                            EmbedAudioClip p = audiolib.getSoundByName("downloading");
                            if (p != null)
                            {
                                source.PlayOneShot(p.audioClip);
                            }
                            downloadingSoundCounter = 0;
                        }
                        else
                        {
                            downloadingSoundCounter++;
                        }

                    }
                    time = Time.realtimeSinceStartup;
                    yield return null;
                }

                yield return null;
            }
            StopCoroutine(load);
            load = null;
        }

        Destroy(heartbeat);

        // Any asset that ran out of retries sends the run to the failure path instead of
        // Completed.
        if (assetsWithErrors.Count>0)
        {
            EmbedAudioClip failed = audiolib.getSoundByName("failed");
            source.Stop();
            source.PlayOneShot(failed.audioClip);
            startTime = Time.time;
            while (Time.time - startTime < failed.audioClip.length)
            {
                yield return null;
            }
            EmbedAudioClip exit = audiolib.getSoundByName("exit");

            source.PlayOneShot(exit.audioClip);
            startTime = Time.time;
            while (Time.time - startTime < exit.audioClip.length)
            {
                yield return null;
            }



            // CompletedWithErrors only resets the bar and logs; the intro is not started.
            CompletedWithErrors();



        }
        else
        {

            Completed();

        }
    }


    /// <summary>
    /// Downloads one bundle into the local directory unless its file already exists, updating
    /// progress[0] while the request runs. Every path removes the asset from loadingQueue and ends
    /// by setting progress to 1 and true, which releases the wait in ProcessQueue.
    /// </summary>
    IEnumerator Load(AssetDesc asset, object[] progress)
    {
        string localDir = game.assetBundles.getLocalPathToAssetBundles(false);
        string assetBundlePathLocal =  localDir + asset.fileName;
        string assetBundlePathRemote = game.assetBundles.getURLToAssetBundles() + asset.fileName;

        WWW www = null;
        if (!File.Exists(assetBundlePathLocal))  // COMPROBAMOS SI EXISTE O NO EL ASSETBUNDLE ANTES DE DESCARGAR.
        {
            using (www = new WWW(assetBundlePathRemote))
            {
                progress[0] = 0f;
                while (!www.isDone)
                {
                    // gui feedback after completing a file, to exclude preloading of assetbundles and just download
                    progress[0] = www.progress;
                    yield return null;
                }

                yield return www;

                bool error = !String.IsNullOrEmpty(www.error);
                if (error)
                {
                    Debug.LogError("Error Downloading: " + asset.fileName + ", error: " + www.error);
                    asset.error = www.error;
                    asset.retries++;
                    // A failed entry goes to the back of the queue while retries is at most
                    // maxRetries. With the default 4 it is tried 5 times, and the fifth failure
                    // (retries 5) moves it to assetsWithErrors.
                    loadingQueue.Remove(asset);
                    if (asset.retries <= maxRetries)
                    {
                        loadingQueue.Insert(loadingQueue.Count, asset);
                    }
                    else
                    {
                        assetsWithErrors.Add(asset);
                    }
                }
                else // guardamos el fichero localmente
                {

                    AssetBundle assetBundle = www.assetBundle;

                    // The directory may have been deleted by the version check in CheckConfigs.
                    if (!Directory.Exists(localDir))
                    {
                        Directory.CreateDirectory(localDir);
                    }

                    // The raw downloaded bytes are written to disk; the bundle loaded from them, if
                    // any, is only used to be unloaded.
                    Utils.ByteArrayToFile(assetBundlePathLocal, www.bytes); // Abrimos el fichero, y clonamos el archivo que tenemos en bytes.

                    loadingQueue.Remove(asset);

                    if (assetBundle != null)
                    {
                        assetBundle.Unload(true);
                        DestroyImmediate(assetBundle);
                    }
                }
            }
            www.Dispose();
        }
        else // eliminamos de la queue
        {
            loadingQueue.Remove(asset);
        }

        progress[0] = 1f;
        progress[1] = true;
    }

    /// <summary>
    /// Receives each image name from CanvasIntro's onChange and plays the matching clip from the
    /// active library; names without a mapping, and mappings without a clip, play nothing.
    /// </summary>
    void OnLogoDisplay(string logoname)
    {
        string soundToPlay = null;
        switch (logoname)
        {
            case "VelraniaLogo":
                {
                    soundToPlay = "velrania";
                }
                break;
            case "SelraRoLogo":
                {
                    soundToPlay = "frculture";
                }
                break;
            case "presentent":
                {
                    soundToPlay = "present";
                }
                break;
            case "ABL":
                {
                    soundToPlay = "abl";
                }
                break;
        }

        if (soundToPlay == null)
        {
            return;
        }


        EmbedAudioClip clip = audioLibraryloc.getSoundByName(soundToPlay);

        if (clip != null)
        {
            game.audioSFX.PlayOneShot(clip.audioClip);
        }
    }

    /// <summary>
    /// Resets the bar and logs each failed asset with its last error.
    /// </summary>
    void CompletedWithErrors()
    {
        progressUI.Progress(0f);

        Debug.Log("Completed with errors...");
        foreach (AssetDesc ad in assetsWithErrors)
        {
            Debug.Log("Error with asset "+ad.fileName+" error: "+ad.error);
        }

    }

    #region Handle COMPLETED

    void Completed()
    {
    
        progressUI.Progress(0f);
        Debug.Log("[CheckInitConfigs] Completed...");


        // Both callbacks are set before StartAnimation, because the intro coroutine reads them as
        // images appear and when it ends.
        canvasIntro.onChange = (string s) => {
            OnLogoDisplay(s);
        };


        // The flag is kept in gameData and also written straight to PlayerPrefs under
        // firstLoadDone, before WritePlayerPrefs saves gameData.
        game.gameData.firstLoadDone = true;

        PlayerPrefs.SetInt("firstLoadDone",1);


        // The language in use is reported to both analytics services.
        game.analytics.SendEvent("game.lang", "using", game.lang.ToString());

        GAnalytics.gua.sendEventHit("lang", "using", game.lang.ToString(), -1);

        game.gameData.WritePlayerPrefs();

        canvasIntro.onComplete = () =>
        {
            SceneConfig.current.TransportToNextScene();
        };

        canvasIntro.StartAnimation();
    }



    #endregion
}
