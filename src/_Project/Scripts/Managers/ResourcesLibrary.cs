/*
 * Holds shared prefabs, templates and sprites, reached through a lazily found static Instance. On
 * first access the instance builds two lookup tables from the status effect icon arrays, keyed by
 * text derived from each sprite name. The icon getters match StatusEffectType names against these
 * tables and fall back to the duck sprite when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesLibrary : MonoBehaviour
{
    static ResourcesLibrary instance;

    [Header("Templates")]
    public ItemButton itemButtonTemplate;
    public SkillButton skillButtonTemplate;

    public GameObject attackParticle;
    public FacingArrow facingArrow;

    public Sprite blankItemSlot;

    public Sprite journalEntrySuccessSprite;
    public Sprite journalEntryFailedSprite;

    [SerializeField] Sprite duckSprite;

    public Sprite checkboxSuccess;
    public Sprite checkboxFail;
    public Sprite unitTileMark;
    public Sprite obstacleTileMark;
    public Sprite explosiveTileMark;
    public Sprite actionPointSprite;
    public Sprite blankActionPointSprite;
    public Sprite blankSkillActionSprite;

    public SpriteRenderer unitShadow;

    public GameObject focusBurstEffect, focusLoopEffect;
    public GameObject poisonEffect, poisonBurstEffect;
    public GameObject tauntEffect;
    public GameObject brainActivationPopup;
    public GameObject cogniEffect;

    #region 状态图标

    Dictionary<string,Sprite> statusIconsDictionary = new Dictionary<string, Sprite>();
    Dictionary<string,Sprite> cancelledStatusIconsDictionary = new Dictionary<string, Sprite>();

    const string statusEffectIconsPath = "StatusEffectIcons";
    [SerializeField] Sprite[] statusEffectIcons;
    [SerializeField] Sprite[] cancelledStatusEffectIcons;

    #endregion

    /// <summary>
    /// The getter finds the scene's ResourcesLibrary and initializes it on first use; assigning
    /// through the setter skips Initialize.
    /// </summary>
    public static ResourcesLibrary Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ResourcesLibrary>();
                instance.Initialize();
            }
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public static Sprite DuckSprite { get { return Instance.duckSprite; } }

    void Awake()
    {
        // Reading Instance here runs the lazy lookup, which fills the icon tables, so when a
        // library is found the check is already non-null and the assignment below is not reached.
        if (Instance != null)
        {
            return;
        }
        Instance = this;
    }

    void Initialize()
    {
        statusIconsDictionary.Clear();
        for ( int i = 0; i < statusEffectIcons.Length;i++ ){
            Sprite icon = statusEffectIcons[i];
            // Keeps the text after the last underscore, so a sprite named "Icon_Poison" is stored
            // under "Poison".
            string name = icon.name.Remove(0, icon.name.LastIndexOf("_") + 1);
            statusIconsDictionary.Add(name, icon);
        }

        cancelledStatusIconsDictionary.Clear();
        for ( int i = 0; i < cancelledStatusEffectIcons.Length;i++ ){
            Sprite icon = cancelledStatusEffectIcons[i];
            // Drops the first 11 characters, then cuts from the last underscore onward;
            // Dictionary.Add throws if two sprites yield the same key.
            string name = icon.name.Remove(0, 11);
            name = name.Substring(0,name.LastIndexOf("_"));
            cancelledStatusIconsDictionary.Add(name,icon);
        }
    }

    public Sprite GetStatusEffectIcon(StatusEffectType type)
    {
        if (statusIconsDictionary.TryGetValue(type.ToString(), out Sprite icon))
        {
            return icon;
        }

        return DuckSprite;
    }

    public Sprite GetCancelledStatusEffectIcon(StatusEffectType type)
    {
        if (cancelledStatusIconsDictionary.TryGetValue(type.ToString(),out Sprite icon))
        {
            return icon;
        }

        return DuckSprite;
    }

}
