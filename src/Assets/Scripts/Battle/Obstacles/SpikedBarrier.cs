/*
 * A barrier covering 2x2 tiles that ignores all damage. When placed, it shifts its transform by
 * -1.5 on x and z and claims its own tile plus the left, down and down-left neighbours. It also
 * records two effect tiles, starting from the down-left corner along the direction it faces.
 * Hovering shows the spike directions on those effect tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikedBarrier : SpikedHazard
{
    private List<Tile> tiles = new List<Tile>();
    private List<Tile> effectTiles = new List<Tile>();

    public override void OnHoverStart()
    {
        foreach (var tile in effectTiles)
        {
            foreach (var direction in spikeDirections)
            {
                // Directions are mirrored unless the barrier faces right, so the arrows match the
                // way it is placed.
                GridHighlighter.Instance.ShowMoveDirection(tile, FacingRight ? direction : direction.Mirrorred());
            }
        }
    }

    /// <summary>
    /// The empty overrides for both damage methods make the barrier indestructible by normal and
    /// minor damage.
    /// </summary>
    public override void Damage(int damage)
    {

    }

    public override void MinorDamage(int damage, bool isThorns = false)
    {

    }

    public override void SetOnTile(Tile newTile)
    {
        base.SetOnTile(newTile);

        transform.position -= new Vector3(1.5f, 0f, 1.5f);

        tiles.Add(newTile);

        // A neighbour that falls outside the grid is skipped, so near an edge fewer than four
        // tiles are claimed.
        if (Grid.GetTile(newTile.Coordinates + Vector2.left, out var leftTile))
        {
            tiles.Add(leftTile);
        }

        if (Grid.GetTile(newTile.Coordinates + Vector2.down, out var downTile))
        {
            tiles.Add(downTile);
        }

        if (Grid.GetTile(newTile.Coordinates - Vector2.one, out var diagonalTile))
        {
            tiles.Add(diagonalTile);
        }

        // Every claimed tile points back to this barrier, so occupancy checks treat all of them as
        // blocked.
        tiles.ForEach((tile) => tile.unit = this);

        // Example: placed at (5,5), the start is (4,4). Facing right adds (5,4); otherwise it adds
        // (4,5).
        var startCoord = CurrentTile.Coordinates - Vector2.one;
        effectTiles.Add(Grid.GetTile(startCoord));

        if (FacingRight)
        {
            effectTiles.Add(Grid.GetTile(startCoord + Vector2.right));
        }
        else
        {
            effectTiles.Add(Grid.GetTile(startCoord + Vector2.up));
        }
    }
}
