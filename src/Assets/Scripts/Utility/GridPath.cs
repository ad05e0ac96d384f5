/*
 * Holds an ordered list of tiles for a movement path, plus flags for whether it reaches its target
 * or was interrupted. It offers queries for the farthest tile a unit can stop on, and crop methods
 * that shorten the list in place.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GridPath
{
    public List<Tile> tiles = new List<Tile>();
    public bool reachesTarget;
    public bool interrupted;
	
    public int  Length   => tiles.Count;
    /// <summary>
    /// Needs at least one tile; an empty path throws here, unlike LastTile, which returns null.
    /// </summary>
    public Tile FirstTile => tiles[0];
    public Tile LastTile 
    { 
        get 
        { 
            return tiles.Count > 0 ? tiles[tiles.Count - 1] : null; 
        } 
    }

    public GridPath() {}
    
    /// <summary>
    /// Keeps the given list itself, not a copy, so cropping this path also changes the caller's
    /// list.
    /// </summary>
    public GridPath(List<Tile> _tiles, bool _bReachesTarget)
    {
        tiles = _tiles;
        reachesTarget = _bReachesTarget;
    }

    /// <summary>
    /// Clamps an index past the end to the last tile and logs an error. An empty path logs an error
    /// and returns null.
    /// </summary>
    public Tile GetStep(int step)
    {
        if (Length == 0)
        {
            Debug.LogError("The path is empty!");
            return null;
        }
        if (step >= Length)
        {
            Debug.LogError("Tried getting step outside of path length!");
            return tiles[Length - 1];
        }
        else
        {
            return tiles[step];
        }
    }

    public void CropLastStep()
    {
        tiles.RemoveAt(Length - 1);
    }

    /// <summary>
    /// Keeps the tiles before step. For example, length 5 and step 2 keeps tiles 0 and 1. A
    /// one-tile path is never cropped.
    /// </summary>
    public void CropOnStep(int step)
    {
        if ((Length == 1) || (step >= Length))
        {
            return;
        }
        tiles.RemoveRange(step, tiles.Count - step);
    }

    /// <summary>
    /// Looks at up to DeltaMovement tiles, doubled when sprinting; for example, 3 becomes 6. Each
    /// empty tile becomes the candidate. An occupied tile ends the search if it holds an
    /// opposite-team unit, a neutral unit the mover can't phase through, or an effect. Other
    /// occupied tiles are passed over without becoming the candidate.
    /// </summary>
    public Tile GetFarthestMovable(Unit unit, bool sprint)
    {
        Tile  farthestMovable = null;
        int farthestTile = unit.DeltaMovement;
        farthestTile *= sprint ? 2 : 1;
        
        for (int i = 0; i < Mathf.Min(farthestTile, Length); i++)
        {
            Tile tile = tiles[i];
            
            if (tile.unit == null)
            {
                farthestMovable = tile;
            }
            else if(tile.unit.IsOppositeTeam(unit) || tile.unit.team == Team.Neutral && !unit.Motor.phases || tile.effect != null)
            {
                return farthestMovable;
            }
        }

        return farthestMovable;
    }

    public Unit GetFirstObstacle()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].unit != null && tiles[i].unit.team == Team.Neutral)
				return tiles[i].unit;
        }

        return null;
    }

    /// <summary>
    /// Returns the index before the first tile holding a unit of another team (neutral included) or
    /// carrying an effect, or -1 if the first tile is blocked. With no blocker, DeltaMovement 2 and
    /// length 5, the result is min(2,5)-1 = 1.
    /// </summary>
    public int GetFarthestMovableIndex(Unit unit, bool sprint)
    {
        int farthestMovable = unit.DeltaMovement;
        farthestMovable *= sprint ? 2 : 1;

        for (int i = 0; i < Mathf.Min(farthestMovable, Length); i++)
        {
            if ((tiles[i].unit != null && tiles[i].unit.team != unit.team) || tiles[i].effect != null)
            {
                return i - 1;
            }
        }

        return Mathf.Min(farthestMovable, Length) - 1;
    }

    public Tile GetNextTile(Tile tile)
    {
        // A tile not on the path gives index -1, so the first tile is returned unless the path is
        // empty.
        int tileIndex = tiles.IndexOf(tile);

        if (tileIndex == tiles.Count - 1)
            return null;

        return tiles[tileIndex + 1];
    }

    public Tile GetFarthestAvailableTile()
    {
        for (int i = Length - 1; i >= 0; i--)
        {
            if (tiles[i].unit == null) return tiles[i];
        }

        return null;
    }

    /// <summary>
    /// Drops occupied tiles from the end until an empty tile becomes the last one.
    /// </summary>
    public void CropOnClosestAvailableTile()
    {
        for (int i = Length - 1; i >= 0; i--)
        {
            if (tiles[i].unit != null) tiles.RemoveAt(i);
            else break;
        }
    }

    public Tile GetTile(int index)
    {
        return tiles[index];
    }

    /// <summary>
    /// Keeps the first moveSteps tiles. For example, length 5 and moveSteps 3 keeps three. Unlike
    /// CropOnStep, this also crops one-tile paths.
    /// </summary>
    public void CropAfterStep(int moveSteps)
    {
        if ((tiles.Count <= moveSteps)) return;

        tiles.RemoveRange(moveSteps, tiles.Count - moveSteps);
    }
}
