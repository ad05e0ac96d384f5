// Battle actions: jobs B4, B5, B6 through the host's commands from the program's start, in the training battle
// (Battles/Training) and the Warmachine's tunnel (Battles/Warmachine), then the damage and AI rules they rest on.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class ActionsTests : HostTest
{
    static bool PlayerPhaseBack => Battle.IsPlayerPhase && PlayerControls;

    static Unit Named(string identifier) => Battle.allUnits.Find(u => u.identifier == identifier);

    static Unit At(int x, int y) => global::Grid.GetTile(new Vector2(x, y)).unit;

    static T Private<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    // A new game, the village, then a gate's battle started (the armory's Bomb taken first).
    void Enter(string gate)
    {
        runner.Run(new[] { "wait 13", "click StartGameButton", "click NormalModeButton", "click SaveSlot2", "wait 8", "click VillageNode", "wait 3",
            "click Armory", "click closeButton", "click " + gate });
        Assert.True(Engine.RunUntil(() => Battle.IsSetupPhase && PlayerControls, 10));
        runner.Execute("click StartBattleButton");
        Assert.True(Engine.RunUntil(() => Battle.BattlePhase == BattleStates.Battle && PlayerPhaseBack, 10));
    }

    [Fact]
    public void B4_RendBleedsAndPushesTheTeamAttackCostsThePartnerOneAPGuardEndsTheTurnAndTheKillCounts()
    {
        Enter("TrainingGround");
        Unit hellaron = Named("Hellaron"), aurora = Named("Aurora"), brigandine = Named("Brigandine"), brute = At(2, 1);
        Assert.Equal(10, hellaron.DeltaMight);
        Assert.Equal(20, brute.Health);
        // A receiver immune to a skill's first effect still takes the next one.
        brute.immunities.Add(StatusEffectType.Burn);
        Resources.Load<Skill>("Skills/Rend").statusModifiers.Insert(0, new StatusModifier { effectType = StatusEffectType.Burn });

        runner.Run(new[] { "tile 1 1", "press SelectSkill0", "tile 2 1" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
        Assert.Equal(10, brute.Health);
        Assert.True(brute.HasStatusEffect(StatusEffectType.Bleed));
        Assert.Equal(new Vector2(3, 1), Place(brute));
        Assert.Equal(1, hellaron.ActionPoints);
        Assert.Contains("descriptiveDescriptionLocalizer: \"Rends a foe for <color=#FF0000>10</color> damage", Screen());

        // The arrows turn a quarter with the default mirrored grid: Right faces Down.
        runner.Run(new[] { "press SelectGuard", "press RightArrow", "press Return" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 5));
        Assert.Equal(0, hellaron.ActionPoints);
        Assert.Equal(LookDirection.Down, hellaron.LookDirection);
        Assert.True(hellaron.HasStatusEffect(StatusEffectType.Guard));

        runner.Run(new[] { "press SelectAttack", "tile 3 1" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 10));
        Assert.False(brute.IsAlive);
        Assert.DoesNotContain(brute, Battle.allUnits);
        Assert.Equal(1, Private<int>(Battle, "enemiesKilled"));
        Assert.Equal(0, aurora.ActionPoints);
        Assert.Equal(1, brigandine.ActionPoints);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B5_TheItemsListThePotionAndBombAPotionOnAnAllyAtFiveHealsToFifteenAnEtherGivesBackSpentManaAndTheScrollHidesItsTargetAlone()
    {
        Enter("TrainingGround");
        Unit aurora = Named("Aurora"), brigandine = Named("Brigandine");
        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase, 5));
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 20));
        Assert.Equal(5, aurora.Health);
        Item potion = Inventory.Instance.items.Find(i => i.identifier == "Potion");
        Assert.Equal(2, potion.amountOwned);

        runner.Run(new[] { "tile 4 1", "press SelectItems", "screen" });
        Assert.Contains("nameLocalizer: \"Potion\"", runner.LastScreen);
        Assert.Contains("nameLocalizer: \"Bomb\"", runner.LastScreen);
        runner.Run(new[] { "click ItemButton(Clone)", "tile 3 2" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 10));
        Assert.Equal(15, aurora.Health);
        Assert.Equal(1, potion.amountOwned);
        Assert.Equal(1, brigandine.ActionPoints);

        // Brigandine's Volley spends 5 mana; Aurora's Ether gives them back, and her turn goes on with 1 AP.
        runner.Run(new[] { "press SelectSkill0", "tile 2 2", "wait 4", "press LeftArrow", "press Return", "wait 1" });
        Assert.Equal(5, brigandine.Mana);
        Item ether = Inventory.Instance.items.Find(i => i.identifier == "Ether");
        runner.Run(new[] { "tile 3 2", "press SelectItems", "click ItemButton(Clone) 2", "tile 4 1" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 10));
        Assert.Equal((10, 1, 1), (brigandine.Mana, ether.amountOwned, aurora.ActionPoints));

        // The Scroll on Aurora hides her alone: the Ogre and the Brute beside her get no Evasion.
        runner.Run(new[] { "press SelectItems", "click ItemButton(Clone) 3", "tile 3 2" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 10));
        Assert.True(aurora.HasStatusEffect(StatusEffectType.Evasion));
        Assert.False(At(2, 2).HasStatusEffect(StatusEffectType.Evasion) || At(3, 3).HasStatusEffect(StatusEffectType.Evasion));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B6_TheBruteThreeTilesAwayWalksUpAndHitsAuroraAndThePlayerPhaseReturns()
    {
        Enter("TrainingGround");
        Unit aurora = Named("Aurora"), brute = At(3, 5);
        Assert.Equal(3, brute.CurrentTile.DistanceTo(aurora.CurrentTile));
        Assert.Equal((6, 3), (brute.DeltaMight, brute.DeltaMovement));

        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => aurora.Health < 20, 10));
        Assert.Equal(14, aurora.Health);
        Assert.Equal(1, brute.CurrentTile.DistanceTo(aurora.CurrentTile));
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 15));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B6_TheWarmachinesBrainMovesItAttacksAndItChangesStageAtEachCrash()
    {
        Enter("WarmachineGate");
        Unit aurora = Named("Aurora"), warmachine = Named("Warmachine");
        WarmachineDestruction stages = warmachine.GetComponent<WarmachineDestruction>();
        Assert.Equal(0, Private<int>(stages, "impactCount"));

        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Private<int>(stages, "impactCount") == 1, 10));
        Assert.Equal(new Vector2(6, 1), Place(warmachine));
        Assert.True(warmachine.Health < warmachine.MaxHealth);
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 15));
        Assert.Equal(17, aurora.Health);

        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Private<int>(stages, "impactCount") == 2, 15));
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 15));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // The preview calls a hit that leaves 0 HP a kill, as the execution does; the AI's scoring of a push into a hero (WillKill)
    // leaves every unit as it was.
    [Fact]
    public void AnExactKillIsPreviewedAsAKillAndTheAIsScoringHurtsNoOne()
    {
        Enter("TrainingGround");
        Unit hellaron = Named("Hellaron"), brigandine = Named("Brigandine"), brute = At(2, 1), walker = At(3, 5);
        Skill rend = hellaron.skills[0];
        brute.Health = 11;
        Assert.False(DamageManager.PreviewValueResult(hellaron, brute, hellaron.CurrentTile, rend, new SkillResult(hellaron, brute)).fatalBlow);
        brute.Health = 10;
        Assert.True(DamageManager.PreviewValueResult(hellaron, brute, hellaron.CurrentTile, rend, new SkillResult(hellaron, brute)).fatalBlow);

        // The walker, given the pushing Rend, scores pushing Aurora into Brigandine behind her.
        brigandine.SetOnTile(global::Grid.GetTile(new Vector2(4, 2)));
        walker.attackSkill = rend;
        var before = Battle.allUnits.Select(u => (u, u.Health, u.CurrentTile)).ToList();
        walker.Brain.StartBrain();
        Assert.All(before, b => Assert.Equal((b.Health, b.CurrentTile), (b.u.Health, b.u.CurrentTile)));
    }

    // Quake waits on its tile until the player phase comes back, then hits; the Bomb hurts its target and its neighbours,
    // pushes them a tile away and sets fire on the empty tiles around, which goes out after its duration.
    [Fact]
    public void ADelayedSkillHitsOnTheNextPlayerPhaseAndTheBombPushesAndSetsFireThatGoesOut()
    {
        Enter("TrainingGround");
        Unit brute = At(2, 1), hellaron = Named("Hellaron"), brigandine = Named("Brigandine");
        runner.Run(new[] { "tile 3 2", "press SelectItems", "click ItemButton(Clone) 4", "tile 2 1" });
        Assert.True(Engine.RunUntil(() => PlayerControls, 10));
        Assert.Equal(14, brute.Health);
        Assert.Equal((14, new Vector2(0, 1)), (hellaron.Health, Place(hellaron)));
        Assert.All(new[] { new Vector2(2, 0), new Vector2(2, 2), new Vector2(3, 1) }, c => Assert.IsType<HazardTile>(global::Grid.GetTile(c).effect));

        runner.Run(new[] { "tile 4 1", "press SelectSkill1", "tile 2 1" });
        Assert.True(Engine.RunUntil(() => PlayerControls || Battle.IsEnemyPhase, 10));
        Assert.Equal(0, brigandine.ActionPoints);
        Assert.True(global::Grid.GetTile(new Vector2(2, 1)).HasDelayedSkills);
        Assert.Equal(14, brute.Health);
        runner.Run(new[] { "press DownArrow", "press Return", "press SelectEndTurn" });
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase, 5));
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 25));
        Assert.False(global::Grid.GetTile(new Vector2(2, 1)).HasDelayedSkills);

        // The fire lasts its duration, two of the party's phases: it still burns now, and is gone at the next.
        Assert.IsType<HazardTile>(global::Grid.GetTile(new Vector2(3, 1)).effect);
        runner.Execute("press SelectEndTurn");
        Assert.True(Engine.RunUntil(() => Battle.IsEnemyPhase, 5));
        Assert.True(Engine.RunUntil(() => PlayerPhaseBack, 25));
        Assert.Empty(Battle.tileEffects.OfType<HazardTile>());
        Assert.Null(global::Grid.GetTile(new Vector2(3, 1)).effect);
    }
}
