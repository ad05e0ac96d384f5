/*
 * Steps through the active party one unit at a time. For each unit flagged newSkillUnlocked, it
 * shows up to two skills the unit now qualifies for, and the player learns one through a
 * confirmation popup. Show starts this chain, or calls OnComplete at once when no unit is flagged.
 * Each unit's flag is cleared as the unit is shown. TryToShowNextSkillUnlock runs after a skill is
 * learned or when nothing qualifies, and moves to the next flagged unit. When none is left it
 * calls CloseScreen, which removes the MainMenu state and passes OnComplete on to the customize
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LearnSkillScreen : ScreenBase
{
    public static LearnSkillScreen Instance;

    [SerializeField] private Image portrait;
    [SerializeField] private AudioClip showAudioClip;
    [SerializeField] private AudioClip hideAudioClip;
    [SerializeField] private TextLocalizer unitNameLocalizer;
    [SerializeField] private List<SkillCard> skillCards = new List<SkillCard>();

    private List<Unit> units;
    private Unit unit;
    private Animator anim;

    private int hash_Show = Animator.StringToHash("Show");
    private int hash_Hide = Animator.StringToHash("Hide");

    private ChaosManager chaosManager;
    public TutorialBase customizationTutorial;

    /// <summary>
    /// Stored by Show. It is only invoked directly when nobody has a new skill. Otherwise it is
    /// forwarded through ShowCustomizeWithAction when the screen closes.
    /// </summary>
    public Action OnComplete;

    protected override void AwakeInitialization()
    {
        Instance = this;
        anim = GetComponent<Animator>();
    }

    protected override void StartInitialization()
    {
        chaosManager = ChaosManager.Instance;
    }

    public void Show(Action OnComplete)
    {
        this.OnComplete = OnComplete;

        units = PartyManager.Instance.activeUnits;
        // Find returns the first flagged unit in party order, or null when no unit is flagged.
        unit = units.Find(u => u.newSkillUnlocked);
        if (unit != null)
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.MainMenu);
            base.Show();
            anim.SetTriggerInstant(hash_Show);
            ShowUnitSkillUnlock(unit);
        }
        else
        {
            OnComplete?.Invoke();
        }
    }

    private void ShowUnitSkillUnlock(Unit unit)
    {
        AudioManager.PlayClip(showAudioClip);
        unitNameLocalizer.SetKey(unit.nameIdentifier);
        portrait.sprite = unit.LearnSkillSprite;
        portrait.SetNativeSize();
        List<Skill> skillList = unit.charSkills;
        skillCards.ForEach(sc => sc.gameObject.SetActive(false));

        // The flag is cleared before filtering. Even when no skill qualifies, the next Find then
        // skips this unit and the chain cannot loop on it.
        unit.newSkillUnlocked = false;

        int chaosValue = chaosManager.chaosValue;
        int orderValue = chaosManager.orderValue;
        List<Skill> unlockedSkills = new List<Skill>();

        foreach (Skill skill in skillList)
        {
            if (skill.learned || skill.levelRequired > unit.level)
            {
                continue;
            }

            // Only unlearned skills at or below the unit's level reach this point. A skill with no
            // alignment requirement always qualifies. Otherwise either threshold is enough:
            // chaosValueRequired 5 with chaos 6 qualifies, but the same skill with chaos 4 and no
            // order requirement is skipped.
            if (skill.chaosValueRequired == 0 && skill.orderValueRequired == 0)
            {
                unlockedSkills.Add(skill);
            }
            else if (skill.chaosValueRequired > 0 && chaosValue >= skill.chaosValueRequired)
            {
                unlockedSkills.Add(skill);
            }
            else if (skill.orderValueRequired > 0 && orderValue >= skill.orderValueRequired)
            {
                unlockedSkills.Add(skill);
            }
        }

        if (unlockedSkills.Count == 0)
        {
            Debug.Log("A unit has a skill unlock to perform, but no skills to show!");
            TryToShowNextSkillUnlock();
            return;
        }

        // The highest alignment requirement comes first, and ties are broken by higher level. For
        // example, requirements of 10, 3 and 0 end up in that order.
        unlockedSkills = unlockedSkills
            .OrderByDescending(s => Mathf.Max(s.chaosValueRequired, s.orderValueRequired))
            .ThenByDescending(s => s.levelRequired)
            .ToList();

        // At most two cards are filled, taking the first two skills after sorting. Any remaining
        // qualified skills are not offered for this unit.
        for (int i = 0; i < Mathf.Min(unlockedSkills.Count, 2); i++)
        {
            Skill skill = unlockedSkills[i];
            skill.visible = true;
            SkillCard skillCard = skillCards[i];
            // Clicking the card calls ShowConfirmPopUp with this skill.
            skillCard.SetSkill(skill, unit, ShowConfirmPopUp, null, null);
            skillCard.gameObject.SetActive(true);
        }

        // The skill tutorial runs only the first time, guarded by GameManager's flag.
        if (!GameManager.SkillTutDone)
        {
            GameManager.SkillTutDone = true;
            SkillTutorial.Instance.StartTutorial();
        }
    }

    private void CloseScreen()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.MainMenu);
        Close();
        AudioManager.PlayClip(hideAudioClip);
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowCustomizeWithAction, OnComplete);
        if (!GameManager.CustoTutorialDone)
        {
            GameManager.CustoTutorialDone = true;
            customizationTutorial.StartTutorial();
        }
    }

    private void TryToShowNextSkillUnlock()
    {
        unit = units.Find(u => u.newSkillUnlocked);
        // Unity's bool conversion on the unit treats null, meaning no flagged unit remains, as
        // false.
        if (unit)
        {
            ShowUnitSkillUnlock(unit);
        }
        else
        {
            CloseScreen();
        }
    }

    private void ShowConfirmPopUp(Skill skill)
    {
        string message = LocalizationManager.GetString("UI/CONFIRMLEARNSKILL");
        message = message.Replace("[SKILLNAME]", skill.LocalizedName.Colorize(DCColors.whiteTag));
        MessagePopup.Instance.ShowConfirmationMessage(message, DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(), () => Confirmed(skill));
    }

    private void Confirmed(Skill skill)
    {
        skill.learned = true;
        skill.seen = true;
        // The skill is equipped in the first empty slot. If every slot is filled, it is still
        // marked learned but left unequipped.
        int index = unit.skills.IndexOf(null);
        if (index >= 0)
        {
            unit.EquipSkill(skill, index);
        }

        ShowUnlockedPopUp(skill);
    }

    private void ShowUnlockedPopUp(Skill skill)
    {
        string message = LocalizationManager.GetString("UI/SKILLLEARNED");
        message = message.Replace("[SKILLNAME]", skill.LocalizedName.Colorize(DCColors.whiteTag));
        AudioManager.PlayClip(unit.learnSkillClip);
        // Dismissing this popup continues the chain with the next flagged unit, or closes the
        // screen.
        MessagePopup.Instance.ShowMessage(message, TryToShowNextSkillUnlock, PopUpMessageType.SkillLearned);
    }
}
