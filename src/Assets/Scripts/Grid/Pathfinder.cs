/*
 * Finds tile paths across the grid with A* variants that differ in which neighbours are allowed
 * and how step costs are weighted. Search state is kept on the tiles themselves (gCost, hCost,
 * parent), so every search overwrites those fields and RetracePath reads the parent chain the
 * search just wrote. The threaded entry points run the same searches on a new thread and invoke
 * the callback on that thread. Open and closed sets are plain lists, so each step scans the open
 * set linearly to pick the tile with the lowest FCost, with ties broken by the lower hCost.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Pathfinder {
  private static Thread PathfindThread;
  /// <summary>
  /// Reflects only the most recently started thread, and only while it is in the Running state.
  /// </summary>
  public static bool ProcessingPath => PathfindThread != null && PathfindThread.ThreadState == ThreadState.Running;

  public static GridPath GetPath(Unit movingUnit, Tile targetTile) {
    return CalculatePath(movingUnit, targetTile);
  }

  public static GridPath GetMovePath(Unit unit, Tile endTile, List<Tile> moveTiles) {
    // The error is only logged; the constrained search still runs.
    if (endTile.unit != null) {
      Debug.LogError("Tried to get a MovePath to a tile that already contains a unit. Use GetPath instead.");
    }

    return CalculateMovePathConstrained(unit, endTile, moveTiles);
  }

  public static void GetMovePathThreaded(Unit unit, Tile endTile, System.Action<GridPath> OnComplete) {
    // OnComplete is invoked on the worker thread, not on the main thread.
    PathfindThread = new Thread(() => {
      GridPath gridPath = CalculateMovePath(unit, endTile);
      OnComplete?.Invoke(gridPath);
    });

    PathfindThread.Start();
  }

  public static void GetPathThreaded(Unit movingUnit, Tile endNode, System.Action<GridPath> OnGetPathCompleted) {
    PathfindThread = new Thread(() => {
      GridPath gridPath = CalculatePath(movingUnit, endNode);

      OnGetPathCompleted.Invoke(gridPath);
    });

    PathfindThread.Start();
  }

  public static GridPath GetObstructedPath(Tile startTile, Tile endTile) {
    return CalculateObstructedPath(startTile, endTile);
  }

  private static GridPath CalculatePath(Unit movingUnit, Tile endTile) {
    var openSet = new List<Tile>() { movingUnit.CurrentTile };
    var closedSet = new List<Tile>();
    while (openSet.Count > 0) {
      Tile currentTile = openSet[0];
      foreach (Tile tile in openSet) {
        // Example: two tiles with FCost 7 and hCost 3 and 2: the one with hCost 2 wins because it
        // is estimated to be closer to the target.
        if (tile.FCost < currentTile.FCost || (tile.FCost == currentTile.FCost && tile.hCost < currentTile.hCost)) {
          currentTile = tile;
        }
      }

      openSet.Remove(currentTile);
      closedSet.Add(currentTile);

      foreach (var neighbour in currentTile.neighbours) {
        // Skips unwalkable or closed tiles, opposing-team tiles unless that tile is the target
        // itself, and neutral-unit tiles unless the mover phases.
        if (!neighbour.walkable || closedSet.Contains(neighbour) || (neighbour != endTile && neighbour.unit != null && neighbour.unit.IsOppositeTeam(movingUnit)) || (neighbour.unit != null && neighbour.unit.team == Team.Neutral && !movingUnit.Motor.phases)) {
          continue;
        }

        int newCostToNeighbour = currentTile.gCost + currentTile.DistanceTo(neighbour);
        if (neighbour.effect != null && neighbour.effect.StopsMovement) {
          // A movement-stopping effect makes the tile very expensive, so the search routes around
          // it whenever another way exists.
          newCostToNeighbour += 100;
        }

        if(neighbour.unit != null && neighbour.unit.team == movingUnit.team) {
          // Tiles held by allies cost 3 more, so paths prefer empty tiles but may still pass
          // through teammates.
          newCostToNeighbour += 3;
        }
        
        // Costs are set on first discovery or when a cheaper route is found; the parent link
        // records which tile that route came from.
        if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
          neighbour.gCost = newCostToNeighbour;
          neighbour.hCost = neighbour.DistanceTo(endTile);
          neighbour.parent = currentTile;
        }

        // Returns as soon as the target is discovered as a neighbour, before it is taken from the
        // open set.
        if (neighbour == endTile) {
          return RetracePath(movingUnit.CurrentTile, endTile);
        }

        if (!openSet.Contains(neighbour)) {
          openSet.Add(neighbour);
        }
      }
    }

    Debug.Log("Could not calculate a path to the end tile.");
    // Failure here returns a GridPath, whereas the two move-path searches return null.
    return new GridPath(null, false); // Could not calculate a path
  }

  private static GridPath CalculateMovePath(Unit movingUnit, Tile endTile) {
    var openSet = new List<Tile> { movingUnit.CurrentTile };
    var closedSet = new List<Tile>();
    while (openSet.Count > 0) {
      var currentTile = openSet[0];
      foreach (var tile in openSet) {
        if (tile.FCost < currentTile.FCost || (tile.FCost == currentTile.FCost && tile.hCost < currentTile.hCost)) {
          currentTile = tile;
        }
      }

      // Finishes only when the target is the cheapest open tile, after its cost has been settled.
      if (currentTile == endTile) {
        return RetracePath(movingUnit.CurrentTile, endTile);
      }

      openSet.Remove(currentTile);
      closedSet.Add(currentTile);

      foreach (var neighbour in currentTile.neighbours) {
        // Any opposing-team tile is skipped, including the target, and so is a neutral-unit tile
        // unless the mover phases.
        if (!neighbour.walkable || closedSet.Contains(neighbour) || (neighbour.unit && (neighbour.unit.IsOppositeTeam(movingUnit) || (neighbour.unit.team == Team.Neutral && !movingUnit.Motor.phases)))) {
          continue;
        }

        var newCostToNeighbour = currentTile.gCost + currentTile.DistanceTo(neighbour);

        // Phasing movers ignore tile effects. Otherwise, with DeltaMovement 4, a step of 1 onto an
        // empty stopping tile costs 1 + 3 = 4, onto an occupied one 1 + 100 = 101, and onto a
        // non-stopping effect 1 - 1 = 0.
        if (neighbour.effect != null && !movingUnit.Motor.phases) {
          if(neighbour.StopsMovement) {
            newCostToNeighbour += neighbour.unit == null ? movingUnit.DeltaMovement - 1 : 100;
          } else {
            newCostToNeighbour--;
          }
        }

        if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
          neighbour.gCost = newCostToNeighbour;
          neighbour.hCost = neighbour.DistanceTo(endTile);
          neighbour.parent = currentTile;
        }

        if (!openSet.Contains(neighbour)) {
          openSet.Add(neighbour);
        }
      }
    }

    Debug.Log("Could not find MovePath");
    return null; // Could not calculate a path
  }

  private static GridPath CalculateMovePathConstrained(Unit movingUnit, Tile endTile, List<Tile> moveTiles) {
    var openSet = new List<Tile> { movingUnit.CurrentTile };
    var closedSet = new List<Tile>();
    while (openSet.Count > 0) {
      Tile currentTile = openSet[0];
      foreach (Tile tile in openSet) {
        if (tile.FCost < currentTile.FCost || (tile.FCost == currentTile.FCost && tile.hCost < currentTile.hCost)) {
          currentTile = tile;
        }
      }

      if (currentTile == endTile) {
        return RetracePath(movingUnit.CurrentTile, endTile);
      }

      openSet.Remove(currentTile);
      closedSet.Add(currentTile);

      foreach (Tile neighbour in currentTile.neighbours) {
        // Only tiles in moveTiles are considered, so the result never leaves the precomputed move
        // range.
        if (!moveTiles.Contains(neighbour) || !neighbour.walkable || closedSet.Contains(neighbour) || (neighbour.unit && (neighbour.unit.IsOppositeTeam(movingUnit) || (neighbour.unit.team == Team.Neutral && !movingUnit.Motor.phases)))) {
          continue;
        };

        int newCostToNeighbour = currentTile.gCost + currentTile.DistanceTo(neighbour);
        // Effect costs are applied whether or not the mover phases.
        if (neighbour.effect != null) {
          if(neighbour.StopsMovement) {
            newCostToNeighbour += neighbour.unit == null ? movingUnit.DeltaMovement - 1 : 100;
          } else {
            newCostToNeighbour--;
          }
        }

        if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
          neighbour.gCost = newCostToNeighbour;
          neighbour.hCost = neighbour.DistanceTo(endTile);
          neighbour.parent = currentTile;
        }

        if (!openSet.Contains(neighbour)) {
          openSet.Add(neighbour);
        }
      }
    }

    Debug.Log("Could not find MovePath");
    return null; // Could not calculate a path
  }

  private static GridPath CalculateObstructedPath(Tile startTile, Tile endTile) {
    List<Tile> openSet = new() { startTile };
    List<Tile> closedSet = new();
    while (openSet.Count > 0) {
      var currentTile = openSet[0];
      for (var i = 1; i < openSet.Count; i++) {
        if (openSet[i].FCost < currentTile.FCost || (openSet[i].FCost == currentTile.FCost && openSet[i].hCost < currentTile.hCost)) {
          currentTile = openSet[i];
        }
      }

      openSet.Remove(currentTile);
      closedSet.Add(currentTile);

      // Checked after the tile is moved to the closed set, so the target is finished only once it
      // is the cheapest open tile.
      if (currentTile == endTile) {
        return RetracePath(startTile, endTile);
      }

      for (int i = 0; i < currentTile.neighbours.Count; i++) {
        var neighbour = currentTile.neighbours[i];
        // Units and teams are ignored; only walkability and movement-stopping effects block this
        // search.
        if (neighbour.walkable == false || closedSet.Contains(neighbour) || neighbour.StopsMovement) {
          continue;
        }

        var newCostToNeighbour = currentTile.gCost + currentTile.DistanceTo(neighbour);
        if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour)) {
          neighbour.gCost = newCostToNeighbour;
          neighbour.hCost = neighbour.DistanceTo(endTile);
          neighbour.parent = currentTile;
        }

        if (!openSet.Contains(neighbour)) {
          openSet.Add(neighbour);
        }
      }
    }

    Debug.Log("Obstructed path not found! Returning dirty");
    return new GridPath(null, false); // Could not calculate a path
  }

  /// <summary>
  /// Walks parent links back from endTile until startTile is reached; the start tile is left out
  /// and the end tile is included.
  /// </summary>
  private static GridPath RetracePath(Tile startTile, Tile endTile) {
    GridPath gridPath = new() {
      reachesTarget = true
    };

    Tile currentTile = endTile;
    while (startTile != currentTile) {
      gridPath.tiles.Add(currentTile);
      currentTile = currentTile.parent;
      // Marks the path interrupted if any tile strictly between start and end stops movement; the
      // end tile itself is not checked.
      if (currentTile != startTile && currentTile.StopsMovement) {
        gridPath.interrupted = true;
      }
    }

    // Tiles were collected end-first, so reversing puts them in walking order from the tile next
    // to the start through to the target.
    gridPath.tiles.Reverse();

    return gridPath;
  }
}
