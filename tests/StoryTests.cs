// The village's story: jobs W4, W5, W6 through the host's commands, then the quest and reaction rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("Engine")]
public class StoryTests : HostTest
{
    /// <summary>
    /// Each story test starts on the main menu, 13 seconds in.
    /// </summary>
    public StoryTests()
    {
        runner.Run(new[] { "wait 13" });
    }

    void ToVillage()
    {
        // A new game in the first slot, eight seconds through movie and intro, then the village
        // node on the world map.
        runner.Run(new[] { "click StartGameButton", "click NormalModeButton", "click SaveSlot1", "wait 8", "click VillageNode", "wait 2" });
    }

    // From the Elder's first line: accept, take the potion, to the dialogue's end.
    static readonly string[] Accept = { "click ContinueButton", "wait 2", "click Answer1", "wait 1", "click closeButton", "wait 3", "click ContinueButton", "wait 2" };
    /// <summary>
    /// Refusing opens no potion window, so unlike Accept it has no closeButton step.
    /// </summary>
    static readonly string[] Refuse = { "click ContinueButton", "wait 2", "click Answer2", "wait 3", "click ContinueButton", "wait 2" };

    // The first talk: after his first line the chaos tutorial's seven pages (its Continue is the second ContinueButton).
    static string[] FirstTalk(string[] answer) => new[] { "click ContinueButton", "wait 2" }.Concat(Enumerable.Repeat("click ContinueButton 2", 7)).Concat(answer.Skip(1)).ToArray();

    /// <summary>
    /// Tests set story flags through these loaded assets, and the game reacts to them, as
    /// BucketRaised shows below.
    /// </summary>
    static T Asset<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }

    [Fact]
    public void W4_TheElderTalksThenReactsOnceAskedAndItsSceneEventRunsOncePerDispatch()
    {
        ToVillage();
        Assert.Contains("DialogueText: \"Ah, a traveller.\"", Screen("click Elder", "wait 1"));
        // FirstTalk(Accept) runs the Elder's first line (Continue, wait 2), then seven tutorial
        // pages, then Accept minus its own leading Continue: wait 2, Answer1 and the rest.
        runner.Run(FirstTalk(Accept));
        Assert.True(Asset<global::Boolean>("Story/Booleans/ElderAsked").isTrue);

        // Leaving to the map and coming back loads the village again.
        runner.Run(new[] { "click ExitToMap", "wait 3", "click VillageNode", "wait 3" });
        var shown = new List<TextPhase>();
        AbstractMessenger<DialogueMessages>.AddHandler<TextPhase>(DialogueMessages.ShowTextPhase, shown.Add);
        Assert.Contains("DialogueText: \"Is the well clear yet?\"", Screen("click Elder", "wait 2"));
        // On the second talk only the Waiting phase is shown, once, so a return goes straight to
        // it.
        Assert.Equal(new[] { "Waiting" }, shown.ConvertAll(p => p.name));
    }

    // The village's hooks: its load sets its flag the first time, then dispatches a scene event whose
    // SceneReaction thanks only once the bucket is raised; only then are the herbs there, a context pickup that pays once.
    [Fact]
    public void W4_TheVillagesLoadAndItsHooksWaitForTheClearWellAndTheHerbsPayOnce()
    {
        // Going to the map and back reloads the village, which runs its load hooks again.
        string[] back = { "click ExitToMap", "wait 3", "click VillageNode", "wait 3" };
        ToVillage();
        Assert.True(Asset<global::Boolean>("Story/Booleans/VillageVisited").isTrue);
        runner.Run(back);
        // Before the bucket is raised, the scene event opens no dialogue and the state stack stays
        // empty.
        Assert.Empty(GameManager.States);
        // Run returns the runner's reply, here that the herbs are not in the scene yet.
        Assert.Contains("no active button or selectable named 'WellHerbs'", Run("click WellHerbs"));

        // The flag is set directly instead of playing the well quest.
        Asset<global::Boolean>("Story/Booleans/BucketRaised").isTrue = true;
        Assert.Contains("DialogueText: \"The water runs clear again. Thank you, traveller.\"", Screen(back));
        Item herb = Asset<Item>("Items/Item_Herb");
        int herbs = herb.amountOwned;
        Assert.Contains("textLocalizer: \"Herbs grow by the clear water.\"", Screen("click ContinueButton", "wait 2", "click WellHerbs"));
        // One pickup adds two herbs.
        Assert.Equal(herbs + 2, herb.amountOwned);
        Assert.True(Asset<global::Boolean>("Story/Booleans/HerbsPicked").isTrue);
        Assert.DoesNotContain("Herbs grow", Screen("click closeButton"));
        // A second click gets no response and adds nothing, so the count stays at herbs + 2.
        Assert.Contains("did not respond", Run("click WellHerbs"));
        Assert.Equal(herbs + 2, herb.amountOwned);
    }

    [Fact]
    public void W5_TheDialogueTypesShowsPassingAnswersMovesChaosRunsItsEventsAndEnds()
    {
        ToVillage();
        // With SettleSeconds at zero the click returns before the text is typed. It goes back to 1
        // for the following commands.
        runner.SettleSeconds = 0f;
        runner.Execute("click Elder");
        runner.SettleSeconds = 1f;
        TextMeshProUGUI text = SceneKit.Get<TextMeshProUGUI>(DialogueScreen.Instance, "dialogueText");
        var typed = new List<string>();
        // Each engine step adds the text shown so far, until the full line appears.
        Assert.True(Engine.RunUntil(() => { typed.Add(text.text); return text.text == "Ah, a traveller."; }, 2));
        // A sample that is non-empty but shorter than the full line proves the line is typed out,
        // not set at once.
        Assert.Contains(typed, t => t.Length > 0 && t.Length < "Ah, a traveller.".Length);

        // The dialogue covers the scene: it takes a click on the village's exit.
        Assert.Contains("covered by 'DialogueScreen'", Said("click ExitToMap"));
        // W8: before the first chaos answer, the chaos tutorial over the waiting dialogue; its end continues the dialogue.
        string lesson = Screen("click ContinueButton", "wait 2");
        // The tutorial's Screen state is pushed above the dialogue's, and its pages hide the
        // answers.
        Assert.Contains("states [Screen, Dialogue, Screen]", lesson);
        Assert.Contains("Title: \"Chaos and order\"\n  text   Message: \"Some answers lean to chaos or to order.\"", lesson);
        Assert.DoesNotContain("Answer1", lesson);
        // Page one came with the first Continue. These four clicks show pages two to five.
        runner.Run(new[] { "click ContinueButton 2", "click ContinueButton 2", "click ContinueButton 2", "click ContinueButton 2" });
        string status = Screen("click ContinueButton 2");
        // The sixth page shows the chaos status, Neutral at the start.
        Assert.Contains("Message: \"It shows here: for now she is neutral.\"\n  text   ChaosStatus: \"Neutral\"", status);
        Assert.Contains("Message: \"Some skills need enough chaos or order.\"", Screen("click ContinueButton 2"));
        // The seventh click closes the tutorial, and after two seconds the answers appear.
        string answers = Screen("click ContinueButton 2", "wait 2");
        Assert.Null(TutorialManager.Instance.ActiveTutorial);
        Assert.DoesNotContain("ChaosStatus", answers);
        Assert.Contains("Text: \"I will clear it.\"", answers);
        Assert.Contains("Text: \"Clear it yourself.\"", answers);
        // An answer whose condition fails is not shown. Only two answer buttons exist.
        Assert.DoesNotContain("The well is clear already.", answers);
        Assert.DoesNotContain("Answer3", answers);
        Assert.Contains("\"Think it over. The offer stands.\"", Screen("click Answer2", "wait 3"));
        // Refusing moves chaos from neutral to 1.
        Assert.Equal(1, ChaosManager.Instance.chaosValue);
        string ended = Screen("click ContinueButton", "wait 2");
        // The dialogue's end empties the state stack and brings back the HUD.
        Assert.Empty(GameManager.States);
        Assert.Contains("button OptionsButton", ended);

        Item potion = Asset<Item>("Items/Item_Potion");
        int potions = potion.amountOwned;
        // On this talk the tutorial does not come back, and SkipButton jumps straight to the
        // answers.
        Assert.Contains("button Answer1", Screen("click Elder", "wait 2", "click SkipButton"));
        runner.Run(new[] { "click Answer1", "wait 1" });
        Assert.True(Asset<global::Boolean>("Story/Booleans/ElderAsked").isTrue);
        // Accepting gives one potion and sets ElderAsked.
        Assert.Equal(potions + 1, potion.amountOwned);
        Assert.Contains("\"So you came back after all.\"", Screen("click closeButton", "wait 3"));
    }

    [Fact]
    public void W6_TheWellQuestIsListedItsTasksCompleteAndTheQuestPays()
    {
        ToVillage();
        Assert.DoesNotContain("ElderMarker", Screen());
        // After a refusal the Elder carries the "!" marker, until the quest is accepted.
        Assert.Contains("ElderMarker: \"!\"", Screen(new[] { "click Elder", "wait 1" }.Concat(FirstTalk(Refuse)).ToArray()));
        // The tutorial was seen in the talk before, so Accept here starts right after the Elder's
        // first line.
        string accepted = Screen(new[] { "click Elder", "wait 1" }.Concat(Accept).ToArray());
        // The log lists the quest with its current task under it.
        Assert.Contains("Title: \"Clear the well\"\n  text   Title: \"Lower the bucket\"", accepted);
        Assert.DoesNotContain("ElderMarker", accepted);

        string first = Screen("click OldWell");
        // The first well click completes "Lower the bucket" and shows the next task.
        Assert.Contains("Title: \"Clear the well\"\n  text   Title: \"Raise the bucket\"", first);
        Assert.DoesNotContain("Lower the bucket", first);
        // The second click completes "Raise the bucket", and the task leaves the log.
        Assert.DoesNotContain("Raise the bucket", Screen("click OldWell"));
        Item potion = Asset<Item>("Items/Item_Potion");
        int potions = potion.amountOwned;
        // The third click completes the quest, so the victory screen shows and the quest leaves
        // the log.
        string victory = Screen("click OldWell", "wait 2");
        Assert.Contains("Title1: \"Quest completed\"", victory);
        Assert.DoesNotContain("Clear the well", victory);
        Assert.Equal(QuestState.Completed, Asset<Quest>("Story/Quests/ClearTheWell").state);

        // Potions were counted after the accept's potion, so the two extra ones and the 10 Cogni
        // come from the quest's reward.
        runner.Run(new[] { "click RankContinueButton", "click ConfirmButton", "wait 6", "click ContinueButton", "wait 2" });
        Assert.Equal(10, Inventory.Instance.Cogni);
        Assert.Equal(potions + 2, potion.amountOwned);
        Assert.Empty(GameManager.States);
    }

    [Fact]
    public void Quests_ATaskStartsItsQuestOnceAndOnlyASuccessfulCompletionPays()
    {
        var quest = Asset<Quest>("Story/Quests/ClearTheWell");
        var complete = ScriptableObject.CreateInstance<SetQuestCompleted>();
        complete.quest = quest;
        // Completing a quest that never started changes nothing.
        complete.Execute();
        Assert.Equal(QuestState.NotStarted, quest.state);

        // Each task is made active, but the quest starts once and QuestManager holds it a single
        // time.
        foreach (Task task in quest.tasks)
        {
            var active = ScriptableObject.CreateInstance<SetTaskActive>();
            active.task = task;
            active.quest = quest;
            active.Execute();
        }
        Assert.Equal(QuestState.Started, quest.state);
        Assert.Single(QuestManager.Quests);
        Assert.Equal(new[] { 3001, 3101, 3102 }, new List<int>(QuestLog.Instance.EntriesDictionary.Keys).ToArray());

        // A failed completion needs one second for its screens to settle.
        complete.successful = false;
        complete.Execute();
        runner.Run(new[] { "wait 1" });
        Assert.Equal(QuestState.Completed, quest.state);
        Assert.False(quest.successful);
        Assert.DoesNotContain(3001, QuestLog.Instance.EntriesDictionary.Keys);
        // A failed completion shows no victory screen and pays no Cogni.
        Assert.False(VictoryScreen.Instance.gameObject.activeSelf);
        Assert.Equal(0, Inventory.Instance.Cogni);
    }

    [Fact]
    public void Reactions_OnlyAReactionWhoseConditionsAllHoldRuns()
    {
        var well = Asset<ReactionCollection>("Story/Events/WellReactions");
        // React returns false when no reaction's conditions hold.
        Assert.False(well.React());
        // A collection with no conditions passes.
        Assert.True(ScriptableObject.CreateInstance<ConditionCollection>().Check());

        Asset<global::Boolean>("Story/Booleans/ElderAsked").isTrue = true;
        Asset<global::Boolean>("Story/Booleans/BucketLowered").isTrue = true;
        // With the Elder asked and the bucket lowered, only the second reaction's conditions hold.
        Assert.Equal(new[] { false, true, false }, Array.ConvertAll(well.reactions, r => r.conditionCollection.Check()));
        Asset<global::Boolean>("Story/Booleans/BucketRaised").isTrue = true;
        // Raising the bucket moves the match to the third reaction, and the second no longer
        // holds.
        Assert.Equal(new[] { false, false, true }, Array.ConvertAll(well.reactions, r => r.conditionCollection.Check()));
    }
}
