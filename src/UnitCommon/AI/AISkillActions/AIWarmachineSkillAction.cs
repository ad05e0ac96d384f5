/*
 * AI action that can move a unit to a chosen tile and then uses a skill on a target tile. Moving
 * spends one action point, and if the unit does not end on that tile the skill is skipped.
 */
using System.Collections;
using System.Collections.Generic;

public class AIWarmachineSkillAction : AISkillAction
{
    public AIWarmachineSkillAction(float value, Tile targetTile, Tile moveTile, Skill skill, List<Tile> affectedTiles) : base (value, targetTile, moveTile, skill, affectedTiles) 
    {
        this.skill = skill;
        this.targetTile = targetTile;
        this.moveTile = moveTile;
        this.affectedTiles = affectedTiles;
    }

    public override IEnumerator Execute(Unit controlledUnit)
    {
        if (moveTile != null && moveTile != controlledUnit.CurrentTile)
        {
            BattleScreen.Instance.unitArrow.HideArrow();
            GridHighlighter.Instance.HideActiveUnitParticles();
            yield return controlledUnit.Motor.MoveToTile(moveTile);
            controlledUnit.ActionPoints--;

            if (controlledUnit.CurrentTile != moveTile) 
                yield break;
        }
        controlledUnit.LookAtTile(targetTile);
        GridHighlighter.Instance.HighlightTile(targetTile, TileHighlightMode.Attack);
        GridHighlighter.Instance.HideMouseOverParticles();
        BattleScreen.Instance.tooltip.Hide();

        yield return controlledUnit.Actions.UseSkill(skill, targetTile, affectedTiles);
        yield return YieldReturns.halfSecond;

        // Set to 2 after the skill and pause, whatever the move or skill spent.
        controlledUnit.ActionPoints = 2;
    }
}
