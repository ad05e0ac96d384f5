/*
 * Hosts the customization screen and links its sub-panels. Awake publishes this screen and its
 * child item, skill, equipment and attribute panels through static fields, and registers handlers
 * for show requests and cogni updates. Show resets to the character panel, broadcasts
 * CustomizeOpened and selects the first active unit. Close broadcasts CustomizeClosed and finishes
 * only after the Hide animation, then runs an optional callback. Switching units takes two steps:
 * ChangeUnit stores the next unit and fires the ChangeCharacter trigger, and
 * ActuallyChangeCharacter commits it through SelectedUnit, which broadcasts CustomizeUnitChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class CustomizationScreen : ScreenBase
{
    [Header("Audio")]
    [SerializeField] AudioClip onOpenAudio;
    [SerializeField] AudioClip changeUnitAudio;
    [SerializeField] AudioClip onCloseAudio;
    [SerializeField] AudioClip panelChangeAudio;

    [Header("Tip")]
    [SerializeField] TextMeshProUGUI tipLabel;
    [SerializeField] TextLocalizer chaosLabelLocalizer;

    [SerializeField] Button itemsButton;
    [SerializeField] Button customizeButton;
    [SerializeField] Button closeButton;
    [SerializeField] TutorialBase tutorial;
    [SerializeField] Button[] changeUnitLeft, changeUnitRight;

    [SerializeField] TextMeshProUGUI cogniText;

    [SerializeField] GameObject cogniGroup;

    [SerializeField] GameObject itemsPanel;
    [SerializeField] GameObject characterPanel;
    [SerializeField] GameObject attributesAvailable;
    [SerializeField] GameObject unitChangeGroupsContainer; // the one that contains the unit changing buttons

    /// <summary>
    /// These statics are assigned in AwakeInitialization and replaced if another instance awakens.
    /// </summary>
    public static CustomizationScreen Instance;

    public static CustomizationItems Items;
    public static CustomizationSkills Skills;
    public static CustomizationEquipment Scrolls;
    public static CustomizationAttributes Attributes;

    ChaosManager chaosManager;

    /// <summary>
    /// Show resets this to null, so ShowWithAction must assign it after calling Show.
    /// </summary>
    [SerializeField] System.Action onCloseAction;

    // This needs to be static because the reference needs to persist between game screen changes. There is still only one at a time.
    static Unit selectedUnit; 

    GlobalActionsListener globalActions;

    public Camera viewCamera;

    Animator anim;
    bool m_IsItemMode;
    int hash_Hide = Animator.StringToHash("Hide");


    #region Development Tools
    public void UpLevel()
    {
        SelectedUnit.LevelUp();
    }
    public void DownLevel()
    {
        // Lowers the level by two before LevelUp runs. For example, level 5 becomes 3 and then
        // LevelUp is applied.
        SelectedUnit.level -= 2;
        SelectedUnit.LevelUp();
    }
    #endregion

    #region Properties
    public bool IsItemMode { get { return m_IsItemMode; } }

    public Unit SelectedUnit
    {
        get
        {
            return selectedUnit;
        }
        set
        {
            // Only a real change broadcasts and rechecks unspent points. Show nulls the static
            // first, so assigning units[0] always counts as a change there.
            if (value != selectedUnit)
            {
                selectedUnit = value;
                AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeUnitChanged, selectedUnit);

                CheckForUnspentPoint();
            }
            else
            {
                selectedUnit = value;
            }
        }
    }
    #endregion

    #region Behaviour
    protected override void AwakeInitialization()
    {
        Instance = this;
        anim = GetComponent<Animator>();

        // The true argument includes inactive children, since panels such as the skills panel
        // deactivate themselves in Awake.
        Items = GetComponentInChildren<CustomizationItems>(true);
        Skills = GetComponentInChildren<CustomizationSkills>(true);
        Scrolls = GetComponentInChildren<CustomizationEquipment>(true);
        Attributes = GetComponentInChildren<CustomizationAttributes>(true);

        globalActions = Singleton<GlobalActionsListener>.Instance;

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ShowCustomize, Show);
        AbstractMessenger<SystemMessages>.AddHandler<System.Action>(SystemMessages.ShowCustomizeWithAction, ShowWithAction);

        AbstractMessenger<SystemMessages>.AddHandler<int>(SystemMessages.InventoryCogniChanged, UpdateCogniText);

        itemsButton.onClick.AddListener(() => { TogglePanels(); });
        customizeButton.onClick.AddListener(() => { TogglePanels(); });

        // Both arrays are indexed by the same i, so changeUnitRight must be at least as long as
        // changeUnitLeft.
        for (int i = 0; i < changeUnitLeft.Length; i++)
        {
            changeUnitLeft[i].onClick.AddListener(() => { ChangeUnit(-1); });
            changeUnitRight[i].onClick.AddListener(() => { ChangeUnit(1); });
        }

        closeButton.onClick.AddListener(() => { Close(); });

        // Set the item panel to be inactive because it'll be the last one
        itemsPanel.SetActive(false);

        tipLabel.text = string.Empty;
    }

    protected override void StartInitialization()
    {
        chaosManager = ChaosManager.Instance;
        base.StartInitialization();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ShowCustomize, Show);
        AbstractMessenger<SystemMessages>.RemoveHandler<System.Action>(SystemMessages.ShowCustomizeWithAction, ShowWithAction);

        AbstractMessenger<SystemMessages>.RemoveHandler<int>(SystemMessages.InventoryCogniChanged, UpdateCogniText);
    }

    public void ShowWithAction(System.Action OnClose)
    {
        Show();
        onCloseAction = OnClose;
    }

    public override void Show()
    {
        UpdateChaosLabel();

        onCloseAction = null;
        gameObject.SetActive(true);
        characterPanel.SetActive(true);
        itemsPanel.SetActive(false);

        m_IsItemMode = false;
        customizeButton.interactable = false;
        itemsButton.interactable = true;
        // Clears any item selection left over from the last visit before CustomizeOpened rebuilds
        // the item panel.
        Items.ResetState();

        lastSelected = firstSelected;

        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeOpened);
        AudioManager.PlayClip(onOpenAudio, volume: 1);

        var units = PartyManager.Instance.activeUnits;
        // The unit-change buttons are hidden for a one-unit party. units[0] below needs at least
        // one active unit.
        unitChangeGroupsContainer.SetActive(units.Count > 1);
        cogniGroup.SetActive(GameManager.CogniEnabled);

        selectedUnit = null;
        SelectedUnit = units[0];

        base.Show();
    }

    public override bool Close()
    {
        if (!gameObject.activeSelf)
            return false;

        // Also stops the unit-highlight pulse and any Hide animation started by an earlier Close,
        // since the object stays active until that animation ends.
        StopAllCoroutines();

        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.CustomizeClosed);

        // In item mode the items panel is also reported closed to ScreensManager.
        if (IsItemMode)
        {
            Items.CustomizeClose();
        }

        AudioManager.PlayClip(onCloseAudio, volume: 1);
        // base.Close and the callback run only once the Hide animation has played.
        StartCoroutine(anim.PlayAndExecute(hash_Hide, () =>
        {
            base.Close();
            onCloseAction?.Invoke();
        }));

        return true;
    }

    public void ShowTip(string localizedText)
    {
        tipLabel.text = localizedText;
    }
    public void SetTipByKey(string localizedTextKey)
    {
        ShowTip(LocalizationManager.GetString(localizedTextKey));
    }

    public void HideTip()
    {
        // While an item is selected, the tip falls back to the select-character prompt instead of
        // going blank.
        if(Items.selectedItem == null)
        {
            tipLabel.text = string.Empty;
        }
        else
        {
            ShowTip(LocalizationManager.GetString("UI/SELECTCHARACTERTOUSEITEM"));
        }
    }

    void UpdateChaosLabel()
    {
        chaosLabelLocalizer.SetKey(chaosManager.GetChaosLevelNameKey());
    }

    void ChangeUnit(float value)
    {
        // Float overload for the shoulder bumper event. RoundToInt turns -1.0 into -1.
        ChangeUnit(Mathf.RoundToInt(value));
    }

    void ChangeUnit(int change)
    {
        StopAllCoroutines();

        var units = PartyManager.Instance.activeUnits;
        if (units.Count == 1)
            return;
        
        // Wraps around at both ends. With 3 units, index 2 plus 1 becomes 0, and index 0 minus 1
        // becomes 2. If SelectedUnit isn't in the list, IndexOf gives -1, so +1 goes to the first
        // unit and -1 goes to the last.
        int index = units.IndexOf(SelectedUnit) + change;
        if (index >= units.Count)
        {
            index = 0;
        }
        else if (index < 0)
        {
            index = units.Count - 1;
        }

        // Held until ActuallyChangeCharacter commits it.
        unitChange = units[index];
        AudioManager.PlayClip(changeUnitAudio, volume: 1);
        anim.SetTrigger("ChangeCharacter");
    }

    public void ActuallyChangeCharacter()
    {
        SelectedUnit = unitChange;
        unitChange = null;
    }

    Unit unitChange;

    public override void Select()
    {
        base.Select();

        // Removing before adding keeps each handler subscribed once across repeated Select calls.
        globalActions.OnGamepadWestButtonPressed -= TogglePanels;
        globalActions.OnShoulderBumperAction -= ChangeUnit;

        globalActions.OnGamepadWestButtonPressed += TogglePanels;
        globalActions.OnShoulderBumperAction += ChangeUnit;

    }
    public override void Deselect()
    {
        base.Deselect();

        globalActions.OnGamepadWestButtonPressed -= TogglePanels;
        globalActions.OnShoulderBumperAction -= ChangeUnit;
    }

    public void TogglePanels()
    {
        m_IsItemMode = !m_IsItemMode;
        AudioManager.PlayClip(panelChangeAudio, volume: 1);

        itemsButton.interactable = !IsItemMode;
        customizeButton.interactable = IsItemMode;

        // A zero-duration crossfade snaps both buttons to their normal color after their
        // interactable state flips.
        itemsButton.targetGraphic.CrossFadeColor(itemsButton.colors.normalColor, 0f, true, false);
        customizeButton.targetGraphic.CrossFadeColor(customizeButton.colors.normalColor, 0f, true, false);

        itemsPanel.SetActive(IsItemMode);
        characterPanel.SetActive(!IsItemMode);

        // Entering item mode shows the items panel. Leaving it goes through ToggleClose, which
        // also drops any selected item.
        if (IsItemMode)
        {
            Items.Show();
        }
        else
        {
            Items.ToggleClose();
        }
    }

    IEnumerator ChangeHighlightRoutine()
    {
        float t = 0;
        while (true)
        {
            // PingPong runs from 0 to 1, so the spacing swings between 7 and 23 around 15. At
            // speed 2 a full cycle takes one second. The loop runs until StopAllCoroutines ends
            // it.
            unitChangeLayoutGroup.spacing = 15 + 8f * (1 - 2 * Mathf.PingPong(t += Time.deltaTime * 2, 1));
            yield return null;
        }
    }

    void UpdateCogniText(int cogni)
    {
        cogniText.text = cogni.ToString();
    }

    void CheckForUnspentPoint()
    {
        var units = PartyManager.Instance.activeUnits;
        attributesAvailable.SetActive(false);
        foreach (var unit in units)
        {
            // Only units other than the one shown can trigger the pulse.
            if (unit == selectedUnit)
                continue;

            if (unit && unit.attributePointsAvailable > 0)
            {
                StartCoroutine(ChangeHighlightRoutine());
                break;
            }
        }

        // Resets the spacing to 15. A pulse started above takes over again from its next frame.
        unitChangeLayoutGroup.spacing = 15;
    }

    [SerializeField] HorizontalLayoutGroup unitChangeLayoutGroup;

    public void TutorialStarted()
    {
        // During a tutorial the gamepad toggle and unit cycling are detached. TutorialEnded
        // reattaches them exactly once.
        globalActions.OnGamepadWestButtonPressed -= TogglePanels;
        globalActions.OnShoulderBumperAction -= ChangeUnit;
    }
    public void TutorialEnded()
    {
        globalActions.OnGamepadWestButtonPressed -= TogglePanels;
        globalActions.OnShoulderBumperAction -= ChangeUnit;

        globalActions.OnGamepadWestButtonPressed += TogglePanels;
        globalActions.OnShoulderBumperAction += ChangeUnit;
    }
    #endregion
}
