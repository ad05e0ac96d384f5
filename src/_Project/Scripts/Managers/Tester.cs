/*
 * Debug harness that sets up the party, inventory and game flags, and opens screens, battles and
 * scenes through keyboard shortcuts and public setup methods. Update polls input each frame:
 * LeftAlt+L works on its own, every other shortcut needs Z held, and battles need both Z and B
 * held plus a key. Start caches the ChaosManager and Inventory singletons that Update and the
 * setup methods use. The battle and map shortcuts run PrepareForBattle first, which fills the
 * inventory, sets the party from the inspector flags and heals it before loading.
 */
using System.Collections.Generic;

using UnityEngine;

using Steamworks;

using LastPrincess.Tutorial;

public class Tester : MonoBehaviour
{
    /// <summary>
    /// Assets the shortcuts open: dialogue on D, store on S, crafter on G, lockpick puzzle on L,
    /// tutorial asset on T and cinematic on J.
    /// </summary>
    public Dialogue dialogue;

    public Quest quest;
    public Store store;
    public Crafter crafter;
    public LockpickPuzzle puzzle;
    public TutorialBase tutorial;
    public TutorialAsset tutorialAsset;
    public Cinematic cinematic;
    /// <summary>
    /// Z+B+A loads testerBattle; F1, F6, F3, F4 and F5 load battles[0] to battles[4] in that order,
    /// so F5 needs at least five entries.
    /// </summary>
    public Battle testerBattle;
    public Battle[] battles;
    /// <summary>
    /// Act2Testing marks these tasks completed and forces these booleans true or false.
    /// </summary>
    public Task[] setCompleteTasks;
    public Boolean[] setTrueBooleans;
    public Boolean[] setFalseBooleans;

    /// <summary>
    /// PrepareForBattle passes each flag to its Add method, so false removes the unit from the
    /// party rather than leaving it alone.
    /// </summary>
    public bool addFren;
    public bool addHellaron;
    public int overrideStart = -1;
    /// <summary>
    /// Added to the party by identifier in PrepareForBattle, after the four named units.
    /// </summary>
    public List<Unit> uniqueUnits = new List<Unit>();

    public bool addAurora = true;
    public bool addBrigandine = true;

    /// <summary>
    /// Identifiers handed to PartyManager.AddUnit and RemoveUnit.
    /// </summary>
    private const string AuroraIdentifier = "Aurora";
    private const string FrenIdentifier = "Fren";
    private const string BrigandineIdentifier = "Brigandine";
    private const string HellaronIdentifier = "Hellaron";

    private ChaosManager chaosManager;
    private Inventory inventory;

    /// <summary>
    /// Loaded by WarmachineLoad on Z+W, after Level5Party.
    /// </summary>
    public Battle warmachineBattle;

    void Start()
    {
        chaosManager = ChaosManager.Instance;
        inventory = Inventory.Instance;
    }

    /// <summary>
    /// Resets stats on each store SDK that reports itself initialized; the true argument to
    /// ResetAllStats also clears Steam achievements.
    /// </summary>
    public void ResetStats()
    {
        Debug.Log("Resetting Click");
        if (SteamManager.Initialized)
        {
            Debug.Log("Resetting Steam");
            SteamUserStats.ResetAllStats(true);
        }
        if (GalaxyManager.Initialized)
        {
            Debug.Log("Resetting Galaxy");
            Galaxy.Api.GalaxyInstance.Stats().ResetStatsAndAchievements();
        }
    }

    /// <summary>
    /// Broadcasts completion of one fixed achievement through the messenger.
    /// </summary>
    public void CompleteTestAchievement()
    {
        Debug.Log("Completing Test Achievement");
        AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_THEJOURNEYBEGINS);
    }

    void Update()
    {
        // Checked before the Z gate, so it fires without Z; if Z is also held, the Z+L lockpick
        // shortcut fires on the same press.
        if(Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.L))
        {
            AddAurora(true);
            AddBrigandine(true);
            AddFren(true);
            GameManager.SkillTutDone = true;
            chaosManager.orderValue = 3;
            // Every active unit is set straight to level 4, with newSkillUnlocked set before the
            // learn skill screen opens.
            foreach(Unit u in PartyManager.Instance.activeUnits)
            {
                u.level = 4;
                u.newSkillUnlocked = true;
            }
            LearnSkillScreen.Instance.Show(null);
        }
        // Z is tested as held and the second key as just pressed, so each shortcut below fires
        // once per press while Z is down.
        if (!Input.GetKey(KeyCode.Z))
        {
            return;
        }
        if(Input.GetKeyDown(KeyCode.O))
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.OpenGlossary);
            // Every entry in every category of every loaded Glossary is made visible.
            Glossary[] glossaries = Resources.LoadAll<Glossary>(string.Empty);
            foreach (Glossary g in glossaries)
            {
                foreach (GlossaryCategory c in g.categories)
                {
                    foreach (GlossaryEntry e in c.entries)
                    {
                        e.Visible = true;
                        foreach(GlossaryParagraph p in e.paragraphs)
                        {

                        }
                    }
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            LockpickScreen.Instance.Show(puzzle, null, null);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            inventory.Cogni += 100000;
            ScribeScreen.Instance.Show(store);
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            CinematicManager.Instance.OpenCinematic(cinematic);
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            CraftingScreen.Instance.Show(crafter);
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            // Adds Aurora and 100 Cogni, then shows tutorialAsset with no completion callback.
            PartyManager.Instance.AddUnit(AuroraIdentifier);
            inventory.Cogni += 100;
            AbstractMessenger<SystemMessages>.Broadcast<TutorialAsset, System.Action>(SystemMessages.ShowTutorial, tutorialAsset, null);
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            LoadMapShortcut();
        }
        if(Input.GetKeyDown(KeyCode.W))
        {
            WarmachineLoad();
        }
        if(Input.GetKeyDown(KeyCode.V))
        {
            AddAurora(true);
            AddBrigandine(true);
            AddFren(true);

            // Chaos and order are set directly, not added, before the victory screen is prepared
            // with 200 Cogni and 200 experience and then shown.
            chaosManager.chaosValue = 1;
            chaosManager.orderValue = 2;

            Rewards rewards = new Rewards() { cogni = 200, experience = 200 };
            AbstractMessenger<SystemMessages>.Broadcast<Rewards, EventCollection, bool>(SystemMessages.PrepareVictoryScreen, rewards, null, true);
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowVictoryScreen);
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            // Zeroes each item's amountOwned before adding 5 and marks every Equipment purchased,
            // the same grant that PrepareForBattle makes.
            GameManager.CogniEnabled = true;
            //Give items
            for (int i = 0; i < ItemCollection.Items.Count; i++)
            {
                Item it = ItemCollection.Items[i];
                it.amountOwned = 0;
                Equipment equip = it as Equipment;
                if(equip != null)
                {
                    equip.purchased = true;
                }
                inventory.AddItem(it, 5);
            }

            AddAurora(true);
            AddBrigandine(true);
            AddFren(true);
            AddHellaron(true);

            //Level them to 5
            Unit aurora = PartyManager.Instance.GetUnit(0);
            // Slots 0 to 3 get 12, 9, 8 and 5 LevelUp calls, each only when that unit is below
            // level 5; slots are read by index, so the party must hold four units.
            if(aurora.level < 5)
            {
                for (int i = 0; i < 12; i++)
                {
                    aurora.LevelUp();
                }
            }

            Unit fren = PartyManager.Instance.GetUnit(1);
            if (fren.level < 5)
            {
                for (int i = 0; i < 9; i++)
                {
                    fren.LevelUp();
                }
            }

            Unit guerrier = PartyManager.Instance.GetUnit(2);
            if(guerrier.level < 5)
            {
                for (int i = 0; i < 8; i++)
                {
                    guerrier.LevelUp();
                }
            }

            Unit myrvallar = PartyManager.Instance.GetUnit(3);
            if(myrvallar.level < 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    myrvallar.LevelUp();
                }
            }

            // Every skill of each active unit is learned and shown, and the unit objects are
            // hidden before the customization screen opens.
            foreach (Unit un in PartyManager.Instance.activeUnits)
            {
                foreach(Skill s in un.charSkills)
                {
                    s.learned = s.visible = true;
                }
                un.gameObject.SetActive(false);
            }

            CustomizationScreen.Instance.Show();
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            PartyManager.Instance.AddUnit(AuroraIdentifier);
            CustomizationScreen.Instance.Show();
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            DialogueManager.Instance.OpenDialogue(dialogue, dialogue.defaultStartPhase);
        }
        // B must be held as well; each battle key first prepares the party and then loads its
        // battle.
        if (Input.GetKey(KeyCode.B))
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(testerBattle);
            }

            if (Input.GetKeyDown(KeyCode.F1))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(battles[0]);
            }
            
            if(Input.GetKeyDown(KeyCode.F6))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(battles[1]);
            }

            if(Input.GetKeyDown(KeyCode.F3))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(battles[2]);
            }

            if(Input.GetKeyDown(KeyCode.F4))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(battles[3]);
            }

            if(Input.GetKeyDown(KeyCode.F5))
            {
                PrepareForBattle();
                BattleManager.Setup.LoadAndStartBattle(battles[4]);
            }
        }
    }

    public void WarmachineLoad()
    {
        Level5Party();
        BattleManager.Setup.LoadAndStartBattle(warmachineBattle);
    }

    /// <summary>
    /// Runs four rounds of LevelUp on every unit in the party list, resetting exp to 0 after each
    /// round. It then learns and shows every skill whose levelRequired is at or below the unit's
    /// new level.
    /// </summary>
    public void Act2Load()
    {
        List<Unit> us = PartyManager.Instance.units;
        for (int i = 0; i < 4; i++)
        {
            us.ForEach(u =>
            {
                u.LevelUp();
                u.exp = 0;
            });
        }
        us.ForEach(u =>
        {
            u.charSkills.ForEach(s =>
            {
                if(s.levelRequired <= u.level)
                {
                    s.learned = true;
                    s.visible = true;
                }
            });
        });
    }

    /// <summary>
    /// Each Add method adds the named unit when add is true and removes it when add is false.
    /// </summary>
    public void AddAurora(bool add)
    {
        if(add)
        {
            PartyManager.Instance.AddUnit(AuroraIdentifier);
        }
        else
        {
            PartyManager.Instance.RemoveUnit(AuroraIdentifier);
        }
    }

    public void AddBrigandine(bool add)
    {
        if(add)
        {
            PartyManager.Instance.AddUnit(BrigandineIdentifier);
        }
        else
        {
            PartyManager.Instance.RemoveUnit(BrigandineIdentifier);
        }
    }

    public void AddFren(bool add)
    {
        if (add)
        {
            PartyManager.Instance.AddUnit(FrenIdentifier);
        }
        else
        {
            PartyManager.Instance.RemoveUnit(FrenIdentifier);
        }
    }

    public void AddHellaron(bool add)
    {
        if (add)
        {
            PartyManager.Instance.AddUnit(HellaronIdentifier);
        }
        else
        {
            PartyManager.Instance.RemoveUnit(HellaronIdentifier);
        }
    }

    public void SimpleParty()
    {
        AddAurora(true);
    }

    public void DuoParty()
    {
        AddAurora(true);
        AddBrigandine(true);
    }

    /// <summary>
    /// Sets story state from the inspector lists, adds three units, then runs the same level and
    /// skill pass as Act2Load; the units are added first so that the pass covers them.
    /// </summary>
    public void Act2Testing()
    {
        chaosManager.AddChaos(2);
        chaosManager.AddOrder(2);

        foreach(Task t in setCompleteTasks)
        {
            t.completed = true;
        }
        foreach(Boolean b in setTrueBooleans)
        {
            b.isTrue = true;
        }
        foreach(Boolean b in setFalseBooleans)
        {
            b.isTrue = false;
        }

        AddAurora(true);
        AddBrigandine(true);
        AddFren(true);

        List<Unit> us = PartyManager.Instance.units;

        for (int i = 0; i < 4; i++)
        {
            us.ForEach(u =>
            {
                u.LevelUp();
                u.exp = 0;
            });
        }
        us.ForEach(u =>
        {
            u.charSkills.ForEach(s =>
            {
                if (s.levelRequired <= u.level)
                {
                    s.learned = true;
                    s.visible = true;
                }
            });
        });
    }

    /// <summary>
    /// Unlocks every skill in SkillCollection, not just the party's skills, and gives each party
    /// unit one LevelUp.
    /// </summary>
    public void Level2Party()
    {
        AddAurora(true);
        AddBrigandine(true);

        SkillCollection.Skills.ForEach(s => s.learned = s.visible = true);

        PartyManager.Instance.units.ForEach(u => u.LevelUp());
    }

    public void Level5Party()
    {
        AddAurora(true);
        AddBrigandine(true);
        AddFren(true);
        AddHellaron(true);
        SkillCollection.Skills.ForEach(s => s.learned = s.visible = true);

        // Up to five LevelUp calls per unit, each skipped once level reaches 6; a unit already at
        // 6 or above gets none.
        PartyManager.Instance.units.ForEach(u =>
        {
            if(u.level < 6)
            {
                u.LevelUp();
            }
            if (u.level < 6)
            {
                u.LevelUp();
            }
            if (u.level < 6)
            {
                u.LevelUp();
            }
            if (u.level < 6)
            {
                u.LevelUp();
            }
            if (u.level < 6)
            {
                u.LevelUp();
            }
        });
    }

    public void MyrvallarParty()
    {
        AddAurora(true);
        AddBrigandine(true);
        AddFren(true);
        SkillCollection.Skills.ForEach(s => s.learned = s.visible = true);

        PartyManager.Instance.units.ForEach(u => 
        {
            // Loops until level 3, so it relies on each LevelUp raising level; a unit already at 3
            // or above is left untouched.
            while (u.level < 3)
            {
                u.LevelUp();
            }
        });

        // Cogni is enabled and both tutorials are marked not done, the same flags that
        // PrepareForBattle sets.
        GameManager.CogniEnabled = true;
        GameManager.SkillTutDone = false;
        GameManager.CustoTutorialDone = false;
    }

    /// <summary>
    /// Sets the story mode flags and closes the game over, dialogue and customization screens. It
    /// also ends any dialogue before the inventory and party are set up.
    /// </summary>
    void PrepareForBattle()
    {
        GameManager.CogniEnabled = true;
        GameManager.SkillTutDone = false;
        GameManager.CustoTutorialDone = false;
        GameManager.IsStoryMode = true;
        GameManager.CogniEnabled = true;

        GameOverScreen.Instance.Close();
        DialogueScreen.Instance.Close(null);
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.EndDialogue);
        CustomizationScreen.Instance.Close();
        //Give items
        for (int i = 0; i < ItemCollection.Items.Count; i++)
        {
            Item it = ItemCollection.Items[i];
            it.amountOwned = 0;
            Equipment equip = it as Equipment;
            if (equip != null)
            {
                equip.purchased = true;
            }
            inventory.AddItem(it, 5);
        }

        // Each flag decides whether its unit is added or removed, so the party matches the
        // inspector settings.
        AddAurora(addAurora);
        AddBrigandine(addBrigandine);
        AddFren(addFren);
        AddHellaron(addHellaron);

        foreach (Unit u in uniqueUnits)
        {
            PartyManager.Instance.AddUnit(u.identifier);
        }

        //Healing
        PartyManager.Instance.HealParty();
    }

    /// <summary>
    /// Prepares the party, closes the remaining battle and dialogue screens and points GameManager
    /// at the world map's base camp. It then fades to the world map scene and shows the player
    /// screen once loading completes.
    /// </summary>
    void LoadMapShortcut()
    {
        PrepareForBattle();

        GameOverScreen.Instance.Close();
        VictoryScreen.Instance.HideScreen();
        DialogueScreen.Instance.Close(null);
        AbstractMessenger<DialogueMessages>.Broadcast(DialogueMessages.EndDialogue);
        GameManager.CurrentLocation = "SCN_WorldMap";
        GameManager.CurrentNode = "BaseCamp";
        CustomizationScreen.Instance.Close();
        BattleScreen.Instance.HideScreen();

        // Cogni is set to exactly 800, replacing any earlier amount.
        inventory.Cogni = 800;

        // Sets amountOwned to 0 on every item after PrepareForBattle's grant. It unequips all
        // equipment except items whose localized name contains Eye or whose identifier contains
        // Pie.
        for (int i = 0; i < ItemCollection.Items.Count; i++)
        {
            Item it = ItemCollection.Items[i];
            it.amountOwned = 0;
            if (!it.LocalizedName.Contains("Eye") && !it.nameIdentifier.Contains("Pie"))
            {
                Equipment equip = it as Equipment;
                if (equip != null)
                {
                    equip.equipped = false;
                }
            }
        }

        SceneController.Instance.FadeAndLoadScene("SCN_WorldMap", null, () =>
        {
            PlayerScreen.Instance.Show();
        }, false);
    }
}
