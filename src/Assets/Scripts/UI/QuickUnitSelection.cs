/*
 * Shows one unit as a clickable shortcut: its portrait, greyed when it can neither move nor
 * attack, and one pip per action point. The shortcut refreshes whenever the unit raises its status
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickUnitSelection : MonoBehaviour
{
    public Image portrait;
    public Image[] actionPoints;
    public Button button;
    public AudioClip clickAudioClip;

    public Unit unit;

    private System.Action<Unit> OnClick;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Click);
    }

    /// <summary>
    /// Passing the same unit changes nothing, not even the callback. A null unit detaches the old
    /// one but leaves the button's active state and its callback as they are.
    /// </summary>
    public void SetUnit(Unit newUnit, System.Action<Unit> OnClick)
    {
        if (unit == newUnit)
            return;

        if (unit != null)
        {
            unit.OnUnitStatusChanged -= UpdateShortcut;
        }

        if (newUnit == null)
        {
            unit = null;
            return;
        }

        portrait.sprite = newUnit.TurnIcon;

        unit = newUnit;
        unit.OnUnitStatusChanged += UpdateShortcut;
        UpdateShortcut(unit);
        this.OnClick = OnClick;
        gameObject.SetActive(true);
    }

    public void RemoveUnit()
    {
        if (unit != null)
        {
            unit.OnUnitStatusChanged -= UpdateShortcut;
        }
        
        unit = null;
        OnClick = null;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (unit != null)
        {
            unit.OnUnitStatusChanged -= UpdateShortcut;
        }
    }

    /// <summary>
    /// The click sound plays even when the callback is skipped for a dead or missing unit.
    /// </summary>
    private void Click()
    {
        AudioManager.PlayClip(clickAudioClip, true, 1f);

        if (unit != null && unit.IsAlive && OnClick != null)
            OnClick(unit);
    }

    /// <summary>
    /// Pip i is filled when i is below ActionPoints. With 2 points and 3 pips, pips 0 and 1 fill
    /// and pip 2 is blank.
    /// </summary>
    void UpdateShortcut(Unit unit)
    {
        portrait.color = unit.CanMoveOrAttack ? Color.white : Color.gray;
        for (int i = 0; i < actionPoints.Length; i++)
        {
            actionPoints[i].sprite = unit.ActionPoints <= i
            ? ResourcesLibrary.Instance.blankActionPointSprite
            : ResourcesLibrary.Instance.actionPointSprite;
        }
    }

    void OnValidate()
    {      
        if (button == null)
            button = GetComponent<Button>();
    }
}
