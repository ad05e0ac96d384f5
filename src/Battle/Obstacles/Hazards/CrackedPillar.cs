/*
 * A pillar hazard that collapses in its look direction when it dies. Start picks a push direction
 * from the look direction, and hovering previews the hit tiles and that direction. The collapse is
 * queued as a reaction. It crushes obstacles, hurts, stuns and pushes other units, and then lays a
 * blocking sprite over the hit tiles, but only when every push succeeded. Finally the pillar
 * clears its tile and reports its death.
 */
using TMPro;
using System.Collections;
using UnityEngine;

public class CrackedPillar : HazardObstacle {
    [SerializeField]
    private Sprite brokenSprite;
    [SerializeField]
    private GameObject crackParticle;
    [SerializeField]
    private GameObject crushParticle;
    [SerializeField]
    private float blockerSpriteOffset = 4.5f;
    [SerializeField]
    private SpriteRenderer blockerSpriteRenderer;
    private LookDirection pushDirection;
    /// <summary>
    /// The [SD0] placeholder becomes 1, shown in white.
    /// </summary>
    public override string LocalizedDescription => base.LocalizedDescription.Replace( "[SD0]", 1.Colorize( DCColors.whiteTag ) );

    private void Start() {
        // The blocker sprite stays hidden until a collapse in which every push succeeds.
        blockerSpriteRenderer.gameObject.SetActive( false );

        // Maps the look direction to the push direction: Up→Left, Right→Up, Down→Right, Left→Up.
        // If none of these matches, pushDirection keeps its default.
        switch ( LookDirection ) {
            case LookDirection.Up:
                pushDirection = LookDirection.Left;
                break;
            case LookDirection.Right:
                pushDirection = LookDirection.Up;
                break;
            case LookDirection.Down:
                pushDirection = LookDirection.Right;
                break;
            case LookDirection.Left:
                pushDirection = LookDirection.Up;
                break;
        }
    }

    protected override void OnDeath() {
        BattleManager.Instance.AddReaction( ExecuteHazard() );
    }

    public override void OnHoverStart() {
        base.OnHoverStart();
        GridHighlighter.Instance.ShowMoveDirection( hazardTiles, pushDirection );
    }

    public override void OnHoverEnd() {
        base.OnHoverEnd();
        GridHighlighter.Instance.HideMoveDirections();
    }

    protected override void UpdateHazardTiles() {
        hazardTiles.Clear();
        // The RangeFinder result replaces the whole list, so the Clear before it has no effect on
        // the final contents.
        hazardTiles = RangeFinder.GetTilesInDirection( CurrentTile, lookDirection, 1, 2, 0, 0, true, true, true );
    }

    protected override IEnumerator ExecuteHazard() {
        CameraController.Instance.WorldLookAt( UnitCenter );

        Instantiate( crackParticle, transform.position + Vector3.up, crackParticle.transform.rotation );

        yield return YieldReturns.oneSecond;

        SpriteRenderer.sprite = brokenSprite;

        // Recomputes the hit tiles when the collapse happens, so they match the pillar's current
        // tile and direction.
        hazardTiles = RangeFinder.GetTilesInDirection( CurrentTile, lookDirection, 1, 2, 0, 0, true, true, true );

        Instantiate( crushParticle, transform.position + Vector3.up, crushParticle.transform.rotation );

        // The pillar's own tile becomes unwalkable before any unit is hit.
        CurrentTile.SetWalkable( false );

        var successful = true;

        foreach ( var tile in hazardTiles ) {
            Unit unit = tile.unit;

            if ( unit == null )
                continue;

            if ( unit is Obstacle )
                unit.Damage( 999 );
            else {
                unit.Damage( 15 );

                if ( unit.IsAlive ) {
                    DamageManager.TryToAddStatusEffect( unit, StatusEffectType.Stun, 1 );
                    // One failed push is enough to cancel the blocker for this collapse.
                    if ( !DamageManager.TryToPushUnit( unit, 1, pushDirection ) )
                        successful = false;
                }
            }

            CheckForObjectiveCompletion( unit );
        }

        if ( successful ) {
            // The blocker is placed blockerSpriteOffset units (4.5 by default) from the pillar
            // along the look direction, and the hit tiles become unwalkable.
            var offset = transform.position + lookDirection.ToWorldDirection() * blockerSpriteOffset;
            blockerSpriteRenderer.transform.position = offset;
            blockerSpriteRenderer.gameObject.SetActive( true );

            foreach ( var tile in hazardTiles )
                tile.SetWalkable( false );
        }

        yield return YieldReturns.oneSecond;

        // The tile is released and Health is set to 0 directly, because this coroutine already is
        // the death handling.
        CurrentTile.unit = null;
        Health = 0;

        if ( focusVisualEffect )
            focusVisualEffect.SetActive( false );

        // Nudges the remains 0.05 units along the rotated forward axis.
        transform.position += DCVariables.RightRotation * Vector3.forward * 0.05f;
        ClearAllStatusEffects();
        OnUnitDeath?.Invoke( this );
        BattleManager.Instance.OnUnitDeath( this );
    }
}
