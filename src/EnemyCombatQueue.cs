/*
 * Plays a scripted fight against a line of enemies as one coroutine, TheUpdate. StartQueue expands
 * the configured elements into localElements, and for each element setupCurrentQueueElement builds
 * localSeq, the steps to play, along with that enemy's stats and reaction items. TheUpdate walks
 * localSeq, playing each step's sound, waiting out its delay and duration, and hitting the hero
 * after ATTACK or RIPOSTE. Outside strikes arrive through hitCurrentEnemy and
 * PushBackCurrentEnemy, which choose a reaction and interrupt the current wait; TheUpdate then
 * rebuilds localSeq around that single reaction item and goes back to the normal sequence when it
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyCombatQueue : MonoBehaviour
{
    /// <summary>
    /// Set by StartQueue and cleared by StopQueue or Exit; while it is non-null,
    /// CombatSystem.isRunning is true and StartQueue on any queue returns early.
    /// </summary>
    public static EnemyCombatQueue current;

    public string combatName = "combat name";
    public delegate void CombatQueueEvent();
    public IEnumerator sequencePlayer = null;
    public IEnumerator localSequencePlayer = null;
    public List<EnemyCombatQueueElement> elements;
    /// <summary>
    /// Every enabled queue is listed here: OnEnable adds the queue and OnDisable removes it.
    /// </summary>
    public static List<EnemyCombatQueue> list = new List<EnemyCombatQueue>();
    [HideInInspector]
    public bool oneShot = true;

    public CombatQueueEvent onStart;
    public CombatQueueEvent onComplete;

    /// <summary>
    /// A per-run copy of the element being fought, made in setupCurrentQueueElement, which also
    /// fills its definitionData.
    /// </summary>
    public EnemyCombatQueueElement currentCombatQueueElement;
    /// <summary>
    /// The step TheUpdate is playing; hitCurrentEnemy, PushBackCurrentEnemy, isEnemyProtected and
    /// CombatSystem read it to decide how a strike lands. It is NONE between steps.
    /// </summary>
    public CombatSequenceStepType currentCombatStepType;
    public CombatDirection currentCombatDirection;
    /// <summary>
    /// Hit points live here. A reaction rebuild passes copyStats false so damage carries over,
    /// while a new element gets a fresh copy.
    /// </summary>
    protected EnemyStats currentEnemyStats;

    /// <summary>
    /// The steps TheUpdate indexes with currentSequenceItemIndex: either the expanded normal
    /// sequence or a single reaction item.
    /// </summary>
    protected List<EnemyCombatSequenceItem> localSeq;
    protected List<EnemyCombatQueueElement> localElements;

    protected EnemyCombatSequenceItem currentSequenceItem;

    //reactions
    protected EnemyCombatSequenceItem hurt;
    protected EnemyCombatSequenceItem die;
    protected EnemyCombatSequenceItem pushback;
    protected EnemyCombatSequenceItem riposte;
    protected EnemyCombatSequenceItem protect;

    protected int currentQueueItemIndex = 0;
    protected int currentSequenceItemIndex = 0;
    /// <summary>
    /// A reaction asked for by a strike; setupCurrentQueueElement uses it on TheUpdate's next pass,
    /// and TheUpdate then resets it to NONE.
    /// </summary>
    protected CombatSequenceStepType setupReaction = CombatSequenceStepType.NONE;
    protected bool playingSingleReaction = false;

    /// <summary>
    /// Set when a RIPOSTE ends after a combo WATCHFUL, so that TheUpdate skips the next WATCHFUL
    /// step once.
    /// </summary>
    protected bool nextSetupRemoveWatchful = false;
    protected bool watchfulIsCombo = false;

    protected IEnumerator theUpdateRef;

    /// <summary>
    /// Cleared at the start of each step and set by WaitForSecondsStepActivation once an ARM or
    /// WATCHFUL step's step delay has passed.
    /// </summary>
    [HideInInspector]
    public bool isStepDelayDone = false;
    /// <summary>
    /// Result of the armor roll in setupCurrentQueueElement; it stays in force until the next
    /// normal setup rolls again.
    /// </summary>
    private bool currentEnemySequenceSetupProtectionActive = false;

    protected bool resetOnEnd = false;
    /// <summary>
    /// Set by the reaction methods and by TheUpdate after a reaction step ends; it makes TheUpdate
    /// drop the current step and rebuild localSeq.
    /// </summary>
    protected bool currentSequenceItemContinue = false; //start new activeCombatSequenceList

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Awake()
    {

    }

    public void Exit(bool nullify = true)
    {
        // Stops TheUpdate without raising onComplete and relies on theUpdateRef from StartQueue.
        // With nullify false, current stays set, so no queue can start until it is cleared.
        StopCoroutine(theUpdateRef);
        if (nullify == true)
            current = null;
    }

    public void StartQueue()
    {
        // Refuses to start when no queue is enabled or when any queue is already running.
        if (list.Count < 1)
            return;
        if (CombatSystem.isRunning == true)
            return;
        current = this;
        localElements = new List<EnemyCombatQueueElement>();
        elements.ForEach(item =>
        {
            // rep starts at -1, so each element is added repeat + 1 times; repeat 2 gives three
            // copies in a row. definitionData is not copied here because setupCurrentQueueElement
            // fills it.
            for (int rep = -1; rep < item.repeat; rep++)
            {
                EnemyCombatQueueElement newElement = new EnemyCombatQueueElement();
                newElement.allowPushBack = item.allowPushBack;
                newElement.direction = item.direction;
                newElement.name = item.name;
                newElement.definition = item.definition;
                newElement.sequence = item.sequence;
                newElement.cycleWithPreviousEnemy = item.cycleWithPreviousEnemy;
                localElements.Add(newElement);
            }
        });
        // The reference is kept so Exit and StopQueue can stop this coroutine.
        StartCoroutine(theUpdateRef = TheUpdate());
    }

    public bool canRiposte()
    {
        // True when the current element's sequence has a RIPOSTE reaction item.
        return currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.RIPOSTE) != null;
    }

    public bool isEnemyProtected()
    {
        // Protection counts only while the enemy is arming or attacking, and only if the armor
        // roll for the current pass through the sequence succeeded.
        return (
            currentEnemySequenceSetupProtectionActive == true &&
            (currentCombatStepType == CombatSequenceStepType.ARM || currentCombatStepType == CombatSequenceStepType.ATTACK));
    }

    public void hitCurrentEnemy()
    {
        CombatDirection dir = currentCombatQueueElement.direction;
        protect = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.PROTECTED);
        // During ARM or ATTACK a strike is blocked when protected and otherwise deals the hero's
        // attack value. A strike against an enemy already at 0 hp or below does nothing.
        if (currentCombatStepType == CombatSequenceStepType.ARM || currentCombatStepType == CombatSequenceStepType.ATTACK)
        {
            if (currentEnemyStats.hp > 0)
            {
                if (isEnemyProtected() == true)
                {
                    Protect();
                    Sound blakeHit = AudioManager.instance.getRandomSoundByCategory(currentCombatQueueElement.definitionData.hitSoundName);
                    if (blakeHit != null && dir != CombatDirection.HIT_DIRECTION && dir != CombatDirection.MENUVOICE)
                        blakeHit.playOneShot(HeroCombatSlot.slots[dir].audioSource2);
                }
                else
                {
                    currentEnemyStats.hp -= GameController.current.gameData.stats.attack;
                    GameController.current.clouds.FlashWhite();
                    // Reaching 0 or below plays DIE, otherwise HURT. Example: hp 5 and attack 3
                    // leave 2 and play HURT; a second strike leaves -1 and plays DIE.
                    if (currentEnemyStats.hp <= 0)
                    {
                        Die();
                    }
                    else
                    {
                        Hurt();
                        Sound blakeHit = AudioManager.instance.getRandomSoundByCategory(currentCombatQueueElement.definitionData.hitSoundName);
                        if (blakeHit != null && dir != CombatDirection.HIT_DIRECTION && dir != CombatDirection.MENUVOICE)
                            blakeHit.playOneShot(HeroCombatSlot.slots[dir].audioSource2);
                    }
                }
            }
        }
        else if (currentCombatStepType == CombatSequenceStepType.PUSHBACK)
        {
            // In the PUSHBACK branch damage is applied without the armor check.
            currentEnemyStats.hp -= GameController.current.gameData.stats.attack;
            GameController.current.clouds.FlashWhite();

            Debug.Log("[Enemy Combat Queue] enemy hit, hp now " + currentEnemyStats.hp);
            if (currentEnemyStats.hp <= 0)
            {
                Die();
            }
            else
            {
                string pushbackSound = currentCombatQueueElement.definitionData.hurtSoundName;
                if (dir != CombatDirection.HIT_DIRECTION && dir != CombatDirection.MENUVOICE)
                {
                    Sound blakeHit = AudioManager.instance.getRandomSoundByCategory(pushbackSound);
                    if (blakeHit != null)
                        blakeHit.playOneShot(HeroCombatSlot.slots[dir].audioSource2);
                }

                // hitCount is kept on the item in localSeq. During a PUSHBACK reaction that item
                // is the sequence's own reaction item, so the count grows across pushbacks. With
                // maxHitPushback 3, the third landing hit resets it to 0 and sends the enemy back
                // to its normal sequence through MaxedPushbackHits.
                currentSequenceItem.hitCount++;
                if (currentSequenceItem.hitCount >= currentSequenceItem.maxHitPushback)
                {
                    currentSequenceItem.hitCount = 0;
                    MaxedPushbackHits();
                }
            }
        }
        else if (currentCombatStepType == CombatSequenceStepType.WATCHFUL)
        {
            // A strike during WATCHFUL never deals damage; it triggers the riposte reaction when
            // the sequence has one.
            if (riposte != null)
                Riposte();
        }
    }

    public void PushBackCurrentEnemy()
    {
        CombatDirection dir = currentCombatQueueElement.direction;
        // Pushback works only while the enemy is attacking, and only when the sequence has a
        // PUSHBACK reaction and the element allows it. Its sound plays on audioSource rather than
        // audioSource2.
        if (currentCombatStepType == CombatSequenceStepType.ATTACK)
        {
            if (pushback != null && currentCombatQueueElement.allowPushBack == true)
            {
                PushBack();

                Sound blakePushBack = AudioManager.instance.getRandomSoundByCategory(currentCombatQueueElement.definitionData.pushbackSoundName);
                if (blakePushBack != null && dir != CombatDirection.HIT_DIRECTION && dir != CombatDirection.MENUVOICE)
                    blakePushBack.playOneShot(HeroCombatSlot.slots[dir].audioSource);
            }
        }
    }

    protected void setupCurrentQueueElement(bool copyStats = true)
    {
        // Past the last element nothing is set up; TheUpdate detects the end itself from
        // currentQueueItemIndex.
        if (currentQueueItemIndex > localElements.Count - 1)
            return;
        EnemyCombatQueueElement item = localElements[currentQueueItemIndex];
        // A new copy is made each time, so the per-run element is separate from the entry in
        // localElements, and definitionData is rebuilt from the definition.
        currentCombatQueueElement = new EnemyCombatQueueElement();
        currentCombatQueueElement.copyFrom(item);
        currentCombatQueueElement.setDefinitionData();
        currentCombatDirection = currentCombatQueueElement.direction;
        // copyStats false keeps the current EnemyStats, so hp lost to earlier strikes stays lost
        // across reaction rebuilds.
        if (copyStats)
        {
            currentEnemyStats = new EnemyStats();
            currentEnemyStats.copyFrom(currentCombatQueueElement.definitionData.stats);
        }

        Debug.Log("[EnemyCombatQueue] Enemy " + currentCombatQueueElement.definitionData.enemyName + " " + currentQueueItemIndex);

        hurt = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.HURT);
        die = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.DIE);
        pushback = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.PUSHBACK);
        riposte = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.RIPOSTE);
        protect = currentCombatQueueElement.sequence.getReactionByStepType(CombatSequenceStepType.PROTECTED);

        // A requested reaction replaces localSeq's contents with that one reaction item, taken
        // from the sequence itself. Clear assumes localSeq was created by an earlier normal setup.
        if (setupReaction != CombatSequenceStepType.NONE)
        {
            localSeq.Clear();
            resetOnEnd = true;
            switch (setupReaction)
            {
                case CombatSequenceStepType.PROTECTED:
                    localSeq.Add(protect);
                    break;
                case CombatSequenceStepType.HURT:
                    localSeq.Add(hurt);
                    break;
                case CombatSequenceStepType.PUSHBACK:
                    localSeq.Add(pushback);
                    break;
                case CombatSequenceStepType.DIE:
                    localSeq.Add(die);
                    break;
                case CombatSequenceStepType.RIPOSTE:
                    localSeq.Add(riposte);
                    break;
            }
        }
        else
        {
            localSeq = new List<EnemyCombatSequenceItem>();
            // Each step is added repeat + 1 times, as the elements are in StartQueue. The copies
            // keep the default ACTION stepCategory, so their sounds go to the slot's audioSource1.
            item.sequence.activeCombatSequenceList.ForEach(i =>
            {
                for (int rep = -1; rep < i.repeat; rep++)
                {
                    EnemyCombatSequenceItem newItem = new EnemyCombatSequenceItem();
                    newItem.step = i.step;
                    newItem.stepName = i.stepName;
                    newItem.repeat = i.repeat;
                    newItem.stopAllSounds = i.stopAllSounds;
                    newItem.durationFromSound = i.durationFromSound;
                    newItem.duration = i.duration;
                    newItem.combo = i.combo;
                    newItem.dontPlaySound = i.dontPlaySound;
                    newItem.delay = i.delay;
                    newItem.currentPlayCount = i.currentPlayCount;
                    newItem.sound = i.sound;
                    newItem.noDirectionForSound = i.noDirectionForSound;
                    newItem.stepDelay = i.stepDelay;
                    newItem.hitCount = i.hitCount;
                    newItem.maxHitPushback = i.maxHitPushback;
                    localSeq.Add(newItem);
                }
            });

            // Random.Range with int bounds returns 0 to 99, so armor works as a percentage: armor
            // 30 protects when the roll is 0 to 29, a 30 percent chance. Without a PROTECTED
            // reaction the enemy is never protected. The roll is repeated on each normal setup.
            float randomArmorNumber = Random.Range(0, 100);
            if (randomArmorNumber < (currentEnemyStats.armor) && protect != null)
            {
                currentEnemySequenceSetupProtectionActive = true;
            }
            else
                currentEnemySequenceSetupProtectionActive = false;
        }
    }

    void PlaySoundOnSlot(Sound s, HeroCombatSlot slot,CombatSequenceStepCategory stepCategory)
    {
        // ACTION steps use the slot's audioSource1 and REACTION steps its audioSource2.
        AudioSource currentAudioSource = null;
        switch(stepCategory){
            case CombatSequenceStepCategory.ACTION:
                currentAudioSource = slot.audioSource1;
                break;
            case CombatSequenceStepCategory.REACTION:
                currentAudioSource = slot.audioSource2;
                break;
        }
        s.playOneShot(currentAudioSource);
    }

    IEnumerator TheUpdate()
    {
        if (onStart != null)
            onStart();

        // The inner loop only leaves through its break once every element has been used.
        // onComplete is therefore raised after a DIE or CYCLE moves the index past the last
        // element.
        bool combatDone = false;
        currentQueueItemIndex = 0;
        while (combatDone == false)
        {
            setupCurrentQueueElement();
            bool nextSequenceItem = true;
            bool playedOnce = false;
            do
            {
                isStepDelayDone = false;
                currentCombatStepType = CombatSequenceStepType.NONE;
                if (currentQueueItemIndex > localElements.Count - 1)
                {
                    combatDone = true;
                    break;
                }

                // Either a reaction was requested or a reaction step just ended, so localSeq is
                // rebuilt. When hp has dropped to 0 or below, stats are copied again while the DIE
                // reaction is set up.
                if (currentSequenceItemContinue == true)
                {
                    if (currentEnemyStats.hp <= 0)
                        setupCurrentQueueElement(true);//next!
                    else
                        setupCurrentQueueElement(false);
                    setupReaction = CombatSequenceStepType.NONE;
                    currentSequenceItemContinue = false;
                }

                currentSequenceItem = localSeq[currentSequenceItemIndex];
                currentCombatStepType = currentSequenceItem.step;
                // A RIPOSTE counts as the intro having played. From then on INTRO steps are
                // skipped without waiting, so a looping sequence plays its intro only on its first
                // pass.
                if (currentSequenceItem.step == CombatSequenceStepType.RIPOSTE)
                {
                    playedOnce = true;
                }

                if (playedOnce == true && currentSequenceItem.step == CombatSequenceStepType.INTRO)
                {
                    currentSequenceItemIndex++;
                    if (currentSequenceItemIndex > localSeq.Count - 1)
                        currentSequenceItemIndex = 0;
                }
                else if (nextSetupRemoveWatchful == true && currentSequenceItem.step == CombatSequenceStepType.WATCHFUL)
                {
                    // The WATCHFUL skip after a combo riposte happens once, since both flags are
                    // cleared here.
                    watchfulIsCombo = false;
                    nextSetupRemoveWatchful = false;

                    currentSequenceItemIndex++;
                    if (currentSequenceItemIndex > localSeq.Count - 1)
                        currentSequenceItemIndex = 0;
                }
                else
                {
                    string soundName = getSoundNameByStepType();
                    Sound stepSound = null;
                    if (soundName != string.Empty)
                    {
                        if (currentCombatQueueElement.direction != CombatDirection.HIT_DIRECTION)
                        {
                            stepSound = AudioManager.instance.getRandomSoundByCategory(soundName);
                        }
                    }

                    // A positive stepDelay in the sound's description overrides the item's own.
                    float stepDelay = currentSequenceItem.stepDelay;

                    if (stepSound != null && stepSound.description.stepDelay > 0)
                    {
                        stepDelay = stepSound.description.stepDelay;
                    }

                    if (currentSequenceItem.step == CombatSequenceStepType.ARM || currentSequenceItem.step == CombatSequenceStepType.WATCHFUL)
                    {
                        // Runs alongside the waits below; it only sets isStepDelayDone and cannot
                        // be interrupted.
                        StartCoroutine(WaitForSecondsStepActivation(stepDelay));
                    }

                    // A strike that interrupts this wait makes continue jump to the loop
                    // condition. The step then plays no sound and deals no damage, and the next
                    // pass sets up the reaction.
                    yield return StartCoroutine(WaitForSecondsKillable(currentSequenceItem.delay));
                    if (currentSequenceItemContinue == true)
                        continue;

                    // Slot lookups are skipped for HIT_DIRECTION and MENUVOICE, as in HitCurrentEnemy.
                    bool hasSlot = currentCombatQueueElement.direction != CombatDirection.HIT_DIRECTION && currentCombatQueueElement.direction != CombatDirection.MENUVOICE;
                    if (currentSequenceItem.stopAllSounds == true && hasSlot)
                    {
                        HeroCombatSlot.slots[currentCombatQueueElement.direction].audioSource1.Stop();
                        HeroCombatSlot.slots[currentCombatQueueElement.direction].audioSource2.Stop();
                    }

                    // A reaction stops the enemy's action sound on its slot before it plays its
                    // own sound.
                    if (currentSequenceItem.stepCategory == CombatSequenceStepCategory.REACTION && hasSlot)
                        HeroCombatSlot.slots[currentCombatQueueElement.direction].audioSource1.Stop();


                    if (currentSequenceItem.dontPlaySound == false && stepSound != null)
                    {

                        // MENUVOICE elements play on the game's SFX source, noDirectionForSound
                        // steps on the hero's source, and everything else on the slot for its
                        // direction.
                        if (currentSequenceItem.noDirectionForSound == false)
                        {
                            if (currentCombatQueueElement.direction == CombatDirection.MENUVOICE)
                            {
                                stepSound.playOneShot(GameController.current.audioSFX);
                            }
                            else
                            {
                                PlaySoundOnSlot(stepSound, HeroCombatSlot.slots[currentCombatQueueElement.direction], currentSequenceItem.stepCategory);
                            }
                        }
                        else
                            stepSound.playOneShot(Hero.current.audioSource);
                    }

                    // Example: with durationFromSound and a sound whose forcedDuration is 1.5, an
                    // ARM or WATCHFUL step lasts 1.5 seconds, and WATCHFUL also cuts audioSource1
                    // afterwards. Other steps with durationFromSound last the clip's length.
                    // Without a sound, the item's duration is used.
                    float seqDuration = currentSequenceItem.duration;
                    bool forceCut = false;
                    if (stepSound != null && stepSound.audioClip != null && currentSequenceItem.durationFromSound == true)
                    {
                        if (stepSound.description.forcedDuration > 0 && (currentSequenceItem.step == CombatSequenceStepType.ARM || currentSequenceItem.step == CombatSequenceStepType.WATCHFUL))
                        {
                            seqDuration = stepSound.description.forcedDuration;
                            if (currentSequenceItem.step == CombatSequenceStepType.WATCHFUL)
                                forceCut = true;
                        }
                        else
                        {
                            seqDuration = stepSound.audioClip.length;
                        }
                    }

                    yield return StartCoroutine(WaitForSecondsKillable(seqDuration));
                    if (forceCut == true && hasSlot)
                    {
                        HeroCombatSlot.slots[currentCombatQueueElement.direction].audioSource1.Stop();
                    }
                    // A combo WATCHFUL lets a later RIPOSTE mark the next WATCHFUL for skipping.
                    if (currentSequenceItem.step == CombatSequenceStepType.WATCHFUL && currentSequenceItem.combo == true)
                    {
                        nextSetupRemoveWatchful = false;
                        watchfulIsCombo = true;
                    }
                    if (currentSequenceItemContinue == true)
                        continue;

                    // An ATTACK or RIPOSTE hurts the hero only if it ran its whole delay and
                    // duration without being interrupted.
                    if (currentSequenceItem.step == CombatSequenceStepType.ATTACK || currentSequenceItem.step == CombatSequenceStepType.RIPOSTE)
                    {
                        Hero.current.ReceiveHit(currentEnemyStats);
                    }
                    if (currentSequenceItem.step == CombatSequenceStepType.INTRO)
                        playedOnce = true;

                    // The index wraps, so the normal sequence loops until a DIE or CYCLE moves on.
                    // A single-item reaction list wraps back to 0.
                    currentSequenceItemIndex++;
                    if (currentSequenceItemIndex > localSeq.Count - 1)
                        currentSequenceItemIndex = 0;

                    // DIE moves on to the next element with fresh stats, and playedOnce is reset
                    // so that enemy's INTRO plays.
                    if (currentCombatStepType == CombatSequenceStepType.DIE)
                    {
                        currentQueueItemIndex++;
                        setupCurrentQueueElement();
                        playedOnce = false;
                    }
                    else if (currentCombatStepType == CombatSequenceStepType.CYCLE)
                    {

                        // CYCLE sends the current enemy to the end of the line and pulls along any
                        // following elements flagged cycleWithPreviousEnemy. Example: in [A,
                        // B(flagged), C], A cycling gives [A, B, C, A, B], and C is set up next.
                        currentQueueItemIndex++;
                        localElements.Add(currentCombatQueueElement);

                        while (localElements[currentQueueItemIndex].cycleWithPreviousEnemy == true && currentQueueItemIndex < localElements.Count - 1)
                        {
                            localElements.Add(localElements[currentQueueItemIndex]);
                            currentQueueItemIndex++;
                        }
                        setupCurrentQueueElement();
                        playedOnce = false;
                    }
                    else if (currentCombatStepType == CombatSequenceStepType.PROTECTED ||
                        currentCombatStepType == CombatSequenceStepType.HURT ||
                        currentCombatStepType == CombatSequenceStepType.PUSHBACK ||
                        currentCombatStepType == CombatSequenceStepType.RIPOSTE)
                    {
                        // After a reaction step, the normal sequence is rebuilt with the current
                        // hp and a new armor roll, starting again at index 0. A riposte that
                        // followed a combo WATCHFUL marks the next WATCHFUL to be skipped.
                        currentSequenceItemContinue = true;
                        setupCurrentQueueElement(false);
                        if (currentSequenceItem.step == CombatSequenceStepType.RIPOSTE && watchfulIsCombo == true)
                            nextSetupRemoveWatchful = true;
                    }
                    else
                    {
                        // An ordinary step ended; NONE stops strikes from acting on the finished
                        // step.
                        currentCombatStepType = CombatSequenceStepType.NONE;
                    }
                }
            }
            while (nextSequenceItem);

            yield return null;
        }

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Set by InterruptSequenceItem to end the running WaitForSecondsKillable; each new wait clears
    /// it first.
    /// </summary>
    protected bool WaitForSecondsKillableKILL = false;

    protected void InterruptSequenceItem()
    {
        WaitForSecondsKillableKILL = true;
    }

    /// <summary>
    /// Each reaction method interrupts the current wait, resets the step index and asks TheUpdate
    /// to rebuild localSeq around the named reaction on its next pass.
    /// </summary>
    protected void Protect()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.PROTECTED;
    }

    protected void Hurt()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.HURT;
    }

    protected void PushBack()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.PUSHBACK;
    }

    /// <summary>
    /// Returns to the normal sequence rather than to a reaction, because setupReaction NONE makes
    /// the next setup rebuild the full step list.
    /// </summary>
    protected void MaxedPushbackHits()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.NONE;
    }

    protected void Riposte()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.RIPOSTE;
    }

    /// <summary>
    /// Public way to request the RIPOSTE reaction; it does the same as Riposte.
    /// </summary>
    public void RiposteAgainstPushback()
    {
        InterruptSequenceItem();
        currentSequenceItemIndex = 0;
        currentSequenceItemContinue = true;
        setupReaction = CombatSequenceStepType.RIPOSTE;
    }

    /// <summary>
    /// Hurt supplies the interrupt and the index reset, and the reaction is then replaced by DIE.
    /// </summary>
    protected void Die()
    {
        Hurt();
        setupReaction = CombatSequenceStepType.DIE;
    }

    IEnumerator WaitForSecondsKillable(float duration = 0f)
    {
        WaitForSecondsKillableKILL = false;
        float startTime = Time.time;
        // Because of the <= comparison, a duration of 0 still waits one frame: the first check
        // sees 0 <= 0 and yields, and the next frame's check exits. A kill is noticed within a
        // frame.
        while (Time.time - startTime <= duration)
        {
            if (WaitForSecondsKillableKILL == false)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Not interruptible; isStepDelayDone becomes true once the duration has passed.
    /// </summary>
    IEnumerator WaitForSecondsStepActivation(float duration = 0f)
    {
        float startTime = Time.time;
        while (Time.time - startTime <= duration)
        {
            yield return null;
        }
        isStepDelayDone = true;
    }

    protected string getSoundNameByStepType()
    {
        string ret = string.Empty;
        // Maps the step to a sound category from the enemy's definition. CYCLE reuses the death
        // sound and SOUND uses the item's own sound; other steps get the empty string, so no sound
        // is looked up.
        switch (currentSequenceItem.step)
        {
            case CombatSequenceStepType.WATCHFUL:
                ret = currentCombatQueueElement.definitionData.watchfulSoundName;
                break;
            case CombatSequenceStepType.ARM:
                ret = currentCombatQueueElement.definitionData.armSoundName;
                break;
            case CombatSequenceStepType.ATTACK:
                ret = currentCombatQueueElement.definitionData.attackSoundName;
                break;
            case CombatSequenceStepType.DIE:
                ret = currentCombatQueueElement.definitionData.deathSoundName;
                break;
            case CombatSequenceStepType.PROTECTED:
                ret = currentCombatQueueElement.definitionData.protectedSoundName;
                break;
            case CombatSequenceStepType.RIPOSTE:
                ret = currentCombatQueueElement.definitionData.riposteSoundName;
                break;
            case CombatSequenceStepType.HURT:
                ret = currentCombatQueueElement.definitionData.hurtSoundName;
                break;
            case CombatSequenceStepType.INTRO:
                ret = currentCombatQueueElement.definitionData.introSoundName;
                break;
            case CombatSequenceStepType.SOUND:
                ret = currentSequenceItem.sound;
                break;
            case CombatSequenceStepType.PUSHBACK:
                ret = currentCombatQueueElement.definitionData.pushbackSoundName;
                break;
            case CombatSequenceStepType.CYCLE:
                ret = currentCombatQueueElement.definitionData.deathSoundName;
                break;
        }
        return ret;
    }

    public void StopQueue()
    {
        // Stops TheUpdate without raising onComplete and always clears current, like Exit with
        // nullify true.
        StopCoroutine(theUpdateRef);
        current = null;
    }
}
