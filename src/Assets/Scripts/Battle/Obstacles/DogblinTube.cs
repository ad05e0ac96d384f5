/*
 * When the tube dies it queues a battle reaction that does the whole death sequence. The reaction
 * swaps to the broken sprite, hides the particles and poisons every unit next to the tube for 3.
 * It then pans the camera to the tube and spawns a new dogblinUnit on the same tile, facing the
 * same way. The tube fades out as that unit fades in, and only then does the tube report its death
 * and destroy itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogblinTube : HazardObstacle
{
    [SerializeField]
    private Unit dogblinUnit;
    [SerializeField]
    private Sprite brokenSprite;
    [SerializeField]
    private GameObject particleObject;

    public override string LocalizedDescription
    {
        get
        {
            // The [SD0] placeholder is filled with 3, the same poison duration that ExecuteHazard
            // applies.
            return base.LocalizedDescription.Replace("[SD0]", DCString.Colorize(3, DCColors.whiteTag));
        }
    }

    protected override void UpdateHazardTiles()
    {
        // ExecuteHazard recomputes this same 1,1 area, so changing one call without the other
        // makes the red hover tiles differ from the tiles that actually get poisoned.
        hazardTiles = RangeFinder.GetTilesAroundTarget(CurrentTile, 1, 1);
    }

    protected override void OnDeath()
    {
        // Base death is not called, so nothing is reported or destroyed at once; the death
        // notification and Destroy happen at the end of ExecuteHazard.
        BattleManager.Instance.AddReaction(ExecuteHazard());
    }

    protected override IEnumerator ExecuteHazard()
    {
        SpriteRenderer.sprite = brokenSprite;

        if (piecesPrefab)
        {
            Instantiate(piecesPrefab, UnitCenter, piecesPrefab.transform.rotation);
        }

        particleObject.SetActive(false);
        AudioManager.PlayClip(deathAudioClip);

        var tiles = RangeFinder.GetTilesAroundTarget(CurrentTile, 1, 1);

        for (var i = 0; i < tiles.Count; i++)
        {
            var unit = tiles[i].unit;

            if (unit)
            {
                DamageManager.TryToAddStatusEffect(unit, StatusEffectType.Poison, 3);
                CheckForObjectiveCompletion(unit);
            }
        }

        yield return YieldReturns.halfSecond;
        CameraController.Instance.WorldLookAt(transform.position);
        yield return YieldReturns.halfSecond;

        var unitInstace = UnitFactory.CreateUnit(dogblinUnit);
        BattleManager.Instance.AddUnit(unitInstace);
        // The unit starts fully transparent so that it only becomes visible through the fade-in
        // below.
        unitInstace.SetAlpha(0);
        unitInstace.SetOnTile(CurrentTile);
        unitInstace.LookInDirection(lookDirection);

        yield return this.FadeOut(0.1f);
        yield return unitInstace.FadeIn(0.1f);

        // Death is reported only after the replacement unit has joined the battle and finished
        // fading in.
        BattleManager.Instance.OnUnitDeath(this);
        OnUnitDeath?.Invoke(this);
        Destroy(gameObject);
    }
}
