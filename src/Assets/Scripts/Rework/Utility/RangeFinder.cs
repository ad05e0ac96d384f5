/*
 * Performs tile searches on the battle grid for movement and skill targeting. Most methods do a
 * breadth-first search over Tile.neighbours, growing one ring per unit of range and keeping lists
 * so no tile is handled twice; these lists are checked with List.Contains, which is linear in
 * their length. The movement searches accept walkable, non-impassable tiles that are empty or held
 * by a teammate, and stop growing past StopsMovement tiles. The skill searches filter occupied
 * tiles by TargetFilter relative to the caster's team. The linear and cone searches step along
 * grid coordinates through Grid.GetTile and return four lists, in the order Up and then clockwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RangeFinder
{
	/// <summary>
	/// Runs DeltaMovement rings; zero or negative movement returns an empty list. Empty tiles are
	/// added, and they keep spreading unless they stop movement. Tiles held by a teammate, or by a
	/// Neutral unit when Motor.phases is set, are added and always keep spreading. Tiles held by
	/// any other unit are neither added nor passed through. The start tile is not excluded, so from
	/// the second ring on it can be added again as a tile held by a teammate.
	/// </summary>
	public static List<Tile> GetMoveTilesForUnit(Unit unit)
	{
		List<Tile> sourceTiles = new List<Tile> { unit.CurrentTile };
		List<Tile> tilesInRange = new List<Tile>();

		int currentRange = unit.DeltaMovement;
		while (currentRange-- > 0)
		{
			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = 0; i < sourceTiles.Count; i++)
			{
				Tile sourceTile = sourceTiles[i];

				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					var neighbourTile = sourceTile.neighbours[j];
					if (tilesInRange.Contains(neighbourTile) == false && neighbourTile.walkable && !neighbourTile.IsImpassable)
					{
						if (neighbourTile.IsEmpty)
						{
							tilesInRange.Add(neighbourTile);
							if (!neighbourTile.StopsMovement)
								neighbourTiles.Add(neighbourTile);
						}
						else if (neighbourTile.unit.team == unit.team || (neighbourTile.unit.team == Team.Neutral && unit.Motor.phases))
						{
							tilesInRange.Add(neighbourTile);
							neighbourTiles.Add(neighbourTile);
						}
					}
				}
			}
			sourceTiles = neighbourTiles;
		}

		return tilesInRange;
	}

	/// <summary>
	/// Appends to allMoveTiles without clearing it first, and returns only the tiles found by this
	/// call.
	/// </summary>
	public static List<Tile> GetMoveTilesForUnit(Unit unit, List<Tile> allMoveTiles)
	{
		List<Tile> currentMoveTiles = GetMoveTilesForUnit(unit);
		allMoveTiles.AddRange(currentMoveTiles);
		return currentMoveTiles;
	}

	/// <summary>
	/// Searches twice the movement distance, then drops the tiles reached within plain movement.
	/// Unlike the move search, Neutral units always block here.
	/// </summary>
	public static List<Tile> GetSprintTilesForUnit(Unit unit)
	{
		List<Tile> sourceTiles = new List<Tile>() { unit.CurrentTile };
		List<Tile> tilesInRange = new List<Tile>();

		int currentRange = unit.DeltaMovement * 2;
		int moveCount = 0;
		while (currentRange-- > 0)
		{
			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = 0; i < sourceTiles.Count; i++)
			{
				Tile sourceTile = sourceTiles[i];

				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					var neighbourTile = sourceTile.neighbours[j];
					if (tilesInRange.Contains(neighbourTile) == false && neighbourTile.walkable && !neighbourTile.IsImpassable)
					{
						if (neighbourTile.IsEmpty)
						{
							tilesInRange.Add(neighbourTile);
							if (!neighbourTile.StopsMovement)
								neighbourTiles.Add(neighbourTile);
						}
						else if (neighbourTile.unit.team == unit.team)
						{
							tilesInRange.Add(neighbourTile);
							neighbourTiles.Add(neighbourTile);
						}
					}
				}
			}

			sourceTiles = neighbourTiles;
			// Within the loop body currentRange equals 2D-k after ring k, where D is
			// DeltaMovement, so this fires after ring D. With D=2, it records the count after ring
			// 2, and rings 3 and 4 remain.
			if (currentRange == unit.DeltaMovement)
				moveCount = tilesInRange.Count;
		}

		// Tiles are appended in ring order, so removing the first moveCount entries drops exactly
		// the rings inside plain movement.
		tilesInRange.RemoveRange(0, moveCount);
		return tilesInRange;
	}

	/// <summary>
	/// Clears all three output lists, then runs 2*DeltaMovement rings. Rings where currentRange is
	/// still above DeltaMovement go to moveTiles and the rest go to sprintTiles. With D=3, the
	/// currentRange values 6, 5, 4 are move rings and 3, 2, 1 are sprint rings. Because this is a
	/// do-while loop, D=0 still runs one ring, and that ring lands in sprintTiles.
	/// </summary>
	public static void GetMoveTilesForUnit(Unit unit, List<Tile> moveTiles, List<Tile> sprintTiles, List<Tile> allMoveTiles)
	{
		List<Tile> sourceTiles = new List<Tile>() { unit.CurrentTile };

		moveTiles.Clear(); sprintTiles.Clear(); allMoveTiles.Clear();

		int currentRange = unit.DeltaMovement * 2;
		do
		{
			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = 0; i < sourceTiles.Count; i++)
			{
				Tile sourceTile = sourceTiles[i];

				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					var neighbourTile = sourceTile.neighbours[j];
					if (moveTiles.Contains(neighbourTile) == false && sprintTiles.Contains(neighbourTile) == false && neighbourTile.walkable && !neighbourTile.IsImpassable)
					{
						if (neighbourTile.IsEmpty)
						{
							if (currentRange > unit.DeltaMovement)
								moveTiles.Add(neighbourTile);
							else
								sprintTiles.Add(neighbourTile);
							if (!neighbourTile.StopsMovement)
								neighbourTiles.Add(neighbourTile);
						}
						else if (neighbourTile.unit.team == unit.team)
						{
							if (currentRange > unit.DeltaMovement)
								moveTiles.Add(neighbourTile);
							else
								sprintTiles.Add(neighbourTile);
							// Unlike the single-list move search, a teammate's tile here stops
							// spreading when it stops movement.
							if (!neighbourTile.StopsMovement)
								neighbourTiles.Add(neighbourTile);
						}
					}
				}
			}

			sourceTiles = neighbourTiles;
		}
		while (--currentRange > 0);

		// Move tiles come first, then sprint tiles.
		allMoveTiles.AddRange(moveTiles); allMoveTiles.AddRange(sprintTiles);
	}

	/// <summary>
	/// useRange picks between minRange, maxRange and rangeFilter, and minAreaOfEffect,
	/// maxAreaOfEffect and effectFilter. Every tile that has been checked keeps spreading, whether
	/// or not it is walkable or occupied. Tiles are collected only when walkable and at a ring of
	/// minRange or more, so minRange 2 with maxRange 3 keeps rings 2 and 3 only.
	/// </summary>
	public static List<Tile> GetSpreadTilesForSkill(Unit caster, Skill skill, Tile tile, bool useRange = true)
	{
		int count = 0;

		List<Tile> tilesInRange = new List<Tile>();
		List<Tile> sourceTiles = new List<Tile>() { tile };
		List<Tile> tilesAlreadyChecked = new List<Tile>() { tile };

		int minRange = useRange ? skill.minRange : skill.minAreaOfEffect, maxRange = useRange ? skill.maxRange : skill.maxAreaOfEffect;
		TargetFilter filter = useRange ? skill.rangeFilter : skill.effectFilter;

		// The center tile counts only at range 0. An empty center is always added; an occupied one
		// must pass the filter, and the Empty filter has no case for it.
		if (minRange == 0)
		{
			if (tile.unit)
			{
				switch (filter)
				{
					case TargetFilter.All:
						tilesInRange.Add(tile); break;
					case TargetFilter.Allies:
						if (tile.unit.team == caster.team)
							tilesInRange.Add(tile); break;
					case TargetFilter.Enemies:
						if (tile.unit.IsOppositeTeam(caster))
							tilesInRange.Add(tile); break;
					case TargetFilter.Others:
						if (tile.unit.team != caster.team)
							tilesInRange.Add(tile); break;
				}
			}
			else
				tilesInRange.Add(tile);
		}

		while (maxRange-- > 0)
		{
			count++;
			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = sourceTiles.Count - 1; i >= 0; i--)
			{
				Tile sourceTile = sourceTiles[i];

				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					var neighbourTile = sourceTile.neighbours[j];
					if (tilesInRange.Contains(neighbourTile) == false && tilesAlreadyChecked.Contains(neighbourTile) == false)
					{
						tilesAlreadyChecked.Add(neighbourTile);

						if (count >= minRange && neighbourTile.walkable)
						{
							if (neighbourTile.unit != null)
							{
								switch (filter)
								{
									case TargetFilter.All:
										tilesInRange.Add(neighbourTile); break;
									case TargetFilter.Allies:
										if (neighbourTile.unit.team == caster.team)
											tilesInRange.Add(neighbourTile); break;
									case TargetFilter.Enemies:
										if (neighbourTile.unit.IsOppositeTeam(caster))
											tilesInRange.Add(neighbourTile); break;
									case TargetFilter.Others:
										if (neighbourTile.unit.team != caster.team)
											tilesInRange.Add(neighbourTile); break;
									// This case sits inside the occupied branch, so the Empty
									// filter never adds an occupied tile. Empty walkable tiles are
									// added under every filter through the else branch.
									case TargetFilter.Empty:
										if (neighbourTile.unit == null)
											tilesInRange.Add(neighbourTile); break;
								}
							}
							else
								tilesInRange.Add(neighbourTile);
						}

						neighbourTiles.Add(neighbourTile);
					}
				}
			}

			sourceTiles = neighbourTiles;
		}

		return tilesInRange;
	}

	/// <summary>
	/// addWithUnits=false leaves occupied tiles out of the result, and moveThroughUnits=false stops
	/// the search from spreading beyond them. Walkability decides only whether a tile is added,
	/// never whether the search spreads, and it is not checked for the center tile.
	/// </summary>
	public static List<Tile> GetTilesAroundTarget(Tile centerTile, int minRange, int maxRange, bool moveThroughUnits = true, bool addWithUnits = true)
	{
		int count = 0;

		List<Tile> tilesInRange = new List<Tile>();
		List<Tile> sourceTiles = new List<Tile>() { centerTile };
		List<Tile> tilesAlreadyChecked = new List<Tile>() { centerTile };

		if (minRange == 0 && (centerTile.IsEmpty | addWithUnits))
		{
			tilesInRange.Add(centerTile);
		}

		while (maxRange-- > 0)
		{
			count++;
			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = sourceTiles.Count - 1; i >= 0; i--)
			{
				Tile sourceTile = sourceTiles[i];

				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					var neighbourTile = sourceTile.neighbours[j];
					if (!tilesInRange.Contains(neighbourTile) && !tilesAlreadyChecked.Contains(neighbourTile))
					{
						if (count >= minRange && neighbourTile.walkable && (neighbourTile.IsEmpty | addWithUnits))
							tilesInRange.Add(neighbourTile);

						tilesAlreadyChecked.Add(neighbourTile);
						if (neighbourTile.IsEmpty | moveThroughUnits)
							neighbourTiles.Add(neighbourTile);
					}
				}
			}

			sourceTiles = neighbourTiles;
		}

		return tilesInRange;
	}

	/// <summary>
	/// For each direction, the range settings give the length of the strip and the area settings
	/// give its width. Each list is reversed, so the farthest step comes first. Tiles held by units
	/// that fail rangeFilter are then removed; empty tiles are always kept, and All keeps every
	/// tile.
	/// </summary>
	public static List<List<Tile>> GetLinearTilesForSkill(Unit caster, Skill skill, Tile centerTile)
	{
		List<List<Tile>> tiles = new List<List<Tile>>(4);
		LookDirection direction = LookDirection.Up;

		for (int i = 0; i < 4; i++)
		{
			tiles.Add(new List<Tile>());
			tiles[i] = GetTilesInDirection(centerTile, direction, skill.minRange, skill.maxRange, skill.minAreaOfEffect, skill.maxAreaOfEffect);
			tiles[i].Reverse();
			direction = direction.RotateClockwise();
		}

		for (int i = 0; i < 4; i++)
		{
			switch (skill.rangeFilter)
			{
				case TargetFilter.Allies:
					tiles[i].RemoveAll(t => t.unit != null && t.unit.team != caster.team);
					break;
				case TargetFilter.Enemies:
					tiles[i].RemoveAll(t => t.unit != null && !t.unit.IsOppositeTeam(caster));
					break;
				case TargetFilter.Empty:
					tiles[i].RemoveAll(t => t.unit != null);
					break;
				case TargetFilter.Others:
					tiles[i].RemoveAll(t => t.unit != null && t.unit.team == caster.team);
					break;
			}
		}

		return tiles;
	}

	/// <summary>
	/// Step 0 is startingTile itself, so the walk covers maxRange+1 rows. Each row from minRange
	/// onward spreads sideways along the perpendicular, using offsets from -maxWidth to maxWidth
	/// with |w| at least minWidth. With maxWidth 1 and minWidth 0 a row has three tiles; with
	/// minWidth 1 only the two side tiles are kept. The walk ends at the grid edge, or at an
	/// unwalkable tile when passThroughUnwalkable is false.
	/// </summary>
	public static List<Tile> GetTilesInDirection(Tile startingTile, LookDirection direction, int minRange, int maxRange, int minWidth = 0, int maxWidth = 0, bool moveThroughUnits = true, bool addWithUnits = true, bool passThroughUnwalkable = true)
	{
		Tile currentTile = startingTile;
		List<Tile> affectedTiles = new List<Tile>();

		Vector2 lookVector2 = direction.RotateClockwise().ToVector2();
		for (int i = 0; i <= maxRange; i++)
		{
			if (i >= minRange)
			{
				for (int w = -maxWidth; w <= maxWidth; w++)
				{
					if (Mathf.Abs(w) >= minWidth && Grid.GetTile(currentTile.Coordinates + (lookVector2 * w), out Tile scopedTile) && (scopedTile.IsEmpty | addWithUnits))
					{
						affectedTiles.Add(scopedTile);
					}
				}
				// When units block, the row of the first occupied tile past the start is still
				// added before the walk stops.
				if (currentTile.unit && !moveThroughUnits && currentTile != startingTile)
					break;
			}

			if (!Grid.GetTile(currentTile.Coordinates + direction.AsGridDirection(), out Tile nextTile) || !nextTile.walkable && !passThroughUnwalkable)
			{
				break;
			}

			currentTile = nextTile;
		}

		return affectedTiles;
	}

	/// <summary>
	/// Unlike the linear version, the lists are not reversed, so the nearest rows come first.
	/// </summary>
	public static List<List<Tile>> GetConeTilesForSkill(Unit caster, Skill skill, Tile centerTile, bool moveThroughUnits = true, bool addWithUnit = true)
	{
		List<List<Tile>> tiles = new List<List<Tile>>(4);
		LookDirection direction = LookDirection.Up;

		for (int i = 0; i < 4; i++)
		{
			tiles.Add(new List<Tile>());
			tiles[i] = GetConeTilesInDirection(centerTile, direction, skill.minRange, skill.maxRange);
			direction = direction.RotateClockwise();
		}

		for (int i = 0; i < 4; i++)
		{
			switch (skill.rangeFilter)
			{
				case TargetFilter.Allies:
					tiles[i].RemoveAll(t => t.unit != null && t.unit.team != caster.team);
					break;
				case TargetFilter.Enemies:
					tiles[i].RemoveAll(t => t.unit != null && !t.unit.IsOppositeTeam(caster));
					break;
				case TargetFilter.Empty:
					tiles[i].RemoveAll(t => t.unit != null);
					break;
				case TargetFilter.Others:
					tiles[i].RemoveAll(t => t.unit != null && t.unit.team == caster.team);
					break;
			}
		}

		return tiles;
	}

	/// <summary>
	/// rangeCounter always equals i, and row i spans offsets from -(i-1) to i-1. Row 0 is therefore
	/// empty and the center tile is never included, while rows 1, 2 and 3 hold 1, 3 and 5 tiles.
	/// Rows before minRange are skipped, and Contains keeps out duplicates.
	/// </summary>
	public static List<Tile> GetConeTilesInDirection(Tile centerTile, LookDirection direction, int minRange, int maxRange, bool moveThroughUnits = true, bool addWithUnits = true, bool passThroughUnwalkable = true)
	{
		int rangeCounter = -1;
		Vector2 currentPos = centerTile.Coordinates;
		Vector2 lookDirectionAsWorldDirection = direction.RotateClockwise().ToVector2();
		List<Tile> affectedTiles = new List<Tile>();
		for (int i = 0; i <= maxRange; i++)
		{
			rangeCounter++;
			if (i < minRange)
			{
				currentPos += direction.AsGridDirection();
				continue;
			}

			for (int j = -rangeCounter + 1; j <= rangeCounter - 1; j++)
			{
				if (Grid.GetTile(currentPos + (lookDirectionAsWorldDirection * j), out Tile scopedTile) && !affectedTiles.Contains(scopedTile) && (scopedTile.IsEmpty | addWithUnits))
					affectedTiles.Add(scopedTile);
			}
			currentPos += direction.AsGridDirection();
		}

		return affectedTiles;
	}

	/// <summary>
	/// Spreads through every neighbour, whether walkable or occupied, and collects the units on
	/// rings from minRange up to maxRange. With minRange 0 the center tile's unit is read and
	/// filtered directly, so the center needs a unit there. The Empty filter only logs a message
	/// and never adds a unit.
	/// </summary>
	public static List<Unit> GetUnitsAroundTarget(Tile centerTile, Unit referenceUnit, int minRange, int maxRange, TargetFilter filter)
	{
		int count = 0;

		List<Tile> tilesInRange = new List<Tile>();
		List<Tile> sourceTiles = new List<Tile>();
		List<Unit> units = new List<Unit>();

		sourceTiles.Add(centerTile);
		tilesInRange.Add(centerTile);

		if (minRange == 0)
		{
			Unit scopedUnit = centerTile.unit;
			switch (filter)
			{
				case TargetFilter.All:
					units.Add(scopedUnit); break;
				case TargetFilter.Allies:
					if (scopedUnit.team == referenceUnit.team)
						units.Add(scopedUnit); break;
				case TargetFilter.Enemies:
					if (scopedUnit.IsOppositeTeam(referenceUnit))
						units.Add(scopedUnit); break;
				case TargetFilter.Empty:
					Debug.Log("Tried to get units with a target filter of empty. This shouldn`t happen"); break;
				case TargetFilter.Others:
					if (scopedUnit.team != referenceUnit.team)
						units.Add(scopedUnit); break;
			}
		}

		while (maxRange-- > 0)
		{
			count++;

			List<Tile> neighbourTiles = new List<Tile>();

			for (int i = sourceTiles.Count - 1; i >= 0; i--)
			{
				Tile sourceTile = sourceTiles[i];
				for (int j = 0; j < sourceTile.neighbours.Count; j++)
				{
					Tile neighbourTile = sourceTile.neighbours[j];
					if (!tilesInRange.Contains(neighbourTile))
					{
						if (count >= minRange)
						{
							if (neighbourTile.unit != null)
							{
								Unit scopedUnit = neighbourTile.unit;
								switch (filter)
								{
									case TargetFilter.All:
										units.Add(scopedUnit); break;
									case TargetFilter.Allies:
										if (scopedUnit.team == referenceUnit.team)
											units.Add(scopedUnit); break;
									case TargetFilter.Enemies:
										if (scopedUnit.IsOppositeTeam(referenceUnit))
											units.Add(scopedUnit); break;
									case TargetFilter.Empty:
										Debug.Log("Tried to get units with a target filter of empty. This shouldn`t happen"); break;
									case TargetFilter.Others:
										if (scopedUnit.team != referenceUnit.team)
											units.Add(scopedUnit); break;
								}
							}
						}

						tilesInRange.Add(neighbourTile);
						neighbourTiles.Add(neighbourTile);
					}
				}
			}
			sourceTiles = neighbourTiles;
		}

		return units;
	}

	/// <summary>
	/// Returns only ring 1, the tiles next to centerTile. Calling Remove before Insert keeps
	/// referenceUnit from appearing twice and moves it to the front. The final filter can drop it
	/// too, so index 0 holds referenceUnit only if it can perform an action.
	/// </summary>
	public static List<Unit> GetTeamSkillUnits(Tile centerTile, Unit referenceUnit)
	{
		var affectedUnits = GetUnitsAroundTarget(centerTile, referenceUnit, 1, 1, TargetFilter.Allies);
		affectedUnits.Remove(referenceUnit);
		affectedUnits.Insert(0, referenceUnit);
		affectedUnits.RemoveAll(u => !u.CanPerformAction);
		return affectedUnits;
	}

	/// <summary>
	/// Gathers referenceUnit's allies next to centerTile with referenceUnit placed first, then
	/// removes any that are stunned, asleep, charmed or out of action points.
	/// </summary>
	public static List<Unit> GetEnemyTeamSkillUnits(Tile centerTile, Unit referenceUnit)
	{
		List<Unit> allNearbyUnits = GetUnitsAroundTarget(centerTile, referenceUnit, 1, 1, TargetFilter.Allies);
		allNearbyUnits.Remove(referenceUnit);
		allNearbyUnits.Insert(0, referenceUnit);
		allNearbyUnits.RemoveAll(u => u.HasStatusEffect(StatusEffectType.Stun) || u.HasStatusEffect(StatusEffectType.Sleep) || u.HasStatusEffect(StatusEffectType.Charm));
		allNearbyUnits.RemoveAll(u => u.ActionPoints == 0);
		return allNearbyUnits;
	}
}
