/*
 * Shows a tile mark under a unit: a yellow obstacle mark, or a unit mark coloured cyan for the
 * player team and red otherwise. The mark is visible only while the grid is visible and it is
 * bound to a unit, and it follows the unit's enable, disable and death events. When the unit is
 * destroyed, the mark unbinds, moves under FacingArrowsManager's transform and hides.
 */
using UnityEngine;

public class FacingArrow : MonoBehaviour
{
    public Unit unit;
    public SpriteRenderer spriteRenderer;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the mark still gets grid visibility
        // changes while inactive.
        AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.GridVisibilityChanged, SetVisible);
    }

    private void OnEnable()
    {
        // Checks the Grid instance first, so the mark stays hidden when there is no grid.
        SetVisible(Grid.Instance && Grid.Visible);
    }

    public void SetUnit(Unit unit)
    {
        this.unit = unit;
        unit.FacingArrow = this;

        if (unit is Obstacle)
        {
            spriteRenderer.sprite = ResourcesLibrary.Instance.obstacleTileMark;
            spriteRenderer.color = Color.yellow;
        }
        else
        {
            spriteRenderer.sprite = ResourcesLibrary.Instance.unitTileMark;
            spriteRenderer.color = unit.team == Team.Player ? Color.cyan : Color.red;
        }

        // RemoveUnit undoes each of these subscriptions, along with the back-reference set above.
        unit.OnUnitEnabled += Show;
        unit.OnWillDisableUnit += Hide;
        unit.OnUnitDeath += OnUnitDeath;
        unit.OnWillDestroyUnit += RemoveUnit;

        transform.SetParent(this.unit.transform);
        transform.localPosition = Vector3.zero;

        SetVisible(Grid.Visible);
    }

    void RemoveUnit(Unit unit)
    {
        unit.FacingArrow = null;
        unit.OnUnitEnabled -= Show;
        unit.OnWillDisableUnit -= Hide;
        unit.OnUnitDeath -= OnUnitDeath;
        unit.OnWillDestroyUnit -= RemoveUnit;
        this.unit = null;
        transform.SetParent(FacingArrowsManager.InstanceTransform);
        Hide();
    }

    public void OnUnitDeath(Unit unit)
    {
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void SetVisible(bool visible)
    {
        // Requiring a unit keeps an unbound mark hidden even when the grid is visible.
        if (visible && unit != null)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void OnDestroy()
    {
        FacingArrowsManager.RemoveArrow(this);
        AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.GridVisibilityChanged, SetVisible);
    }
}
