/*
 * Plant that fires spikes each time it is damaged while still alive. Its hazard area is four
 * straight lines up to maxRange. On firing it plays a charge animation and then, in each
 * direction, hits only the first occupied tile with DeltaMight damage and a poison of 3 if the
 * unit survives. OnDeath is empty, so the death is handled at the end of the spike sequence
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpikedPlant : HazardObstacle
{
    [SerializeField]
    private int maxRange = 8;
    [SerializeField]
    private GameObject spikesPrefab;
    [SerializeField]
    private AudioClip chargingClip;

    /// <summary>
    /// There is one tile line per direction, at the index of the direction cast from 0 to 3.
    /// ExecuteHazard reads them in that same order.
    /// </summary>
    private List<List<Tile>> tiles = new List<List<Tile>>(4);

    public override string LocalizedDescription
    {
        get
        {
            // [SD0] is filled with 3, matching the poison duration applied in ExecuteHazard.
            return base.LocalizedDescription.Replace("[MAXRANGE]", DCString.Colorize(maxRange, DCColors.whiteTag))
                                            .Replace("[SD0]", DCString.Colorize(3, DCColors.whiteTag));
        }
    }

    public override void Damage(int damage)
    {
        // IsAlive is checked before the base damage, so even a hit that kills the plant still
        // fires it. The queued reaction runs later and finds the plant dead at its end.
        if (IsAlive)
        {
            BattleManager.Instance.AddReaction(ExecuteHazard());
        }

        base.Damage(damage);
    }

    /// <summary>
    /// This override is empty so that dying does not run the base death at once; the end of
    /// ExecuteHazard runs it once the spikes have resolved.
    /// </summary>
    protected override void OnDeath()
    {

    }

    protected override void UpdateHazardTiles()
    {
        // Both lists are cleared because SetOnTile reruns this on every placement, and the lists
        // would otherwise keep growing.
        tiles.Clear();
        hazardTiles.Clear();

        for (int i = 0; i < 4; i++)
        {
            var tileList = RangeFinder.GetTilesInDirection(CurrentTile, (LookDirection)i, 1, maxRange, 0, 0, true, true, true);
            tiles.Add(tileList);
            hazardTiles.AddRange(tileList);
        }
    }

    protected override IEnumerator ExecuteHazard()
    {
        // The counters are reset at each firing, so the multi-enemy objective only counts hits
        // from this one firing.
        hitUnitCount = 0;
        defeatedUnitCount = 0;
        CameraController.Instance.WorldLookAt(UnitCenter);
        var anim = GetComponent<Animator>();
        anim.SetTriggerInstant("Play");
        AudioManager.PlayClip(chargingClip);
        yield return anim.WaitForCurrentAnimToFinish();

        Instantiate(spikesPrefab, transform.position + new Vector3(0, 3.25f, 0), spikesPrefab.transform.rotation);

        for (int i = 0; i < 4; i++)
        {
            // Only the nearest occupied tile in each line is hit. Example: with units 2 and 5
            // tiles away in one direction, only the unit 2 tiles away takes damage.
            var tile = tiles[i].GetFirstOccupied();

            if (tile != null)
            {
                var unit = tile.unit;

                CameraController.Instance.WorldLookAt(unit.UnitCenter);

                yield return YieldReturns.halfSecond;

                Instantiate(ResourcesLibrary.Instance.attackParticle, unit.UnitCenter, DCVariables.RightRotation);

                DamageManager.SimpleDamageUnit(DeltaMight, unit);
                CheckForObjectiveCompletion(unit);

                // Poison is applied only to units that survive the hit.
                if (unit.IsAlive)
                {
                    DamageManager.TryToAddStatusEffect(unit, StatusEffectType.Poison, 3);
                }

                yield return YieldReturns.halfSecond;
            }
        }

        yield return YieldReturns.secondAndHalf;

        // The base death runs only if the plant is dead by the end of the sequence, for example
        // after a hit that killed it triggered this firing.
        if (!IsAlive)
        {
            // The tile is cleared only if it still refers to this plant, so a unit that has moved
            // onto the tile since is not removed.
            if (CurrentTile.unit == this)
            {
                CurrentTile.ClearUnit();
            }

            base.OnDeath();
        }
    }
}
