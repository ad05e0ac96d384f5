/*
 * On death the hazard queues an explosion reaction. The explosion hides the sprite, plays the
 * death sound, spawns the pieces effect once, and deals DeltaMight to every unit on hazardTiles.
 * It then waits a second, can make its tile unwalkable, and runs the inherited death. hazardTiles
 * is the area within range, computed when the hazard is placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveHazard : HazardObstacle
{
    [SerializeField]
    private int range = 1;
    [SerializeField]
    private bool destroyTile = true;

    protected override void OnDeath()
    {
        BattleManager.Instance.AddReaction(ExecuteHazard());
    }

    protected override void UpdateHazardTiles()
    {
        // With the default range of 1, only the tiles next to the hazard are hit. This same list
        // drives both the hover highlight and the damage.
        hazardTiles = RangeFinder.GetTilesAroundTarget(CurrentTile, 1, range);
    }

    protected override IEnumerator ExecuteHazard()
    {
        SpriteRenderer.enabled = false;
        AudioManager.PlayClip(deathAudioClip);

        if (piecesPrefab)
        {
            Instantiate(piecesPrefab, UnitCenter, piecesPrefab.transform.rotation);
            // The prefab field is cleared so that the inherited Obstacle death at the end does not
            // spawn the pieces a second time.
            piecesPrefab = null;
        }

        for (int i = 0; i < hazardTiles.Count; i++)
        {
            var unit = hazardTiles[i].unit;

            if (unit != null)
            {
                DamageManager.SimpleDamageUnit(DeltaMight, unit);
                CheckForObjectiveCompletion(unit);
            }
        }

        yield return YieldReturns.oneSecond;

        if (destroyTile)
        {
            CurrentTile.SetWalkable(false);
        }

        // The inherited death runs only after the damage and the one-second pause, so the
        // explosion resolves before the hazard counts as dead.
        base.OnDeath();
    }
}
