/*
 * Builds a snapshot of the whole game state when a SaveData is constructed for a slot. Each nested
 * Saved* class copies values from a live object in its constructor, and keeps identifiers or
 * hashes next to the copied flags so that entries can be matched by hash later. Arrays and lists
 * are sized from their sources and follow the source order. Because everything is read during the
 * constructor, all managers, collections and assets it uses must already be loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// DO NOT RENAME - JSON SAVE DATA
[Serializable]
public class SaveData
{
    // General Data
    public int version;
    /// <summary>
    /// The save slot this snapshot is written for.
    /// </summary>
    public int slotIndex;
    /// <summary>
    /// Play time in seconds, the same unit that TimeSpan.FromSeconds reads below.
    /// </summary>
    public float playTime;
    /// <summary>
    /// These default to empty strings, so a field the constructor does not fill (characterName when
    /// there are no active units) is never null.
    /// </summary>
    public string dateString = String.Empty;
    public string playTimeString = String.Empty;
    public string characterName = String.Empty;
    public bool isHardMode;
    public bool isStoryMode;

    // Saved Data
    public string savedMapLocation = String.Empty;
    public string savedActiveScene = String.Empty;
    public string savedLocationNameKey = String.Empty;
    /// <summary>
    /// The constructor never sets these tutorial flags, so a newly built SaveData always records
    /// them as still pending.
    /// </summary>
    public bool dungeonTutorialPending = true;
    public bool battleTutorialPending = true;
    public bool customizeTutorialPending = true;
    public bool chaosTutorialPending = true;

    /// <summary>
    /// Each section below is filled by its own Saved* constructor, which runs once inside the
    /// SaveData constructor.
    /// </summary>
    public SavedHighlights savedHighlights;
    public SavedInventory savedInventory;

    public SavedQuestLog savedQuestLog;
    public SavedMapInfoCollection savedMapInfoCollection;
    public SavedQuestCollection savedQuestCollection;
    public SavedWorld savedWorld;
    public SavedGlossary savedGlossary;
    /// <summary>
    /// The journal uses the same SavedGlossary shape as the glossary.
    /// </summary>
    public SavedGlossary savedJournal;
    public SavedParty savedParty;

    // Chaos (Morality system)
    public int chaosValue;
    public int orderValue;

    public bool cogniEnabled;
    public bool customizationUnlocked;
    public bool skillTutDone;
    public bool hasLockpick;
    public bool custoTutDone;
    public bool lockpickTutDone;

    /// <summary>
    /// Counters copied from Achievements so that they carry over between sessions.
    /// </summary>
    public int cogniSpent;
    public int locksOpened;
    public int enemiesDefeated;
    public int teamEnemiesDefeated;
    public int obstaclesDestroyed;
    public bool hasPerfectScore;

    /// <summary>
    /// Copies all live state at once. The slot index is the only value passed in; everything else
    /// comes from static managers and collections.
    /// </summary>
    public SaveData(int slotIndex)
    {
        // Sets the format version written into every new save.
        version = 1;
        this.slotIndex = slotIndex;

        playTime = GameManager.playTime;

        // The '/' in a .NET custom date format is the current culture's date separator, so the
        // written separator can differ between cultures.
        dateString = String.Format("{0:dd/MM/yyyy}", DateTime.Now);
        TimeSpan time = TimeSpan.FromSeconds(GameManager.playTime);
        // TimeSpan.Hours is the hours part only, without whole days. For example, 3725 seconds
        // gives "01:02:05".
        playTimeString = String.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
        // With no active units, characterName stays empty; otherwise it takes the identifier of
        // unit 0.
        if (PartyManager.Instance.activeUnits.Count > 0)
        {
            characterName = PartyManager.Instance.GetUnit(0).identifier;
        }

        isHardMode = GameManager.IsHardMode;
        isStoryMode = GameManager.IsStoryMode;
        
        cogniEnabled = GameManager.CogniEnabled;
        skillTutDone = GameManager.SkillTutDone;
        custoTutDone = GameManager.CustoTutorialDone;
        hasLockpick = GameManager.HasLockpick;
        lockpickTutDone = GameManager.LockpickTutorialDone;

        // Save core scene info
        savedActiveScene = SceneController.Instance.activeScene;
        savedMapLocation = GameManager.CurrentNode;
        savedLocationNameKey = GameManager.CurrentLocationNameKey;

        // World Data
        savedWorld = new SavedWorld();
        // Each constructor copies its source exactly as it is at this moment; later changes to the
        // game do not affect this snapshot.
        savedMapInfoCollection = new SavedMapInfoCollection(MapInfoCollection.Instance);
        savedHighlights = new SavedHighlights();
        savedQuestCollection = new SavedQuestCollection(QuestCollection.Instance);
        savedQuestLog = new SavedQuestLog(QuestLog.Instance);
        savedInventory = new SavedInventory(Inventory.Instance);

        // Party Data
        savedParty = new SavedParty(PartyManager.Instance);

        // Glossary Data
        savedGlossary = new SavedGlossary(Resources.Load<Glossary>("Glossary"));
        savedJournal = new SavedGlossary(Resources.Load<Glossary>("Journal"));

        // Chaos
        chaosValue = ChaosManager.Instance.chaosValue;
        orderValue = ChaosManager.Instance.orderValue;

        // Achievements
        Achievements achievements = Achievements.Instance;
        cogniSpent = achievements.cogniSpent;
        locksOpened = achievements.locksOpened;
        enemiesDefeated = achievements.enemiesDefeated;
        teamEnemiesDefeated = achievements.teamEnemiesDefeated;
        obstaclesDestroyed = achievements.obstaclesDestroyed;
        hasPerfectScore = achievements.hasPerfectScore;
    }
}

/// <summary>
/// Snapshot of world progress: every location, every dungeon with its own locations, and every
/// Boolean flag, each kept in collection order.
/// </summary>
[Serializable]
public class SavedWorld
{
    [Serializable]
    public class SavedBoolean
    {
        public string identifier;
        public bool isTrue;
        public int hash;

        /// <summary>
        /// Stores the identifier and the hash together with the flag's value.
        /// </summary>
        public SavedBoolean(Boolean boolean)
        {
            identifier = boolean.identifier;
            hash = boolean.hash;
            isTrue = boolean.isTrue;
        }
    }

    public SavedBoolean[] savedBooleans;

    [Serializable]
    public class SavedLocation
    {
        public string identifier;
        public int hash;
        public bool open; // If this location is open and able to be visited
        public bool cleared; // If the location is completed (Cleared of enemies).
        public bool visible; // If the location is visible and is able to be seen
        public bool visited; // If the location has been visited

        public SavedLocation(Location location)
        {
            identifier = location.identifier;
            hash = location.hash;
            open = location.open;
            cleared = location.cleared;
            visible = location.visible;
            visited = location.visited;
        }
    }

    public SavedLocation[] savedLocations;
    
    [Serializable]
    public class SavedDungeon
    {
        public string identifier;
        public int hash;
        /// <summary>
        /// A dungeon's locations are nested inside it and kept apart from the top-level
        /// savedLocations.
        /// </summary>
        public SavedLocation[] savedLocations;

        public SavedDungeon(Dungeon dungeon)
        {
            identifier = dungeon.identifier;
            hash = dungeon.hash;
            // dungeon.locations is an array, so Length sets the size here and entry i copies
            // location i.
            savedLocations = new SavedLocation[dungeon.locations.Length];
            for (int i = 0; i < dungeon.locations.Length; i++)
            {
                savedLocations[i] = new SavedLocation(dungeon.locations[i]);
            }
        }
    }

    public SavedDungeon[] savedDungeons;

    /// <summary>
    /// Reads the static collections, so each of them must be loaded before a SavedWorld is built.
    /// </summary>
    public SavedWorld()
    {
        savedLocations = new SavedLocation[LocationCollection.Locations.Count];
        for (int i = 0; i < savedLocations.Length; i++)
        {
            savedLocations[i] = new SavedLocation(LocationCollection.Locations[i]);
        }

        savedDungeons = new SavedDungeon[DungeonCollection.Dungeons.Count];
        for (int i = 0; i < savedDungeons.Length; i++)
        {
            savedDungeons[i] = new SavedDungeon(DungeonCollection.Dungeons[i]);
        }

        savedBooleans = new SavedBoolean[BooleanCollection.Booleans.Count];
        for (int i = 0; i < savedBooleans.Length; i++)
        {
            savedBooleans[i] = new SavedBoolean(BooleanCollection.Booleans[i]);
        }
    }
}

/// <summary>
/// One player unit's progress: level, current health, mana and focus, experience, flags for each of
/// its skills, three equipped skill slots, three accessory slots, and attribute levels with unspent
/// points.
/// </summary>
[Serializable]
public class SavedUnitData
{
    public string identifier;

    public int level;
    public int hp;
    public int mp;
    public int focus;
    public int exp;

    /// <summary>
    /// The seen, visible and learned flags for one skill, keyed by the skill's hash.
    /// </summary>
    [Serializable]
    public class SavedSkill
    {
        public int hash;
        public bool seen;
        public bool visible;
        public bool learned;

        public SavedSkill(int hash, bool seen, bool visible, bool learned)
        {
            this.hash = hash;
            this.seen = seen;
            this.visible = visible;
            this.learned = learned;
        }
    }

    public SavedSkill[] savedSkills;

    public int attrMightLevel;
    public int attrFinesseLevel;
    public int attrArmorLevel;
    public int attributePointsAvailable;

    public bool benched = true;

    /// <summary>
    /// Three equipped skill slots, where a hash of 0 marks an empty slot.
    /// </summary>
    public int[] skillHashes = new int[3];
    public bool[] skillUnlocks = new bool[0];
    /// <summary>
    /// Three accessory slots that start as empty strings, so any slot past unit.scrolls.Count stays
    /// empty.
    /// </summary>
    public string[] accessories = new string[] { "", "", "" };

    public SavedUnitData(PlayerUnit unit)
    {
        this.benched = unit.benched;
        this.identifier = unit.identifier;
        this.level = unit.level;
        // Stores the current health, mana and focus values, not their maximums.
        this.hp = unit.Health;
        this.mp = unit.Mana;
        this.focus = unit.Focus;
        this.exp = unit.exp;
        
        // Holds one entry for each skill in charSkills, in the same order.
        this.savedSkills = new SavedSkill[unit.charSkills.Count];
        for (int i = 0; i < savedSkills.Length; i++)
        {
            Skill skill = unit.charSkills[i];
            savedSkills[i] = new SavedSkill(skill.hash, skill.seen, skill.visible, skill.learned);
        }

        // Slot i takes the identifier of scroll i, or an empty string if that scroll is null.
        // Index i must stay below the three accessory slots.
        for (int i = 0; i < unit.scrolls.Count; i++)
        {
            if (unit.scrolls[i] != null)
            {
                this.accessories[i] = unit.scrolls[i].identifier;
            }
            else
            {
                this.accessories[i] = "";
            }
        }

        // Slot i takes the hash of skill i, or 0 if that skill is null. Index i must stay below
        // the three skill slots.
        for (int i = 0; i < unit.skills.Count; i++)
        {
            if (unit.skills[i] != null)
            {
                this.skillHashes[i] = unit.skills[i].hash;
            }
            else
            {
                this.skillHashes[i] = 0;
            }
        }

        this.attrMightLevel = unit.attrMightLevel;
        this.attrFinesseLevel = unit.attrFinesseLevel;
        this.attrArmorLevel = unit.attrArmorLevel;
        this.attributePointsAvailable = unit.attributePointsAvailable;
    }   
}

/// <summary>
/// Records the seen flag of every item and the seen and revealed flags of every recipe, in
/// collection order.
/// </summary>
[Serializable]
public class SavedHighlights
{
    public SavedHighlight[] items;
    public SavedHighlight[] recipes;

    public SavedHighlights()
    {
        items = new SavedHighlight[ItemCollection.Items.Count];
        recipes = new SavedHighlight[RecipeCollection.Recipes.Count];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new SavedHighlight(ItemCollection.Items[i]);
        }

        for (int i = 0; i < recipes.Length; i++)
        {
            recipes[i] = new SavedHighlight(RecipeCollection.Recipes[i]);
        }
    }
}

/// <summary>
/// A single record type used for items, recipes and skills. Only the Recipe constructor sets
/// revealed; for items and skills it stays false.
/// </summary>
[Serializable]
public class SavedHighlight
{
    public string identifier;
    public int hash;
    public bool seen;
    public bool revealed;

    public SavedHighlight(Item item)
    {
        identifier = item.identifier;
        hash = item.hash;
        seen = item.seen;
    }

    public SavedHighlight(Recipe recipe)
    {
        identifier = recipe.identifier;
        hash = recipe.hash;
        seen = recipe.seen;
        revealed = recipe.revealed;
    }

    public SavedHighlight(Skill skill)
    {
        identifier = skill.identifier;
        hash = skill.hash;
        seen = skill.seen;
    }
}

/// <summary>
/// Records each quest log entry together with its quest hash, its type and its position in the
/// log's hierarchy.
/// </summary>
[Serializable]
public class SavedQuestLog
{
    [Serializable]
    public class SavedQuestLogEntry
    {
        public int hash;
        public int questHash;
        public int siblingIndex;
        public QuestLogEntryType logType;

        public SavedQuestLogEntry(QuestLogEntry questLogEntry)
        {
            hash = questLogEntry.hash;
            questHash = questLogEntry.questHash;
            logType = questLogEntry.entryLogType;
            // The sibling index is the entry's position among the children of its parent
            // transform.
            siblingIndex = questLogEntry.transform.GetSiblingIndex();
        }
    }

    public List<SavedQuestLogEntry> savedEntries;

    public SavedQuestLog(QuestLog questLog)
    {
        savedEntries = new List<SavedQuestLogEntry>();

        foreach (KeyValuePair<int, QuestLogEntry> pair in questLog.EntriesDictionary)
        {
            if (pair.Value == null)
            {
                // A null entry is logged together with its key and then left out of the save.
                Debug.LogError($"QuestLogEntry is null when it shouldn't. Hash is {pair.Key}.");
                continue;
            }
            
            savedEntries.Add(new SavedQuestLogEntry(pair.Value));
        }

        // Sorts by sibling index in ascending order. Entries at indices 2, 0 and 1 are saved in
        // the order 0, 1, 2, which matches the order on screen.
        savedEntries.Sort((SavedQuestLogEntry a, SavedQuestLogEntry b) => { return a.siblingIndex.CompareTo(b.siblingIndex); });
    }
}

/// <summary>
/// Records the visible flag of each connection on every map, keyed by hashes.
/// MapInfoCollection.LoadFromSave reads this structure back.
/// </summary>
[Serializable]
public class SavedMapInfoCollection
{
    [Serializable]
    public class SavedMapInfo
    {
        public int hash;
        
        [Serializable]
        public class SavedMapConnection
        {
            public int hash;
            public bool visible;

            public SavedMapConnection(MapConnection mapConnection)
            {
                this.hash = mapConnection.hash;
                this.visible = mapConnection.visible;
            }
        }
        
        public List<SavedMapConnection> savedMapConnections;

        public SavedMapInfo(MapInfo mapInfo)
        {
            hash = mapInfo.hash;
            // Capacity is set to the connection count because exactly that many entries are added.
            savedMapConnections = new List<SavedMapConnection>(mapInfo.mapConnections.Count);
            for (int i = 0; i < mapInfo.mapConnections.Count; i++)
            {
                savedMapConnections.Add(new SavedMapConnection(mapInfo.mapConnections[i]));
            }
        }
    }

    public List<SavedMapInfo> savedMapInfos;

    public SavedMapInfoCollection(MapInfoCollection mapInfoCollection)
    {
        savedMapInfos = new List<SavedMapInfo>(mapInfoCollection.mapInfos.Count);
        for (int i = 0; i < mapInfoCollection.mapInfos.Count; i++)
        {
            savedMapInfos.Add(new SavedMapInfo(mapInfoCollection.mapInfos[i]));
        }
    }
}

/// <summary>
/// Records each quest's availability, success and state, together with the active, completed and
/// successful flags of every task, in list order.
/// </summary>
[Serializable]
public class SavedQuestCollection
{
    [Serializable]
    public class SavedQuest
    {
        [Serializable]
        public class SavedTask
        {
            public string identifier;
            public int hash;
            public bool active;
            public bool completed;
            public bool successful;

            public SavedTask(Task task)
            {
                this.identifier = task.identifier;
                this.hash = task.hash;
                this.active = task.active;
                this.completed = task.completed;
                this.successful = task.successful;
            }
        }

        public string identifier;
        public int hash;
        public bool available;
        public bool successful;
        public QuestState state;
        public SavedTask[] savedTasks;

        public SavedQuest(Quest quest)
        {
            identifier = quest.identifier;
            hash = quest.hash;
            available = quest.available;
            successful = quest.successful;
            state = quest.state;
            savedTasks = new SavedTask[quest.tasks.Count];
            for (int i = 0; i < savedTasks.Length; i++)
            {
                savedTasks[i] = new SavedTask(quest.tasks[i]);
            }
        }
    }

    public SavedQuest[] savedQuests;

    public SavedQuestCollection(QuestCollection questCollection)
    {
        savedQuests = new SavedQuest[questCollection.quests.Count];
        for (int i = 0; i < questCollection.quests.Count; i++)
        {
            savedQuests[i] = new SavedQuest(questCollection.quests[i]);
        }
    }
}

/// <summary>
/// Records the cogni amount and every item held by the inventory.
/// </summary>
[Serializable]
public class SavedInventory
{
    [Serializable]
    public class SavedInventoryItem
    {
        public string identifier = String.Empty;
        public int hash;
        public int amountOwned;
        public bool equipped; // If the equipment is equipped
        public bool purchased; // If the equipment is purchased

        public SavedInventoryItem(Item item)
        {
            this.identifier = item.identifier;
            this.hash = item.hash;
            this.amountOwned = item.amountOwned;
            // Only Equipment sets equipped and purchased; other items save both flags as false.
            if (item is Equipment equipment)
            {
                this.equipped = equipment.equipped;
                this.purchased = equipment.purchased;
            }
        }
    }

    /// <summary>
    /// Copied from inventory.Cogni.
    /// </summary>
    public int savedCogni;
    public SavedInventoryItem[] savedItems;

    public SavedInventory(Inventory inventory)
    {
        savedCogni = inventory.Cogni;
        savedItems = new SavedInventoryItem[inventory.items.Count];
        for (int i = 0; i < inventory.items.Count; i++)
        {
            savedItems[i] = new SavedInventoryItem(inventory.items[i]);
        }
    }
}

/// <summary>
/// Records the party's units, keeping each one at the same index it has in party.units.
/// </summary>
[Serializable]
public class SavedParty
{
    public SavedUnitData[] savedUnits;

    public SavedParty(PartyManager party)
    {
        savedUnits = new SavedUnitData[party.units.Count];
        for (int i = 0; i < party.units.Count; i++)
        {
            // A unit that is not a PlayerUnit leaves a null in its slot, so the indices still
            // match party.units.
            if (party.units[i] is PlayerUnit player)
            {
                savedUnits[i] = new SavedUnitData(player);
            }
        }
    }
}

/// <summary>
/// Records the glossary tree of categories, entries and paragraphs, with the visibility and seen or
/// updated flags at each level, matched by identifier.
/// </summary>
[Serializable]
public class SavedGlossary
{
    [Serializable]
    public class SavedCategory
    {
        public string identifier;
        public SavedEntry[] savedEntries;

        public SavedCategory(GlossaryCategory category)
        {
            identifier = category.identifier;
            savedEntries = new SavedEntry[category.entries.Count];
            for (int i = 0; i < savedEntries.Length; i++)
            {
                savedEntries[i] = new SavedEntry(category.entries[i]);
            }
        }
    }

    [Serializable]
    public class SavedEntry
    {
        [Serializable]
        public class SavedParagraph
        {
            public string identifier;
            public bool visible;
            public bool hasBeenSeen;

            public SavedParagraph(GlossaryParagraph paragraph)
            {
                identifier = paragraph.identifier;
                this.visible = paragraph.visible;
                // The paragraph's seen flag is stored under the name hasBeenSeen.
                this.hasBeenSeen = paragraph.seen;
            }
        }

        public string identifier;
        public bool visible;
        public bool updated;

        public SavedParagraph[] savedParagraphs;

        public SavedEntry(GlossaryEntry entry)
        {
            identifier = entry.identifier;
            // Reads the Visible property, not a field.
            visible = entry.Visible;
            updated = entry.updated;

            savedParagraphs = new SavedParagraph[entry.paragraphs.Count];
            for (int i = 0; i < entry.paragraphs.Count; i++)
            {
                savedParagraphs[i] = new SavedParagraph(entry.paragraphs[i]);
            }
        }
    }

    public SavedCategory[] savedCategories;

    public SavedGlossary(Glossary glossary)
    {
        savedCategories = new SavedCategory[glossary.categories.Count];
        for (int i = 0; i < glossary.categories.Count; i++)
        {
            savedCategories[i] = new SavedCategory(glossary.categories[i]);
        }
    }
}
