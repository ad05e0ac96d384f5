/*
 * Shows one unit's post-battle stats and plays level-up and skill-unlock feedback. SetUnit fills
 * the portrait, level, health, mana and experience. PlayLevelUp plays a sound and the level-up
 * animation, and when the animation finishes it plays the skill unlock, if one was queued.
 * DisableParticle and OnDisable reset this feedback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VictoryUnitSlot : MonoBehaviour {
    public Image healthImage;
    public Image manaImage;
    public Image xpImage;
    public Image portraitImage;
    public TextMeshProUGUI levelTxt;
    public TextMeshProUGUI healthText;
    public TextMeshProUGUI manaText;
    public TextMeshProUGUI xpText;
    public AudioClip levelUpAudioClip;
    public AudioClip skillUnlockedAudioClip;
    public GameObject levelUpObj;
    public GameObject skillUnlockedObj;

    public Animator anim;
    /// <summary>
    /// Animator parameter hashes are computed once per instance instead of on every trigger.
    /// </summary>
    private int hash_Reset = Animator.StringToHash( "Reset" );
    private int hash_LevelUp = Animator.StringToHash( "LevelUp" );
    private int hash_SkillUnlocked = Animator.StringToHash( "SkillUnlocked" );

    /// <summary>
    /// Set by QueueSkillUnlocked and read when the level-up animation finishes. OnDisable clears
    /// it.
    /// </summary>
    private bool shouldPlaySkillUnlocked;

    public void Awake() {
        anim = GetComponent<Animator>();
    }

    private void Start() {
        skillUnlockedObj.SetActive( false );
    }

    private void OnDisable() {
        shouldPlaySkillUnlocked = false;
        skillUnlockedObj.SetActive( false );
    }

    public void SetUnit( Unit unit ) {
        portraitImage.sprite = unit.Portrait;
        levelTxt.text = unit.level.ToString();
        healthImage.fillAmount = unit.NormalizedHealth;
        manaImage.fillAmount = unit.NormalizedMana;
        var text = unit.Health + "/" + unit.MaxHealth;
        healthText.text = text;
        text = unit.Mana + "/" + unit.MaxMana;
        manaText.text = text;
        UpdateExperience( unit );
    }

    public void UpdateExperience( Unit unit ) {
        // Below the maximum level, shows progress toward the next level with whole-number
        // experience. At the maximum, shows a full bar and max/max.
        if ( unit.level < ExperienceTable.MaxLevel ) {
            xpImage.fillAmount = unit.NormalizedLevel;
            xpText.text = unit.exp.ToString( "f0" ) + "/" + unit.nextLevelExp;
        } else {
            xpImage.fillAmount = 1;
            xpText.text = ExperienceTable.MaxExperience + "/" + ExperienceTable.MaxExperience;
        }
    }

    public void PlayLevelUp() {
        AudioManager.PlayClip( levelUpAudioClip, true, 1f );
        
        // CheckAndPlaySkillUnlocked is the completion callback, so QueueSkillUnlocked has to be
        // called before the animation ends to take effect.
        StartCoroutine( anim.PlayAndExecute( hash_LevelUp, CheckAndPlaySkillUnlocked ) );
    }

    public void QueueSkillUnlocked() {
        shouldPlaySkillUnlocked = true;
    }

    private void CheckAndPlaySkillUnlocked() {
        if ( shouldPlaySkillUnlocked )
            PlaySkillUnlocked();
    }

    private void PlaySkillUnlocked() {
        AudioManager.PlayClip( skillUnlockedAudioClip, true, 1f );
        anim.SetTrigger( hash_SkillUnlocked );
    }

    public void DisableParticle() {
        // The Reset trigger is sent only when the animator is initialized.
        if ( anim.isInitialized )
            anim.SetTriggerInstant( hash_Reset );

        levelUpObj.SetActive( false );
        skillUnlockedObj.SetActive( false );
    }
}
