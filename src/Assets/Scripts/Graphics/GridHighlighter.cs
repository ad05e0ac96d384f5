/*
 * Draws the battle grid's visual cues: unit and tile highlight particles, path segments with
 * warning and error markers, push arrows, delayed-skill tile markers and team-attack effects.
 * Nearly all of these come from pools that EditorSetup builds ahead of time and keeps in
 * serialized lists, which the Show and Highlight methods reposition and toggle rather than create
 * or destroy. The mouse-over particle system is shared by unit and tile highlights, so the latest
 * call wins. Start subscribes hide and highlight handlers to scene-change and battle messages, and
 * OnDestroy removes the same pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GridHighlighter : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; a later instance leaves it unchanged but stays alive.
	/// </summary>
	public static         GridHighlighter Instance;
	
	public                Gradient        blueGradient;
	public                Gradient        redGradient;
	public                Gradient        purpleGradient;
	public                Gradient        whiteGradient;
	public                Gradient        greenGradient;
	public                Gradient        yellowGradient;
	
	/// <summary>
	/// Prefabs copied by EditorSetup and by the pools that grow at runtime.
	/// </summary>
	[SerializeField] private GameObject   pushArrowPrefab;
	[SerializeField] private GameObject   particlesPrefab;
	[SerializeField] private GameObject   skillTilePrefab;
	[SerializeField] private GameObject   pathErrortPrefab;
	[SerializeField] private GameObject   pathWarningPrefab;
	[SerializeField] private GameObject   pathHighlightPrefab;
	
	[SerializeField] private ParticleSystem activeUnitParticles;
	[SerializeField] private ParticleSystem selectedUnitParticles;
	[SerializeField] private ParticleSystem mouseOverParticles;
	
	/// <summary>
	/// A single marker placed on the first tile in a highlighted path that stops movement.
	/// </summary>
	[SerializeField] private GameObject     pathErrorObject;
	
	/// <summary>
	/// Working list for HighlightDelayedSkills, holding each affected tile once; cleared by
	/// HideDelayedSkillsHighlight.
	/// </summary>
	[SerializeField] private List<Tile>           skillTiles          = new List<Tile>(16);
	[SerializeField] private List<GameObject>     pushArrows          = new List<GameObject>(16);
	[SerializeField] private List<GameObject>     skillHighlights     = new List<GameObject>(16);
	[SerializeField] private List<GameObject>     pathWarningObjects  = new List<GameObject>(16);
	[SerializeField] private List<ParticleSystem> pathParticles       = new List<ParticleSystem>(16);
	[SerializeField] private List<ParticleSystem> teamAttackParticles = new List<ParticleSystem>(4);
	
	/// <summary>
	/// Next free slot in pushArrows; ShowMoveDirection advances it and HideMoveDirections resets it
	/// to zero.
	/// </summary>
	private                  int            pushArrowIndex;
	
	private void Awake()
	{
		if (Instance != null) return;
		Instance = this;
	}

	/// <summary>
	/// Run from the inspector's context menu to build the pools as scene objects stored in the
	/// serialized fields. Each run appends another 16 highlights, arrows, warnings and path
	/// particles, plus 4 team particles.
	/// </summary>
	[ContextMenu("Setup")]
	private void EditorSetup()
	{
		pathErrorObject = Instantiate(pathErrortPrefab, transform);
		
		activeUnitParticles = Instantiate(particlesPrefab).GetComponent<ParticleSystem>();
		selectedUnitParticles = Instantiate(particlesPrefab).GetComponent<ParticleSystem>();
		mouseOverParticles = Instantiate(particlesPrefab).GetComponent<ParticleSystem>();

		for (int i = 0; i < 16; i++)
		{
			skillHighlights.Add(Instantiate(skillTilePrefab, transform));
			skillHighlights[i].SetActive(false);
		}
		for (int i = 0; i < 16; i++)
		{
			pushArrows.Add(Instantiate(pushArrowPrefab, transform));
			pushArrows[i].SetActive(false);
		}

		for (int i = 0; i < 16; i++)
		{
			pathWarningObjects.Add(Instantiate(pathWarningPrefab, transform));
			pathWarningObjects[i].SetActive(false);
		}

		activeUnitParticles.name = "PlayingUnitParticles";
		selectedUnitParticles.name = "SelectedUnitParticles";
		mouseOverParticles.name = "MouseOverParticles";
		
		activeUnitParticles.transform.SetParent(transform, false);
		selectedUnitParticles.transform.SetParent(transform, false);
		mouseOverParticles.transform.SetParent(transform, false);
		activeUnitParticles.gameObject.SetActive(false);
		selectedUnitParticles.gameObject.SetActive(false);
		mouseOverParticles.gameObject.SetActive(false);
		
		pathErrorObject.SetActive(false);
		for (int i = 0; i < 16; i++)
		{
			// The ParticleSystem sits on a child of the prefab, so HighlightPath moves the child's
			// parent.
			ParticleSystem particle = Instantiate(pathHighlightPrefab, transform).GetComponentInChildren<ParticleSystem>();
			particle.gameObject.SetActive(false);
			pathParticles.Add(particle);
		}

		for (int i = 0; i < 4; i++)
		{
			InstantiateTeamSkillParticle();
		}
	}

	private void Start()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, HideAllParticles);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, HideMoveDirections);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, HideDelayedSkillsHighlight);
		
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimStarted, HideAllParticles);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, HideAllParticles);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartedAction, HideTeamSkill);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerStartedAction, HideAllParticles);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, OnActiveUnitChanged);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.InspectedUnitChanged, OnInspectedUnitChanged);
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, HideAllParticles);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, HideMoveDirections);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, HideDelayedSkillsHighlight);
		
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimStarted, HideAllParticles);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, HideAllParticles);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartedAction, HideTeamSkill);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerStartedAction, HideAllParticles);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, OnActiveUnitChanged);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.InspectedUnitChanged, OnInspectedUnitChanged);
	}
	
	/// <summary>
	/// Handler for ActiveUnitChanged; it tints the active-unit particles by the unit's team.
	/// </summary>
	private void OnActiveUnitChanged(Unit unit) { HighlightUnit(unit, UnitHighlightMode.Active); }
	private void OnInspectedUnitChanged(Unit unit)
	{
		// A null or destroyed unit is ignored, and the previous mouse-over highlight is left in
		// place.
		if (unit)
			HighlightUnit(unit, UnitHighlightMode.MouseOver);
	}

	/// <summary>
	/// Makes a standalone marker outside the pool. Nothing here keeps or hides it, so the caller
	/// owns and destroys it.
	/// </summary>
	public GameObject CreateSkillTile(Vector3 position)
	{
		GameObject skillTile = Instantiate(
			skillTilePrefab,
			position,
			skillTilePrefab.transform.rotation,
			transform);

		return skillTile;
	}

	/// <summary>
	/// Shows one marker per distinct tile hit by any delayed skill. Old markers are hidden first.
	/// For example, skills covering {A,B} and {B,C} give three markers. The pool grows when there
	/// are more tiles than marker objects.
	/// </summary>
	public void HighlightDelayedSkills(List<DelayedSkill> delayedSkills)
	{
		// Also empties skillTiles, or tiles from the previous call would stay marked.
		HideDelayedSkillsHighlight();

		for (int i = 0; i < delayedSkills.Count; i++)
		{
			List<Tile> affectedTiles = delayedSkills[i].affectedTiles;
			
			for (int j = 0; j < affectedTiles.Count; j++)
			{
				Tile tile = affectedTiles[j];
				if(!skillTiles.Contains(tile))
					skillTiles.Add(tile);
			}
		}

		for (int i = 0; i < skillTiles.Count; i++)
		{
			if (i >= skillHighlights.Count)
				skillHighlights.Add(Instantiate(skillTilePrefab, transform));

			Tile          tile  = skillTiles[i];
			GameObject skillHighlight = skillHighlights[i];
			skillHighlight.transform.position = tile.transform.position;
			skillHighlight.SetActive(true);
		}
	}

	public void HideDelayedSkillsHighlight()
	{
		skillTiles.Clear();
		// Hides every pooled marker, including any added at runtime.
		for (int i = 0; i < skillHighlights.Count; i++)
		{
			skillHighlights[i].gameObject.SetActive(false);
		}
	}	

	/// <summary>
	/// Moves the chosen particle system onto the unit and tints it blue for player units and red
	/// for any other team. A mode not covered by the switch falls back to the active-unit
	/// particles.
	/// </summary>
	public void HighlightUnit(Unit unit, UnitHighlightMode unitHighlightMode)
	{
		ParticleSystem particles;
		switch (unitHighlightMode)
		{
			case UnitHighlightMode.Active: particles      = activeUnitParticles; break;
			case UnitHighlightMode.MouseOver: particles   = mouseOverParticles; break;
			case UnitHighlightMode.Selection: particles   = selectedUnitParticles; break;
			default:                          particles   = activeUnitParticles; break;
		}

		// The module is a handle, so setting its color changes the particle system itself.
		ParticleSystem.ColorOverLifetimeModule module = particles.colorOverLifetime;
		module.color = unit.team == Team.Player ? blueGradient : redGradient;
		particles.transform.position = unit.transform.position;
		particles.gameObject.SetActive(true);
	}
	
	public void HideActiveUnitParticles()
	{
		if (activeUnitParticles)
			activeUnitParticles.gameObject.SetActive(false);
	}
	public void HideMouseOverParticles()
	{
		if (mouseOverParticles)
			mouseOverParticles.gameObject.SetActive(false);
	}
	public void HideSelectedUnitParticles()
	{
		if(selectedUnitParticles)
			selectedUnitParticles.gameObject.SetActive(false);
	}	
	/// <summary>
	/// Hides all three unit particle systems. Each is null-checked because the handler can run
	/// while objects are being torn down.
	/// </summary>
	public void HideAllParticles()
	{
		if (activeUnitParticles)
			activeUnitParticles.gameObject.SetActive(false);
		if(selectedUnitParticles)
			selectedUnitParticles.gameObject.SetActive(false);
		if (mouseOverParticles)
			mouseOverParticles.gameObject.SetActive(false);
	}

	/// <summary>
	/// Chooses the hover look for a tile. An occupied tile highlights its unit. A tile with an
	/// effect gets red (Attack) if it stops movement and blue (Movement) if not. Any other tile
	/// gets white.
	/// </summary>
	public void HighlightTileDefault(Tile tile)
	{
		if (tile.unit)
			HighlightUnit(tile.unit, UnitHighlightMode.MouseOver);
		else if (tile.effect)
			HighlightTile(tile, tile.StopsMovement ? TileHighlightMode.Attack : TileHighlightMode.Movement);
		else
			HighlightTile(tile, TileHighlightMode.Normal);
	}

	/// <summary>
	/// Uses the shared mouse-over particles, so this replaces any mouse-over unit highlight. A mode
	/// missing from the switch keeps the last gradient set.
	/// </summary>
	public void HighlightTile(Tile tile, TileHighlightMode highlightMode)
	{
		ParticleSystem.ColorOverLifetimeModule module = mouseOverParticles.colorOverLifetime;
		switch (highlightMode)
		{
			case TileHighlightMode.Normal: module.color	       = whiteGradient; break;
			case TileHighlightMode.Movement: module.color      = blueGradient; break;
			case TileHighlightMode.Sprint: module.color        = yellowGradient; break;
			case TileHighlightMode.Attack: module.color        = redGradient; break;
			case TileHighlightMode.AreaOfEffect: module.color  = greenGradient; break;
			case TileHighlightMode.TileEffect: module.color    = redGradient; break;
		}

		mouseOverParticles.transform.position = tile.transform.position;
		mouseOverParticles.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Places one team-attack effect per instigator, halfway between the instigator and the target
	/// and facing from the instigator's tile toward the target. Slots are used in order from the
	/// first inactive particle. When none is inactive, use starts at the last slot.
	/// </summary>
	public void ShowTeamSkill(Tile targetTile, List<Unit> instigators)
	{
		ParticleSystem free = teamAttackParticles.Find(particle => !particle.gameObject.activeSelf);
		int index = teamAttackParticles.IndexOf(free);

		if (index < 0)
			index = teamAttackParticles.Count - 1;

		for (int i = 0; i < instigators.Count; i++)
		{
			// Grows the pool whenever there is no slot after the current one. For example, with 4
			// particles and no free slot, index 3 adds a fifth before slot 3 is used.
			if (index + 1 >= teamAttackParticles.Count)
				InstantiateTeamSkillParticle();
			
			Unit instigator = instigators[i];
			Vector3 position =  instigator.transform.position + targetTile.transform.position;
			position /= 2;
			// The facing comes from the grid offset turned into a world direction, not from the
			// world positions.
			Quaternion rotation = Quaternion.LookRotation((targetTile.Coordinates- instigator.CurrentTile.Coordinates).GridDirectionToWorldDirection());
			
			ParticleSystem particle = teamAttackParticles[index++];
			particle.transform.parent.SetPositionAndRotation(position, rotation);
			particle.gameObject.SetActive(true);
		}
	}

	public void HideTeamSkill()
	{
		for (int i = 0; i < teamAttackParticles.Count; i++)
		{
			teamAttackParticles[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Redraws a path. Every tile in enemy vision gets a warning marker. Then each step from one
	/// tile to the next gets an arrow-like particle. For example, with moveSteps 3 and 6 tiles,
	/// steps 0 to 2 are blue and steps 3 and 4 are yellow.
	/// </summary>
	public void HighlightPath(List<Tile> tileList, int moveSteps)
	{
		HidePath();

		int visionTileIndex = 0;
		for (int i = 0; i < tileList.Count; i++)
		{
			Tile tile = tileList[i];
			if (tile.IsInEnemyVision)
			{
				GameObject pathWarningObject = pathWarningObjects[visionTileIndex++];
				pathWarningObject.transform.position = tile.transform.position;
				pathWarningObject.SetActive(true);
			}
		}

		for (int i = 0; i < tileList.Count -1; i++)
		{
			Tile fromTile = tileList[i];
			
			// Drawing stops at the first tile whose effect stops movement, and the error marker is
			// placed there. The last tile is never checked because it starts no step.
			if (fromTile.effect!= null && fromTile.effect.StopsMovement)
			{
				pathErrorObject.SetActive(fromTile.effect != null);
				pathErrorObject.transform.position = fromTile.transform.position;
				return;
			}

			ParticleSystem particle = pathParticles[i];
			ParticleSystem.MainModule particleModule = particle.main;
			
			particle.transform.parent.SetPositionAndRotation(tileList[i].transform.position, Quaternion.LookRotation(tileList[i + 1].transform.position - tileList[i].transform.position));
			particleModule.startColor = i < moveSteps ? DCColors.tileBlue : DCColors.tileYellow;
			particle.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides all path visuals and clears the particles, so a reused segment doesn't show particles
	/// from a previous path.
	/// </summary>
	public void HidePath()
	{
		pathErrorObject.SetActive(false);
		
		for (int i = 0; i < pathWarningObjects.Count; i++)
		{
			pathWarningObjects[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < pathParticles.Count; i++)
		{
			pathParticles[i].gameObject.SetActive(false);
			pathParticles[i].Clear();
		}
	}

	/// <summary>
	/// Takes the next arrow from the pool in order, placing it on the tile and pointing it the
	/// given way.
	/// </summary>
	public void ShowMoveDirection(Tile tile, LookDirection moveDirection)
	{
		GameObject moveArrow = pushArrows[pushArrowIndex++];
		moveArrow.transform.position = tile.transform.position;
		moveArrow.transform.forward = moveDirection.ToWorldDirection();
		moveArrow.SetActive(true);
	}

	public void ShowMoveDirection(List<Tile> affectedTiles, LookDirection moveDirection)
	{
		foreach (Tile affectedTile in affectedTiles)
		{
			ShowMoveDirection(affectedTile, moveDirection);	
		}
	}
	
	/// <summary>
	/// Previews forced movement from a skill. Only walkable tiles holding a unit that DamageManager
	/// says can be moved get an arrow. An arrow is drawn only when the neighbouring tile in that
	/// direction exists and is empty or holds a unit outside the pushing unit's team. Swap,
	/// Teleport and None draw nothing.
	/// </summary>
	public void ShowMoveDirection(Tile targetTile, Unit pushingUnit, Skill selectedSkill, List<Tile> affectedTiles)
	{
		switch (selectedSkill.forcedMovement.type)
		{
			case MovementType.None: return;
			case MovementType.Push:
			case MovementType.Vortex:
				foreach (Tile affectedTile in affectedTiles)
				{
					Unit unit = affectedTile.unit;
					if (affectedTile.walkable && unit != null && DamageManager.CanUnitBeMoved(unit))
					{
						LookDirection direction;
						if (selectedSkill.forcedMovement.type == MovementType.Vortex)
						{
							// A vortex doesn't move the unit on the target tile itself. Other
							// units point along affectedTile.GetDirection(targetTile).
							if (affectedTile == targetTile)
								continue;
							direction = affectedTile.GetDirection(targetTile);
						}
						else direction = pushingUnit.CurrentTile.GetDirection(affectedTile);

						if (Grid.GetTile(affectedTile.Coordinates + direction.AsGridDirection(), out Tile nextTile))
						{
							if (!nextTile.HasUnit || nextTile.unit.team != pushingUnit.team)
								ShowMoveDirection(affectedTile, direction);
						}
					}
				}
				break;
			case MovementType.Pull:
				foreach (Tile affectedTile in affectedTiles)
				{
					Unit unit = affectedTile.unit;
					if (affectedTile.walkable && unit != null && DamageManager.CanUnitBeMoved(unit))
					{
						LookDirection direction;
						// When the skill spreads from the target, units are pulled toward the
						// target. Otherwise they are pulled toward the pushing unit's tile.
						if (selectedSkill.areaSpreadMode == AreaSpreadMode.Target)
							direction = affectedTile.GetDirection(targetTile);
						else direction = affectedTile.GetDirection(pushingUnit.CurrentTile);

						if (Grid.GetTile(affectedTile.Coordinates + direction.AsGridDirection(), out Tile nextTile))
						{
							if (!nextTile.HasUnit || nextTile.unit.team != pushingUnit.team)
								ShowMoveDirection(affectedTile, direction);
						}
					}
				}
				break;
			case MovementType.Swap: return;
			case MovementType.Teleport: return;
			default: return;
		}
	}

	/// <summary>
	/// Hides every arrow and restarts the pool so the next preview starts at the first arrow.
	/// </summary>
	public void HideMoveDirections()
	{
		for (int i = 0; i < pushArrows.Count; i++)
		{
			pushArrows[i].SetActive(false);
		}

		pushArrowIndex = 0;
	}
	
	/// <summary>
	/// Reuses the path-highlight prefab, recolored with the team-attack color and added hidden to
	/// the pool.
	/// </summary>
	private void InstantiateTeamSkillParticle()
	{
		ParticleSystem teamAttackParticle = Instantiate(pathHighlightPrefab, transform).GetComponentInChildren<ParticleSystem>();
		ParticleSystem.MainModule particleModule = teamAttackParticle.main;
		particleModule.startColor = DCColors.tileTeamAttack;
		teamAttackParticle.gameObject.SetActive(false);
		teamAttackParticles.Add(teamAttackParticle);
	}
}
