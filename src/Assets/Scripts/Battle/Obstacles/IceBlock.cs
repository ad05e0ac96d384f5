/*
 * When destroyed, the ice block queues a reaction. The reaction centres the camera, waits, hides
 * the sprite and spawns the explosion. It then chills every non-player unit within range for
 * chillDuration, plays the sound, waits a second and runs the inherited obstacle death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceBlock : HazardObstacle
{
    [SerializeField]
    private GameObject explosionPrefab;
    [SerializeField]
    private int range = 2;
    [SerializeField]
    private int chillDuration = 1;

    public override string LocalizedDescription
    {
        get
        {
            // The placeholders are filled from the same range and chillDuration fields that drive
            // the effect, so the description stays accurate when those fields are tuned.
            return base.LocalizedDescription.Replace("[MAXAOE]", DCString.Colorize(range, DCColors.whiteTag))
                                            .Replace("[SD0]", DCString.Colorize(chillDuration, DCColors.whiteTag));
        }
    }

    protected override void UpdateHazardTiles()
    {
        // The hover area includes tiles holding player units, even though ExecuteHazard skips
        // those units.
        hazardTiles = RangeFinder.GetTilesAroundTarget(CurrentTile, 1, range);
    }

    protected override void OnDeath()
    {
        BattleManager.Instance.AddReaction(ExecuteHazard());
    }

    protected override IEnumerator ExecuteHazard()
    {
        CameraController.Instance.WorldLookAt(UnitCenter);
        yield return YieldReturns.halfSecond;
        SpriteRenderer.enabled = false;
        Instantiate(explosionPrefab, UnitCenter, explosionPrefab.transform.rotation);
        var tiles = RangeFinder.GetTilesAroundTarget(CurrentTile, 1, range);

        for (int i = 0; i < tiles.Count; i++)
        {
            var unit = tiles[i].unit;

            // Player units are skipped entirely, so CheckForObjectiveCompletion never sees them
            // and they cannot fail the "don't take damage" objectives.
            if (unit && unit.team != Team.Player)
            {
                DamageManager.TryToAddStatusEffect(unit, StatusEffectType.Chill, chillDuration);
                CheckForObjectiveCompletion(unit);
            }
        }

        AudioManager.PlayClip(deathAudioClip);
        yield return YieldReturns.oneSecond;
        // The inherited Obstacle death spawns piecesPrefab and plays deathAudioClip if they are
        // set, after the Unit death logic has run.
        base.OnDeath();
    }
}
