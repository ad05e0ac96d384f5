/*
 * A breakable hazard that covers up to four tiles. SetOnTile claims a square footprint and works
 * out the ring of neighbouring tiles around it. When the pot dies, ExecuteHazard is queued as a
 * battle reaction. It damages and poisons units in that ring and puts a tile effect on empty ring
 * tiles. Afterwards the footprint becomes unwalkable and the death events fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CookingPot : HazardObstacle {
    [SerializeField]
    private int damage = 10;
    [SerializeField]
    private int poisonDuration = 3;
    [SerializeField]
    private Sprite brokenSprite;
    [SerializeField]
    private TileEffect tileEffect;
    [SerializeField]
    private GameObject splashParticle;
    public Sprite destroyedSprite;
    /// <summary>
    /// Tiles the pot occupies. hazardTiles is built from the neighbours of these tiles, so this
    /// list must be filled before UpdateHazardTiles runs.
    /// </summary>
    private List<Tile> tiles = new List<Tile>();
    /// <summary>
    /// Puts the poison duration, coloured white, in place of the [SD0] placeholder in the base
    /// description.
    /// </summary>
    public override string LocalizedDescription => base.LocalizedDescription.Replace( "[SD0]", poisonDuration.Colorize( DCColors.whiteTag ) );

    protected override void UpdateHazardTiles() {
        // The ring is every neighbour of a footprint tile that is not itself part of the
        // footprint.
        hazardTiles.Clear();

        foreach ( var tile in tiles ) {
            foreach ( var tileNeighbour in tile.neighbours ) {
                if ( !tiles.Contains( tileNeighbour ) )
                    hazardTiles.Add( tileNeighbour );
            }
        }
    }

    public override void SetOnTile( Tile newTile ) {
        // Releases the old footprint before claiming the new one, so moving the pot leaves no
        // stale unit references on its old tiles.
        tiles.ForEach( tile => tile.ClearUnit() );
        tiles.Clear();

        base.SetOnTile( newTile );

        // Shifts the pot 1.5 units back on x and z to match the footprint, which extends left and
        // down from newTile.
        transform.position -= new Vector3( 1.5f, 0, 1.5f );

        tiles.Add( newTile );

        // The footprint is newTile plus its left, down and down-left (-1,-1) neighbours. Any of
        // these that fall outside the grid are skipped, so at an edge the pot covers fewer tiles.
        if ( Grid.GetTile( newTile.Coordinates + Vector2.left, out var otherTile ) )
            tiles.Add( otherTile );

        if ( Grid.GetTile( newTile.Coordinates + Vector2.down, out otherTile ) )
            tiles.Add( otherTile );

        if ( Grid.GetTile( newTile.Coordinates - Vector2.one, out otherTile ) )
            tiles.Add( otherTile );

        tiles.ForEach( tile => tile.unit = this );
        UpdateHazardTiles();
    }

    protected override void OnDeath() {
        // Queues the hazard as a reaction instead of running it at once, so BattleManager decides
        // when it plays.
        BattleManager.Instance.AddReaction( ExecuteHazard() );
    }

    protected override IEnumerator ExecuteHazard() {
        CameraController.Instance.WorldLookAt( UnitCenter );
        yield return YieldReturns.halfSecond;
        SpriteRenderer.SetSprite( destroyedSprite );

        Instantiate( splashParticle, transform.position, splashParticle.transform.rotation );

        foreach ( var tile in hazardTiles ) {
            var unit = tile.unit;

            if ( unit ) {
                DamageManager.SimpleDamageUnit( damage, unit, true );

                // Poison is added only to units that survived the damage.
                if ( unit.IsAlive )
                    DamageManager.TryToAddStatusEffect( unit, StatusEffectType.Poison, poisonDuration );

                CheckForObjectiveCompletion( unit );
            } else if ( tile.effect == null ) {
                var tileEffectInstance = Instantiate( tileEffect );
                tileEffectInstance.duration = 0;
                tile.SetEffect( tileEffectInstance );
            }
        }

        SpriteRenderer.sprite = brokenSprite;

        // The footprint is freed but made unwalkable, so the broken pot still blocks movement.
        tiles.ForEach( tile => {
            tile.ClearUnit();
            tile.SetWalkable( false );
        } );

        OnUnitDeath?.Invoke( this );
        BattleManager.Instance.OnUnitDeath( this );
    }
}
