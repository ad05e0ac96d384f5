/*
 * Base class for effects placed on a grid tile. OnStepped records the unit, spawns the optional
 * step particle, clears the effect if destroyWhenStepped is set and broadcasts
 * TileEffectTriggered; subclasses add their own behaviour around it. The effect stays linked to
 * ownerTile and to the BattleManager's tileEffects list until ClearFromTile unlinks both and
 * destroys the object. That happens either on a step or once Degrade has counted duration down.
 * Its active state follows grid visibility for its whole life.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;

public abstract class TileEffect : MonoBehaviour
{
    public int hash;

    public Team team = Team.Neutral;

    public int duration;
    public bool destroyWhenStepped;

    [LocalizationKey]
    public string nameIdentifier;
    [LocalizationKey]
    public string descriptionIdentifier;

    [ShowPrivate]
    protected Unit affectedUnit;

    [SerializeField]
    protected Tile ownerTile;
    [FormerlySerializedAs("stepEffect")]
    [SerializeField]
    protected GameObject stepParticle;
    [SerializeField]
    protected bool stopsMovement;
    [SerializeField]
    protected bool spawnEffectOnUnit;

    protected BattleManager battleManager;

    public string LocalizedName
    {
        get { return LocalizationManager.GetString(nameIdentifier); }
    }

    public virtual string LocalizedDescription
    {
        get { return LocalizationManager.GetString(descriptionIdentifier); }
    }

    public Tile OwnerTile
    {
        get { return ownerTile; }
        set { ownerTile = value; }
    }

    public Unit AffectedUnit
    {
        get { return affectedUnit; }
        set { affectedUnit = value; }
    }

    public bool StopsMovement
    {
        get { return stopsMovement; }
    }

    public virtual IEnumerator OnStepped(Unit unit)
    {
        affectedUnit = unit;
        if (stepParticle)
        {
            GameObject so = Instantiate(stepParticle);
            so.transform.position = spawnEffectOnUnit ? unit.UnitCenter : transform.position;
            so.transform.Translate(0, 0, -0.1f, Space.Self);
        }
        if (destroyWhenStepped)
        {
            // Unity defers Destroy to the end of the frame, so the broadcast below still runs and
            // still passes this effect.
            ClearFromTile();
        }
        AbstractMessenger<BattleMessages>.Broadcast<TileEffect, Unit>(BattleMessages.TileEffectTriggered, this, unit);
        yield break;
    }

    protected virtual void Awake()
    {
        gameObject.SetActive(Grid.Visible);
        // Subscribed here and removed in OnDestroy, so a destroyed effect no longer receives
        // visibility changes.
        AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.GridVisibilityChanged, gameObject.SetActive);
    }

    private void Start()
    {
        battleManager = BattleManager.Instance;
    }

    public virtual void Degrade()
    {
        // With duration 2, the effect clears on the second call; a duration already at 0 clears on
        // the first call, dropping to -1.
        duration--;
        if (duration <= 0)
        {
            ClearFromTile();
        }
    }

    protected void ClearFromTile()
    {
        if (ownerTile)
        {
            ownerTile.effect = null;
            ownerTile = null;
        }
        // battleManager is only set in Start, so an effect cleared before Start has run skips the
        // list removal.
        if (battleManager)
        {
            battleManager.tileEffects.Remove(this);
        }
        if (gameObject)
        {
            Destroy (gameObject);
        }
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.GridVisibilityChanged, gameObject.SetActive);
    }
}
