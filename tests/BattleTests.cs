// The forest battle: jobs B1, B2, B3 through the host's commands from the program's start, then the
// phase loop's tile effects and the path costs those jobs rest on.
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Takes the forest battle from the world map through the runner's commands and checks the setup
/// and deployment, the start message, the phase loop's effects (bleed, focus, restored action
/// points and an enemy brain waking), two-step movement, tile effect expiry, and a path around a
/// blocking hazard. EnterForest and StartBattle each wait for a phase with PlayerControls before
/// returning, so tests only send commands while input is accepted. Hazard builds a HazardTile
/// template that the tests copy onto tiles with SpawnTileEffect or Instantiate.
/// </summary>
[Collection("Engine")]
public class BattleTests : HostTest
{
    /// <summary>
    /// Leaves the game in the forest's setup phase with controls, ready for a deploy command.
    /// </summary>
    void EnterForest()
    {
        ToTheMap();
        runner.Execute("click ForestNode");
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
    }

    void StartBattle()
    {
        runner.Execute("click StartBattleButton");
        Assert.True(Engine.RunUntil(() => Battle.BattlePhase == BattleStates.Battle && Battle.IsPlayerPhase && PlayerControls, 10));
    }

    // A tile effect prefab as the battle data hold one: a hazard that may stop movement.
    static HazardTile Hazard(bool stopsMovement)
    {
        // The holder is inactive so the hazard object beneath it sits in an inactive hierarchy,
        // acting as a template rather than as an effect on the board.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var go = new GameObject("Thorns");
        go.transform.SetParent(holder.transform, false);
        HazardTile hazard = go.AddComponent<HazardTile>();
        // Sets the stopsMovement field on the component by name.
        SceneKit.Set(hazard, "stopsMovement", stopsMovement);
        return hazard;
    }

    [Fact]
    public void B1_TheForestNodeLeadsToTheSetupWhereAHeroDeploysAndStartBeginsTheBattle()
    {
        ToTheMap();
        string setup = Screen("click ForestNode", "wait 1");
        Assert.Contains("scene SCN_Forest", setup);
        // The setup lists each unit's starting tile. The Boar at 8,0 is the unit used later in the
        // pathing test.
        Assert.Contains("board  Aurora 1,1, Wolf 6,3, Boar 8,0, Bandit 7,5, Barrel 5,4\n", setup);
        Assert.Contains("text   SetupText: \"Deploy your units\"", setup);
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
        string deploy = Screen();
        Assert.Contains("board  blue tiles 1,1 1,2 1,3 1,4\n", deploy);
        Assert.Contains("button StartBattleButton\n", deploy);

        // 2,2 is outside the blue deploy tiles, so Aurora stays at 1,1. 1,3 is one of them, so she
        // moves there.
        Assert.Contains("board  Aurora 1,1,", Screen("tile 2 2"));
        Assert.Contains("board  Aurora 1,3,", Screen("tile 1 3"));

        var started = new List<BattleMessages>();
        // Registered before Start is clicked, so exactly one BattleStarted must arrive.
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, () => started.Add(BattleMessages.BattleStarted));
        string battle = Screen("click StartBattleButton", "wait 1");
        Assert.Equal(new[] { BattleMessages.BattleStarted }, started);
        Assert.Contains("text   PhaseText: \"Player Phase\"", battle);
        Assert.DoesNotContain("StartBattleButton", battle);
        Assert.Equal(Team.Player, Battle.playingTeam);
    }

    [Fact]
    public void B2_PhasesGiveFocusAndAPBleedHurtsAndANearUnawareEnemyWakes()
    {
        EnterForest();
        runner.Execute("tile 1 3");
        StartBattle();
        Unit aurora = UnitNamed("Aurora"), wolf = UnitNamed("Wolf"), boar = UnitNamed("Boar"), bandit = UnitNamed("Bandit");
        // The Wolf is within detection range of Aurora and the Boar is beyond it. After the turn
        // ends, only the Wolf's brain becomes active.
        Assert.InRange(wolf.CurrentTile.DistanceTo(aurora.CurrentTile), 1, AIBrainBase.k_detectionRange);
        Assert.True(boar.CurrentTile.DistanceTo(aurora.CurrentTile) > AIBrainBase.k_detectionRange);
        string player = Screen();
        Assert.Contains("text   UnitName: \"Aurora\"\n  text   UnitHP: \"20/20\"", player);
        Assert.Contains("text   UnitFocus: \"3/100\"", player);
        Assert.Contains("image  UnitAP1: ActionPoint\n  image  UnitAP2: ActionPoint\n", player);
        Assert.Equal(2, aurora.ActionPoints);
        Assert.False(wolf.Brain.Active || boar.Brain.Active);
        Assert.Equal(16, bandit.Health);

        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase && Engine.Find("PhaseBanner").GetComponent<CanvasGroup>().alpha > 0f, 5));
        Assert.Contains("text   PhaseText: \"Enemy Phase\"", Screen());
        // The Bandit drops from 16 to 13 as the enemy phase starts, and it carries Bleed.
        Assert.Equal(13, bandit.Health);
        Assert.True(bandit.HasStatusEffect(StatusEffectType.Bleed));
        Assert.True(wolf.Brain.Active);
        Assert.False(boar.Brain.Active);
        // During the enemy phase the runner refuses to move the cursor and writes that to the
        // output.
        runner.Execute("tile 2 2");
        Assert.Contains("tile: the battle cursor does not move", output.ToString());

        Assert.True(Engine.RunUntil(() => Battle.IsPlayerPhase && PlayerControls, 15));
        // Back in the player phase, focus has gone from 3 to 6, the action points are back to 2,
        // and the Bandit is still at 13.
        Assert.Equal(6, aurora.Focus);
        Assert.Equal(2, aurora.ActionPoints);
        Assert.Equal(13, bandit.Health);

        // a gain past full focus gives Greater Focus; a loss from full to half or more gives plain Focus back
        aurora.AddFocus(90);
        aurora.AddFocus(10);
        Assert.Equal(100, aurora.Focus);
        Assert.True(aurora.HasStatusEffect(StatusEffectType.GreaterFocus));
        Assert.False(aurora.HasStatusEffect(StatusEffectType.Focus));
        aurora.RemoveFocus(30);
        Assert.True(aurora.HasStatusEffect(StatusEffectType.Focus));
        Assert.False(aurora.HasStatusEffect(StatusEffectType.GreaterFocus));
    }

    [Fact]
    public void B3_TileTwiceMovesTheHeroAlongItsPathAndATileOutOfRangeIsRefused()
    {
        EnterForest();
        StartBattle();
        Unit aurora = UnitNamed("Aurora");
        var steps = new List<Vector2>();
        // Subscribed before any move, so every tile Aurora enters along her path is recorded in
        // order.
        aurora.OnTileChanged += tile => steps.Add(tile.Coordinates);

        // The first tile command only selects, so Aurora stays at 1,1 and no step is recorded.
        runner.Execute("tile 2 2");
        Assert.Equal(new Vector2(1, 1), Place(aurora));
        Assert.Empty(steps);
        runner.Execute("tile 2 2");
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
        string moved = Screen();
        Assert.Contains("board  Aurora 2,2,", moved);
        Assert.Contains("image  UnitAP1: ActionPoint\n  image  UnitAP2: ActionPointSpent\n", moved);
        Assert.Equal(2, steps.Count);
        // Going from 1,1 to 2,2 takes two steps. The first is one tile away from the start, either
        // 1,2 or 2,1, and the second ends on 2,2.
        Assert.Equal(1, Math.Abs(steps[0].x - 1) + Math.Abs(steps[0].y - 1));
        Assert.Equal(new Vector2(2, 2), steps[1]);
        Assert.Equal(1, aurora.ActionPoints);

        // 8,5 lies beyond Aurora's reach, so the two commands leave her place, her single
        // remaining action point and her controls as they were.
        runner.Run(new[] { "tile 8 5", "tile 8 5" });
        Assert.Equal(new Vector2(2, 2), Place(aurora));
        Assert.Equal(1, aurora.ActionPoints);
        Assert.True(PlayerControls);
    }

    [Fact]
    public void B2_ExpiringTileEffectsLeaveTheListOnceAndSkillSpawnedOnesExpire()
    {
        EnterForest();
        StartBattle();
        HazardTile hazard = Hazard(false);
        global::Tile shortLived = global::Grid.GetTile(new Vector2(0, 5)), longLived = global::Grid.GetTile(new Vector2(1, 5));
        // The durations are 1 and 3. After one full round the first effect is gone from its tile
        // and from the list, and the second remains with 3 - 1 = 2.
        DamageManager.SpawnTileEffect(shortLived, new TileEffectSpawn(hazard, 1), Team.Player);
        DamageManager.SpawnTileEffect(longLived, new TileEffectSpawn(hazard, 3), Team.Player);
        // The team filter narrows the battle's list to the pair spawned here.
        Assert.Equal(new[] { shortLived.effect, longLived.effect }, Battle.tileEffects.FindAll(e => e.team == Team.Player));

        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase, 5));
        Assert.True(Engine.RunUntil(() => Battle.IsPlayerPhase && PlayerControls, 15));
        Assert.Null(shortLived.effect);
        Assert.Equal(new[] { longLived.effect }, Battle.tileEffects.FindAll(e => e.team == Team.Player));
        Assert.Equal(2, longLived.effect.duration);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B3_APathGoesRoundATileThatStopsMovement()
    {
        EnterForest();
        global::Tile stop = global::Grid.GetTile(new Vector2(7, 0));
        // A copy of the movement-stopping hazard is placed on 7,0, the tile between the Boar at
        // 8,0 and its target 6,0. The direct route of 2 steps is blocked, so the path goes round
        // in 4.
        stop.SetEffect(UnityEngine.Object.Instantiate(Hazard(true)));
        GridPath path = Pathfinder.GetPath(UnitNamed("Boar"), global::Grid.GetTile(new Vector2(6, 0)));
        Assert.True(path.reachesTarget);
        Assert.DoesNotContain(stop, path.tiles);
        Assert.Equal(4, path.Length);
    }
}
