/*
 * Runs the end-of-fight screen in two message-driven steps: PrepareScreen fills in loot, party
 * slots, title text and the base cogni and experience, and ShowRanking shows one to three gems
 * from the objectives list. Confirming the rank prompt calls ShowVictory, which applies the quest
 * or battle rewards and starts GiveRewardsRoutine. That routine counts the totals up on screen,
 * then adds each successful objective's bonus. SnapInRewards ends the count either when the
 * routine finishes or when the player skips, and it hands the experience to the party. HideScreen
 * then closes the screen, may show the learn-skill screen, and runs the stored continue events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VictoryScreen : ScreenBase
{
    #region INSPECTOR VARIABLES
    /// <summary>
    /// ShowRanking replaces this with the Objectives.objectives list by reference, so the RemoveAt
    /// and Clear calls below empty that same shared list.
    /// </summary>
    [SerializeField] private List<Objective> objectives = new List<Objective>();
    [SerializeField] private AudioClip unlockClip;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button retryButton;
    [SerializeField] private Button rankContinueButton;
    [SerializeField] private Transform lootContainer;
    [SerializeField] private TextLocalizer rankTextLocalizer;
    [SerializeField] private TextLocalizer continueButtonLocalizer;
    [SerializeField] private TextMeshProUGUI cogniEarnedText;
    [SerializeField] private TextMeshProUGUI experienceEarnedText;
    [SerializeField] private GameObject tomeAvailable;
    [SerializeField] private GameObject objectiveComplete;
    [SerializeField] private GameObject cogniCountedParticleObj;
    [SerializeField] private GameObject experienceCountedParticleObj;
    [SerializeField] private GameObject rankParticleObject;
    [SerializeField] private GameObject cogniEarnedGroup;
    [SerializeField] private AudioClip victoryClip;
    [SerializeField] private AudioClip experienceCountedAudioClip;
    [SerializeField] private AudioClip cogniCountedAudioClip;
    [SerializeField] private AudioClip countingLoopAudioClip;
    /// <summary>
    /// Slot i shows party unit i; AddExperienceToUnits indexes these slots by party index, so there
    /// must be at least as many slots as active units.
    /// </summary>
    [SerializeField] private List<VictoryUnitSlot> unitSlots = new List<VictoryUnitSlot>(4);
    [SerializeField] private LearnSkillScreen learnSkillScreen;
    /// <summary>
    /// Paired by index with particleSystems; ShowRanking walks rankingGems.Length entries of both
    /// arrays, so particleSystems must be at least as long.
    /// </summary>
    [SerializeField] private GameObject[] rankingGems;
    [SerializeField] private ParticleSystem[] particleSystems;
    [SerializeField] private TextMeshProUGUI[] titleTexts;
    #endregion

    #region HASHES
    private int hash_Rank = Animator.StringToHash("Rank");
    private int hash_ExtraObjective = Animator.StringToHash("ExtraObjective");
    private int hash_Victory = Animator.StringToHash("Victory");
    private int hash_Hide = Animator.StringToHash("Hide");
    private int hash_RankTextPopUp = Animator.StringToHash("RankTextPopUp");
    #endregion

    #region COMPONENTS
    private Animator anim;
    private AudioSource countingSound;
    #endregion

    #region NON-SERIALIZED FIELDS
    public static VictoryScreen Instance;
    private EventCollection continueEvents;
    /// <summary>
    /// Non-null only for quests; ShowVictory uses it to choose between quest inventory rewards and
    /// battle rewards.
    /// </summary>
    private Rewards questReport;
    /// <summary>
    /// cogniEarned and experienceEarned are the totals shown on screen. experienceToGive is the
    /// amount SnapInRewards grants each unit. All three start from the report and grow by each
    /// successful objective's values.
    /// </summary>
    private int cogniEarned;
    private int experienceEarned;
    private int experienceToGive;
    /// <summary>
    /// Set by RankRoutine to false when any objective failed; ShowVictory then cancels the
    /// perfect-score achievement.
    /// </summary>
    private bool perfectRank;
    /// <summary>
    /// True while GiveRewardsRoutine is running; ContinueClick reads it to decide between skipping
    /// the count and hiding the screen.
    /// </summary>
    private bool givingRewards;
    /// <summary>
    /// Set when a level-up reaches an even level; HideScreen consumes it to show learnSkillScreen
    /// before the continue events.
    /// </summary>
    private bool hasSkillUnlocked;
    /// <summary>
    /// True while that counter is still climbing, so a skip through SnapInRewards plays the
    /// completion effect only for counters that had not finished.
    /// </summary>
    private bool canPlayCogniClip;
    private bool canPlayExperienceClip;
    #endregion

    #region INITIALIZATION
    protected override void AwakeInitialization()
    {
        Instance = this;
        anim = GetComponent<Animator>();
        continueButton.onClick.AddListener(ContinueClick);
        retryButton.onClick.AddListener(RetryClick);
        rankContinueButton.onClick.AddListener(RankContinueClick);
        // Both handlers are removed again in OnDestroy so the messenger keeps no reference to a
        // destroyed screen.
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ShowVictoryScreen, ShowRanking);
        AbstractMessenger<SystemMessages>.AddHandler<Rewards, EventCollection, bool>(SystemMessages.PrepareVictoryScreen, PrepareScreen);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ShowVictoryScreen, ShowRanking);
        AbstractMessenger<SystemMessages>.RemoveHandler<Rewards, EventCollection, bool>(SystemMessages.PrepareVictoryScreen, PrepareScreen);
	}
	protected override void OnWillLoadGame()
	{
        // Stops any running count first, so a coroutine cannot write to the fields after they are
        // reset below.
        StopAllCoroutines();
        // Empties the list object itself, which after ShowRanking is the shared
        // Objectives.objectives list.
        objectives.Clear();
        cogniEarned = 0;
        experienceEarned = 0;
        hasSkillUnlocked = false;
        continueEvents = null;
        givingRewards = false;
        canPlayCogniClip = false;
        canPlayExperienceClip = false;
		base.OnWillLoadGame();
	}
    #endregion

    #region TERMINATION
    public override bool Close()
    {
        // Undoes the Unpausable state that ShowRanking adds.
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.RemoveGameState, GameState.Unpausable);
        return base.Close();
    }
    #endregion

    #region SCREEN FUNCTIONS
    public void ShowRanking()
    {
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.AddGameState, GameState.Unpausable);
        perfectRank = true;
        hasSkillUnlocked = false;
        cogniCountedParticleObj.SetActive(false);
        experienceCountedParticleObj.SetActive(false);
        continueButton.interactable = false;
        tomeAvailable.SetActive(false);
        objectiveComplete.SetActive(false);
        // Nothing is preselected until RankRoutine selects the rank continue button.
        firstSelected = null;
        objectives = Objectives.objectives;
        Show();
        // Hides every gem and silences its paired particle system so RankRoutine can reveal them
        // one by one.
        for (int i = 0; i < rankingGems.Length; i++)
        {
            var emission = particleSystems[i].emission;
            emission.enabled = false;
            rankingGems[i].SetActive(false);
        }
        StartCoroutine(anim.PlayAndExecute(hash_Rank, () =>
        {
            StartCoroutine(RankRoutine());
        }));
        AbstractMessenger<AudioMessages>.Broadcast<AudioClip, bool>(AudioMessages.PlayMusic, victoryClip, true);
    }
    /// <summary>
    /// Reached only through the rank continue confirmation; rewards are applied here, before the
    /// counting animation starts.
    /// </summary>
    public void ShowVictory()
    {
        if (!perfectRank)
        {
            AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CancelPerfectScore);
        }
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var emission = particleSystems[i].emission;
            emission.enabled = false;
        }
        if (questReport != null)
        {
            questReport.ApplyInventoryRewards();
        }
        else
        {
            BattleManager.Instance.ApplyBattleRewards();
        }
        GameManager.EventSystem.SetSelectedGameObject(null);
        // The continue button becomes usable only after the Victory animation; its first press
        // skips the count.
        StartCoroutine(anim.PlayAndExecute(hash_Victory, () =>
        {
            StartCoroutine(GiveRewardsRoutine());
            firstSelected = continueButton.gameObject;
            continueButton.interactable = true;
        }));
    }
    private void PrepareScreen(Rewards report, EventCollection events, bool isQuest)
    {
        // The button reads SKIP while counting; SnapInRewards switches it to CONTINUE.
        continueButtonLocalizer.SetKey("UI/SKIP");
        cogniEarnedGroup.SetActive(GameManager.CogniEnabled);
        continueEvents = events;
        questReport = isQuest ? report : null;
        experienceEarned = report.experience;
        experienceToGive = report.experience;
        cogniEarned = report.cogni;
        cogniEarnedText.text = "0";
        experienceEarnedText.text = "0";
        if (isQuest)
        {
            objectives.Clear();
        }
        for (int i = 0; i < titleTexts.Length; i++)
        {
            string key = isQuest ? "UI/QUESTCOMPLETED" : "UI/VICTORY";
            string text = LocalizationManager.GetString(key);
            titleTexts[i].text = text;
        }
        // Unity defers Destroy to the end of the frame, so childCount and GetChild(i) stay stable
        // during this loop while the old loot is cleared.
        for (int i = 0; i < lootContainer.childCount; i++)
        {
            Destroy(lootContainer.GetChild(i).gameObject);
        }
        foreach (ItemReward reward in report.itemRewards)
        {
            Instantiate(ResourcesLibrary.Instance.itemButtonTemplate, lootContainer).SetItemReward(reward);
        }
        if (!GameManager.IsHardMode)
        {
            PartyManager.Instance.HealParty();
        }
        List<Unit> partyUnits = PartyManager.Instance.activeUnits;
        // Slots beyond the party size are hidden.
        for (int i = 0; i < unitSlots.Count; i++)
        {
            if (i < partyUnits.Count)
            {
                Unit unit = partyUnits[i];
		        unitSlots[i].gameObject.SetActive(true);
		        unitSlots[i].SetUnit(unit);
	        }
	        else
	        {
                unitSlots[i].gameObject.SetActive(false);
	        }
        }
    }
    public void HideScreen()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            var emission = particleSystems[i].emission;
            emission.enabled = false;
        }
        // Continue events run only after the Hide animation. If a skill was unlocked, they wait
        // until the learn-skill screen reports back, and music stops just before them in both
        // branches.
        StartCoroutine(anim.PlayAndExecute(hash_Hide, () =>
        {
            unitSlots.ForEach(slot => slot.DisableParticle());
            Close();
            if (hasSkillUnlocked)
            {
                hasSkillUnlocked = false;
                learnSkillScreen.Show(() =>
                {
                    AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
                    continueEvents?.Execute();
                });
            }
            else
            {
                AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
                continueEvents?.Execute();
            }
        }));
    }
    private void ContinueClick()
    {
        // First press while counting: grant everything at once and stop the routine, so it cannot
        // add objectives or experience a second time. The next press hides the screen.
        if (givingRewards)
        {
            givingRewards = false;
            SnapInRewards();
            StopAllCoroutines();
        }
        else
        {
            HideScreen();
        }
    }
    private void RankContinueClick()
    {
        // Leaving the rank view goes through a confirmation; accepting calls ShowVictory.
        MessagePopup.Instance.ShowConfirmationMessage("UI/CONTINUEBATTLEWARNING".Localized(),
            DCString.ConfirmKey.Localized(),
            DCString.CancelKey.Localized(),
            () => ShowVictory());
    }
    private void RetryClick()
    {
        // On confirm, the screen closes and a battle restart is broadcast.
        MessagePopup.Instance.ShowConfirmationMessage("UI/RETRYBATTLEWARNING".Localized(),
            DCString.ConfirmKey.Localized(),
            DCString.CancelKey.Localized(),
            () =>
            {
                Close();
                AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.RestartBattle);
            });
    }
    /// <summary>
    /// Drains any objectives not yet counted, shows final totals and grants experienceToGive to
    /// each active unit. Example: a report with 100 experience and two uncounted successful
    /// objectives worth 20 each gives every unit 140. At the routine's natural end the list is
    /// already empty and both flags are false, so only the text, the button label and the
    /// experience grant apply.
    /// </summary>
    private void SnapInRewards()
    {
        countingSound?.Stop();
        while (objectives.Count > 0)
        {
            Objective objective = objectives[0];
            if (objective.successful)
            {
                cogniEarned += objective.cogni;
                experienceEarned += objective.experience;
                experienceToGive += objective.experience;
                objectiveComplete.SetActive(true);
                anim.SetTriggerInstant(hash_ExtraObjective);
                Inventory.Instance.Cogni += objective.cogni;
            }
            objectives.RemoveAt(0);
        }
        if (canPlayCogniClip)
        {
            cogniCountedParticleObj.SetActive(true);
            AudioManager.PlayClip(cogniCountedAudioClip);
        }
        if (canPlayExperienceClip)
        {
            experienceCountedParticleObj.SetActive(true);
            AudioManager.PlayClip(experienceCountedAudioClip);
        }
        cogniEarnedText.text = cogniEarned.ToString();
        experienceEarnedText.text = experienceEarned.ToString();
        continueButtonLocalizer.SetKey("UI/CONTINUE");
        List<Unit> partyUnits = PartyManager.Instance.activeUnits;
	    AddExperienceToUnits(partyUnits, experienceToGive);
    }
    #endregion

    #region COROUTINES
    /// <summary>
    /// Stars: 1 by default, 2 if any objective succeeded, 3 if none failed. Example: 2 of 3
    /// succeeded gives 2 stars, perfectRank false and the text "2/3". All failed gives 1 star. An
    /// empty list has no failures, so it gives 3 stars.
    /// </summary>
    private IEnumerator RankRoutine()
    {
        int starsToShow = 1;
        perfectRank = true;
        if (objectives.Find(obj => obj.successful) != null)
        {
            starsToShow = 2;
        }
        if (objectives.Find(obj => !obj.successful) != null)
        {
            perfectRank = false;
        }
        else
        {
            starsToShow = 3;
        }
        int gemIndex = 0;
        for (int i = 0; i < starsToShow; i++)
        {
            AudioManager.PlayClip(unlockClip);
            Instantiate(rankParticleObject, rankingGems[gemIndex].transform.position, rankParticleObject.transform.rotation);
            // gemIndex always equals i, so each gem lights the particle system with the same
            // index.
            var emission = particleSystems[i].emission;
            emission.enabled = true;
            rankingGems[gemIndex].SetActive(true);
            gemIndex++;
            yield return YieldReturns.quarterSecond;
        }
        yield return YieldReturns.halfSecond;
        if (starsToShow == 3)
        {
            rankTextLocalizer.SetKey("UI/ALLOBJECTIVESCOMPLETED");
        }
        else
        {
            int successfulObjectives = objectives.FindAll(obj => obj.successful).Count;
            rankTextLocalizer.SetText("UI/NUMBEREDOBJECTIVESCOMPLETED".Localized().Replace("[VALUE]", $"{successfulObjectives}/{objectives.Count}"));
        }
        StartCoroutine(anim.PlayAndExecute(hash_RankTextPopUp, 3, () =>
        {
            firstSelected = rankContinueButton.gameObject;
            GameManager.EventSystem.SetSelectedGameObject(rankContinueButton.gameObject);
        }));
    }
    /// <summary>
    /// Counts both totals up over about 3.5 seconds: each frame adds total / 3.5 times deltaTime.
    /// For example, 70 cogni rises at 20 per second. The loop is bounded by the counting sound
    /// playing, not by the counters, so the exact totals are written afterwards.
    /// </summary>
    private IEnumerator GiveRewardsRoutine()
    {
        givingRewards = true;
        GameManager.EventSystem.SetSelectedGameObject(continueButton.gameObject);
        float cogniDisplayed = 0;
        float experienceDisplayed = 0;
        yield return YieldReturns.quarterSecond;
        cogniCountedParticleObj.SetActive(false);
        experienceCountedParticleObj.SetActive(false);
        // cogniDisplayed is still 0 here, so each flag is simply whether that total is positive.
        canPlayCogniClip = (cogniEarned > 0 && cogniEarned != cogniDisplayed);
        canPlayExperienceClip = (experienceEarned > 0 && experienceDisplayed != experienceEarned);
        countingSound = AudioManager.PlayClip(countingLoopAudioClip);
        float secondsPerPoint = 0.01f;
        float cogniPerSecond = cogniEarned / 3.5f;
        float experiencePerSecond = experienceEarned / 3.5f;
        yield return new WaitForSeconds(secondsPerPoint);
        while (countingSound.isPlaying)
        {
            if (canPlayCogniClip)
            {
                cogniDisplayed += cogniPerSecond * Time.deltaTime;
                if (cogniDisplayed >= cogniEarned)
                {
                    canPlayCogniClip = false;
                    cogniDisplayed = cogniEarned;
                    cogniCountedParticleObj.SetActive(true);
                    AudioManager.PlayClip(cogniCountedAudioClip);
                }
            }
            if (canPlayExperienceClip)
            {
                experienceDisplayed += experiencePerSecond * Time.deltaTime;
                if (experienceDisplayed >= experienceEarned)
                {
                    canPlayExperienceClip = false;
                    experienceDisplayed = experienceEarned;
                    experienceCountedParticleObj.SetActive(true);
                    AudioManager.PlayClip(experienceCountedAudioClip);
                }
            }
            cogniEarnedText.text = Mathf.RoundToInt(cogniDisplayed).ToString();
            experienceEarnedText.text = Mathf.RoundToInt(experienceDisplayed).ToString();
            yield return null;
        }
        // Writes exact totals even if the sound ended before a counter reached its target.
        cogniEarnedText.text = Mathf.RoundToInt(cogniEarned).ToString();
        experienceEarnedText.text = Mathf.RoundToInt(experienceEarned).ToString();
        countingSound.Stop();
        yield return YieldReturns.halfSecond;
        // Each successful objective adds its bonus with effects, one per second. It is removed
        // before being applied, so a skip through SnapInRewards never counts it twice.
        while (objectives.Count > 0)
        {
            Objective objective = objectives[0];
            objectives.RemoveAt(0);
            if (objective.successful)
            {
                cogniCountedParticleObj.SetActive(false);
                experienceCountedParticleObj.SetActive(false);
                objectiveComplete.SetActive(true);
                anim.SetTriggerInstant(hash_ExtraObjective);
                cogniEarned += objective.cogni;
                cogniDisplayed += objective.cogni;
                experienceEarned += objective.experience;
                experienceToGive += objective.experience;
                experienceDisplayed += objective.experience;
                cogniEarnedText.text = cogniEarned.ToString();
                experienceEarnedText.text = experienceEarned.ToString();
                cogniCountedParticleObj.SetActive(objective.cogni > 0);
                experienceCountedParticleObj.SetActive(objective.experience > 0);
                Inventory.Instance.Cogni += objective.cogni;
                if (cogniCountedParticleObj.activeSelf)
                {
                    AudioManager.PlayClip(cogniCountedAudioClip);
                }
                if (experienceCountedParticleObj.activeSelf)
                {
                    AudioManager.PlayClip(experienceCountedAudioClip);
                }
                yield return YieldReturns.oneSecond;
            }
        }
        // Cleared so the closing SnapInRewards does not replay the completion effects.
        canPlayCogniClip = false;
        canPlayExperienceClip = false;
        SnapInRewards();
        givingRewards = false;
    }
    #endregion

    #region AUXILIARY METHODS
    /// <summary>
    /// Units at or above ExperienceTable.MaxLevel still gain exp, but their slot is not updated. A
    /// level-up plays the effect once, then levels repeatedly while exp still meets nextLevelExp.
    /// </summary>
    private void AddExperienceToUnits(List<Unit> partyUnits, int amount)
    {
        for (int i = 0; i < partyUnits.Count; ++i)
        {
            Unit unit = partyUnits[i];
            unit.exp += amount;
            if (unit.level < ExperienceTable.MaxLevel)
            {
                if (unit.exp >= unit.nextLevelExp)
                {
                    unitSlots[i].PlayLevelUp();
                    while (unit.exp >= unit.nextLevelExp)
                    {
						// The skill flag is set when the level about to be reached is even.
						// Example: levelling from 3 to 4 queues a skill, but levelling from 4 to 5
						// does not.
						if ((unit.level + 1) % 2 == 0)
						{
							hasSkillUnlocked = true;
                            unitSlots[i].QueueSkillUnlocked();
						}
                        unit.LevelUp();
                        unitSlots[i].SetUnit(unit);
                    }
                }
                else
                {
                    unitSlots[i].UpdateExperience(unit);
                }
            }
		}
    }
    #endregion
}
