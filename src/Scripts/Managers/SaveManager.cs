/*
 * Drives the save/load slot screen and the reading, writing and applying of save data. Start
 * builds saveDatas, one entry per SaveSlot in selectables, from the JSON files in the persistent
 * data folder. Each refresh binds every slot to the entry at its index, with null meaning empty.
 * Clicking a slot goes through confirmation popups to ConfirmSave or ConfirmLoad. Saves are
 * written as indented JSON to SaveData_<index>.data; loads broadcast messages, push the data into
 * the game's collections and managers, upgrade pre-version-1 saves, and fade into the saved scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;
using JsonUtility = UnityEngine.JsonUtility;
using Object = UnityEngine.Object;

public class SaveManager : SelectablesScreen<SaveSlot>
{
    public static SaveManager Instance;

    public bool isVisible;
    
    /// <summary>
    /// True while the screen was opened for saving; false means loading.
    /// </summary>
    bool isSaving;
    /// <summary>
    /// isMainMenu follows the MainMenu game state through the add/remove messages, not the current
    /// scene.
    /// </summary>
    bool isNewGame, isMainMenu;
    /// <summary>
    /// Contains a "$" placeholder that is replaced with the slot index when a path is built.
    /// </summary>
    string savePath;
	string saveFolderPath;

    [SerializeField] AudioClip gameSavedClip;
    [SerializeField] AudioClip gameLoadedClip;
    [SerializeField] TextLocalizer titleLocalizer;

    /// <summary>
    /// Set on each click and read later by the confirmation callbacks.
    /// </summary>
    SaveSlot selectedSlot;
    /// <summary>
    /// Target of AutoSave; stays null until a slot is loaded, saved or picked for a new game.
    /// </summary>
    SaveSlot autoSaveSlot;

    /// <summary>
    /// Parallel to selectables: entry i belongs to slot i, and null marks an empty slot.
    /// </summary>
    [NonSerialized] List<SaveData> saveDatas;

    // Readonly
    bool IsSaving { get { return isSaving; } }


    #region Fix Group

    [Header("Fix Group")]
    [SerializeField] Item elvenTome;
    [SerializeField] Item potionOfUndo;
    [SerializeField] Task fleeThePalaceTask;
    [SerializeField] Quest endingQuest;
    [SerializeField] Boolean returnTomeBool;
    [SerializeField] Location campALocation;
    [SerializeField] Location act3Palace;
    [SerializeField] Location throneLocation;
    [SerializeField] Location minesExitToLennoriennLocation;
    [SerializeField] List<Equipment> highTomes;
    [SerializeField] List<Equipment> veryHighTomes;

    #endregion

    #region Awake Initialization
    protected override void AwakeInitialization()
    {
        Instance = this;

        // Create Save Path Constants
		savePath = Application.persistentDataPath + "/SaveData_$.data";
		saveFolderPath = Application.persistentDataPath;

		// Register to System Messages
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.GameSaved, PS4SaveSuccessful);

		// Each handler registered in this method is removed in OnDestroy with the same method
		// group, so the two lists must be edited together.
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.AddGameState, OnGameStateAdded);
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.RemoveGameState, OnGameStateRemoved);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.AutoSave, AutoSave);
    }
    #endregion

    #region Start Initialization

    protected override void StartInitialization()
    {
		// Standalone slot data must exist before UpdateSlots binds it to selectables by index.
		PrepareStandaloneSlots();
		UpdateSlots();
    }

	void PrepareStandaloneSlots()
	{
		// Create SaveData Instances for each SaveSlot instance in the selectables property.
		saveDatas = new List<SaveData>(selectables.Count);
		// Filling with nulls makes Count equal Capacity so entries can be assigned by index; a
		// list with only reserved capacity would throw on the indexer.
		for ( int i = 0; i< saveDatas.Capacity; i++ )
		{
			saveDatas.Add(null);
		}

		if ( !Directory.Exists(saveFolderPath) )
		{
			Directory.CreateDirectory(saveFolderPath);
		}

        int filesCount = 0;

		// Retrieve the correct SaveData Instance from save files. Store it in the saveDatas list.
		foreach ( string file in Directory.EnumerateFiles(saveFolderPath, "SaveData_*.data") )
		{
			if ( filesCount >= saveDatas.Capacity )
			{
				return;
			}

			// Each file is read inside its own try, so a file that fails to read or parse, or
			// whose slotIndex falls outside the list, is logged and skipped without stopping the
			// others.
			try
			{
				SaveData singleSaveData = ReadSaveFromFile(file);

                // Saves older than version 1 get isHardMode derived from isStoryMode: a story-mode
                // save becomes not hard, and any other becomes hard.
                if ( singleSaveData.version < 1 )
                {
                    Debug.Log(string.Format("Older Save Data Detected. Version: {0}. Slot: {1}.", singleSaveData.version, singleSaveData.slotIndex));

                    if ( singleSaveData.isStoryMode )
                    {
                        singleSaveData.isHardMode = false;
                    }
                    else
                    {
                        singleSaveData.isHardMode = true;
                    }
                }


                // The slot comes from the slotIndex stored inside the file, not from the number in
                // its file name.
                int newIndex = singleSaveData.slotIndex;
                //Check to not replace saves that have their true index in the correct place already.
                if ( saveDatas[newIndex] == null )
				{
					saveDatas[singleSaveData.slotIndex] = singleSaveData;
				}
				else
				{
                    newIndex += 1;
					MathfExtensionMethods.Repeat(newIndex, 0 , saveDatas.Count - 1);
				}
			}
			catch ( Exception e )
			{
				Debug.LogError(e);
			}
		}
	}

    private void ShowConsoleSlots()
    {
        // Off console this returns at once, keeping the list built from files at Start.
        if (!pan.PlatformManager.IsConsole())
        {
            return;
        }

        // Create SaveData Instances for each SaveSlot instance in the selectables property.
        saveDatas = new List<SaveData>(selectables.Count);
        
        // On console the list is rebuilt from scratch on every UpdateSlots, null-filled the same
        // way as the standalone list.
        for ( int i = 0; i < saveDatas.Capacity; i++ )
        {
            saveDatas.Add(null);
        }

        

        string[] filenames = pan.PlatformManager.GetAllFilenames();

        int filesCount = 0;
        for ( int i = 0; i < saveDatas.Count; i++ )
        {
            if ( filesCount >= saveDatas.Capacity )
            {
                return;
            }

            string file = filenames[i];
            try
            {
                string serializedSlot = pan.PlatformManager.GetLoadFile(file);

				SaveData singleSaveData = null;
                // Null or empty contents leave the entry for this position null, shown as an empty
                // slot.
                if ( serializedSlot != null && serializedSlot != String.Empty)
                {
                    singleSaveData = GetSaveFromString(serializedSlot);
                }
                else
                {
                    continue;
                }

                if ( singleSaveData != null )
                {
                    int newIndex = singleSaveData.slotIndex;
                    //Check to not replace saves that have their true index in the correct place already.
                    if ( saveDatas[newIndex] == null )
                    {
                        saveDatas[singleSaveData.slotIndex] = singleSaveData;
                    }
                    else
                    {
                        newIndex += 1;
                        MathfExtensionMethods.Repeat(newIndex, 0, saveDatas.Count - 1);
                    }
                }
            }
            catch ( Exception e )
            {
                Debug.LogError(e);
            }
        }
    }

    #endregion

    #region Standalone Save Methods

    SaveData GetSaveFromString(string data)
    {
        return JsonUtility.FromJson<SaveData>(data);
    }

    #endregion

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.GameSaved, PS4SaveSuccessful);

		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.AddGameState, OnGameStateAdded);
		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.RemoveGameState, OnGameStateRemoved);

        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.AutoSave, AutoSave);

        base.OnDestroy();
    }

    #region System Messages Methods
    void OnGameStateAdded(GameState gameState)
    {
        if (gameState == GameState.MainMenu)
        {
            isMainMenu = true;
        }
    }

    void OnGameStateRemoved(GameState gameState)
    {
        if (gameState == GameState.MainMenu)
        {
            isMainMenu = false;
        }
    }

	public void Show(bool saving, bool newGame = false)
    {
        isSaving = saving;
        isNewGame = newGame;
        isVisible = true;

        if (IsSaving)
        {
            titleLocalizer.SetKey(isNewGame ? "UI/NEWGAME" : "UI/SAVEGAME");
        }
        else
        {
            titleLocalizer.SetKey("UI/LOADGAME");
        }

        // Slots are refreshed on each open, so the list reflects saves made since the last one.
        UpdateSlots();
		// The Options state added here is removed in Close, so every Show needs a matching Close.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Options);
        base.Show();
    }

    public override bool Close()
    {
        isVisible = false;
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Options);
        return base.Close();
    }

    /// <summary>
    /// Parameterless wrapper, so Close, which returns bool, can be passed as the popup's dismissal
    /// callback.
    /// </summary>
    void CloseScreen()
    {
		Close();
    }

    #endregion

    #region Slot Updates
    void UpdateSlots()
    {

		ShowConsoleSlots();

		// Update SaveSlot instances in the selectables list to match their respective SaveData from save instances.
		for ( int i = 0; i < selectables.Count; i++ )
        {
            SaveData singleSaveData = saveDatas[i];
            // Relies on saveDatas having at least selectables.Count entries, which holds because
            // both lists are sized from selectables.Count.
            selectables[i].SetSaveData(singleSaveData,slot => OnSlotClicked(slot));
        }
    }
    #endregion

    #region Saving Methods

    void AutoSave()
    {
        // Nothing is saved until some slot has become the auto-save target.
        if (autoSaveSlot != null)
        {
            SaveToSlot(autoSaveSlot);
        }
    }

    void OnSlotClicked(SaveSlot slot)
    {
        selectedSlot = slot;

        SaveData saveData = slot.SaveData;

        // Saving overwrites an occupied slot only after confirmation and writes to an empty one
        // directly; loading an empty slot only shows an error.
        if (IsSaving)
        {
            if (saveData != null)
            {
                //If there's already something saved in this slot, Request Cofirmation to overwrite.
                string warningMessage = LocalizationManager.GetString("UI/OVERWRITESAVEWARNING");
                string yesOption = DCString.ConfirmKey.Localized();
                string noOption = DCString.CancelKey.Localized();

                MessagePopup.Instance.ShowConfirmationMessage(warningMessage, yesOption, noOption, ConfirmSave);
            }
            else
            {
                ConfirmSave();
            }
        }
        else
        {
            if (saveData != null)
            {
                // Loading from the main menu skips the confirmation shown while a game is running.
                if (isMainMenu)
                {
                    ConfirmLoad();
                }
                else
                {
                    string savedWarningMessage = LocalizationManager.GetString("UI/LOADSAVEWARNING");
                    string yesOption = DCString.ConfirmKey.Localized();
                    string noOption = DCString.CancelKey.Localized();

                    MessagePopup.Instance.ShowConfirmationMessage(savedWarningMessage, yesOption, noOption, ConfirmLoad);
                }
            }
            else
            {
                string emptyWarningMessage = LocalizationManager.GetString("UI/EMPTYSAVEWARNING");
                MessagePopup.Instance.ShowMessage(emptyWarningMessage, PopUpMessageType.Error);
            }
        }
    }

    void ConfirmLoad()
    {
        // The loaded slot becomes the auto-save target.
        autoSaveSlot = selectedSlot;
        AudioManager.PlayClip(gameLoadedClip);

        // Game speed is reset to 1 before the 0.15 second fade to opaque, and LoadGame runs only
        // once the fade completes.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ChangeGameSpeed, 1.0f);
        StartCoroutine(ScreenFader.Instance.FadeToAlpha(1.0f, 0.15f, () =>
        {
            LoadGame(selectedSlot.SaveData);
        }
        ));
    }

    void ConfirmSave()
    {
        AudioManager.PlayClip(gameSavedClip);

        // A new game writes no file here; the slot is only remembered as the auto-save target
        // before StartNewGame runs.
        if (isNewGame)
        {
            isNewGame = false;
            autoSaveSlot = selectedSlot;
            GameManager.Instance.StartNewGame();

            Close();
        }
        else
        {
            SaveToSlot(selectedSlot);

            string message = LocalizationManager.GetString("UI/SAVESUCCESSFUL");
            // The success popup closes this screen through CloseScreen when it is dismissed.
            MessagePopup.Instance.ShowMessage(message, CloseScreen, PopUpMessageType.SaveSuccessful);
        }
    }

    void PS4SaveSuccessful()
    {
    }

    void SaveToSlot(SaveSlot saveSlot)
    {
        // Recorded first, so even the new-game branch below updates the auto-save target.
        autoSaveSlot = saveSlot;
        // While isNewGame is still set, the call only clears the flag and writes nothing.
        if (isNewGame)
        {
            isNewGame = false;
            return;
        }

        // The slot's position in selectables is the index used for the list entry, the SaveData
        // and the file name.
        int slotIndex = selectables.IndexOf(saveSlot);

        SaveData saveData = new SaveData(slotIndex);

        // The list entry and slot display are updated before the file write; a write failure
        // throws out of this method, so GameSaved is then not broadcast.
        saveDatas[slotIndex] = saveData;
        saveSlot.SetSaveData(saveData,slot => OnSlotClicked(slot));
		
		WriteSaveToFile(saveData, slotIndex);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameSaved);
    }

    #endregion

    #region Read & Write to File
    SaveData ReadSaveFromFile(string file)
    {
        // Read or parse errors propagate to the caller's try block.
        return JsonUtility.FromJson<SaveData>(File.ReadAllText(file));
    }

    void WriteSaveToFile(SaveData saveData,int dataID)
    {
        try
        {
            var serializedSaveData = JsonUtility.ToJson(saveData,true);
            // The template's "$" becomes the index, so data for slot 2 goes to SaveData_2.data in
            // the persistent data folder.
            File.WriteAllText(savePath.Replace("$",dataID.ToString()), serializedSaveData);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            // Logs and rethrows, leaving handling to the caller.
            throw;
        }
    }
    #endregion

    #region Loading Methods
    void LoadGame(SaveData saveData)
    {
        isNewGame = false;
        // WillLoadGame goes out before any data is applied, and QuestManager empties its quest
        // dictionary on it.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.WillLoadGame);

        Close(); // This closes the save/loadscreen, not the actual game.

        // Listeners get the whole SaveData before the fields below are pushed into the game's
        // systems.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GameLoaded, saveData);

        SavedParty savedParty = saveData.savedParty;
        SavedHighlights savedHighlights = saveData.savedHighlights;
        SavedInventory savedInventory = saveData.savedInventory;
        SavedQuestCollection savedQuestCollection = saveData.savedQuestCollection;
        SavedQuestLog savedQuestLog = saveData.savedQuestLog;
        SavedWorld savedWorld = saveData.savedWorld;

        GameManager.IsHardMode = saveData.isHardMode;
        GameManager.IsStoryMode = saveData.isStoryMode;
        GameManager.HasLockpick = saveData.hasLockpick;
        GameManager.SkillTutDone = saveData.skillTutDone;
        GameManager.CustoTutorialDone = saveData.custoTutDone;
        GameManager.LockpickTutorialDone = saveData.lockpickTutDone;
        GameManager.playTime = saveData.playTime;
        GameManager.CogniEnabled = saveData.cogniEnabled;

        GameManager.CurrentLocation = saveData.savedActiveScene;
        GameManager.CurrentNode = saveData.savedMapLocation;

        //活动的&开放的地图
        MapInfoCollection.Instance.LoadFromSave(saveData);

        // Only dungeons and locations whose hash resolves are updated; unknown hashes are skipped,
        // and locations absent from the save keep their current flags.
        for (int i = 0; i < savedWorld.savedDungeons.Length; i++)
        {
            SavedWorld.SavedDungeon savedDungeon = savedWorld.savedDungeons[i];
            Dungeon dungeon = DungeonCollection.GetDungeon(savedDungeon.hash);
            if (dungeon)
            {
                for (int j = 0; j < savedDungeon.savedLocations.Length; j++)
                {
                    SavedWorld.SavedLocation savedLocation = savedDungeon.savedLocations[j];
                    Location location = dungeon.GetLocation(savedLocation.hash);
                    if (location)
                    {
                        location.open = savedLocation.open;
                        location.cleared = savedLocation.cleared;
                        location.visible = savedLocation.visible;
                        location.visited = savedLocation.visited;
                    }
                }
            }
        }

        // Same flag copy for locations stored outside any dungeon.
        for (int i = 0; i < savedWorld.savedLocations.Length; i++)
        {
            Location location = LocationCollection.GetLocation(savedWorld.savedLocations[i].hash);
            if (location)
            {
                location.open = savedWorld.savedLocations[i].open;
                location.cleared = savedWorld.savedLocations[i].cleared;
                location.visible = savedWorld.savedLocations[i].visible;
                location.visited = savedWorld.savedLocations[i].visited;
            }
        }

        //物品和配方
        for (int i = 0; i < savedHighlights.items.Length; i++)
        {
            Item item = ItemCollection.GetItem(savedHighlights.items[i].hash);
            if (item)
            {
                item.seen = savedHighlights.items[i].seen;
            }
        }

        for (int i = 0; i < savedHighlights.recipes.Length; i++)
        {
            Recipe recipe = RecipeCollection.GetRecipe(savedHighlights.recipes[i].hash);
            if (recipe)
            {
                recipe.seen = savedHighlights.recipes[i].seen;
                recipe.revealed = savedHighlights.recipes[i].revealed;
            }
        }

        //布尔标记
        for (int i = 0; i < savedWorld.savedBooleans.Length; i++)
        {
            Boolean boolean = BooleanCollection.GetBoolean(savedWorld.savedBooleans[i].hash);
            if (boolean)
            {
                boolean.isTrue = savedWorld.savedBooleans[i].isTrue;
            }
        }


        PartyManager.Instance.LoadSavedParty(savedParty);
        Inventory.Instance.LoadSavedInventory(savedInventory);

        Glossary glossary = Resources.Load<Glossary>("Glossary");
        glossary.LoadFromSave(saveData.savedGlossary);
        Glossary journal = Resources.Load<Glossary>("Journal");
        journal.LoadFromSave(saveData.savedJournal);

        // Chaos and order go through the Add methods rather than being set, with order passed
        // negated.
        ChaosManager.Instance.AddChaos(saveData.chaosValue);
        ChaosManager.Instance.AddOrder(-saveData.orderValue);
        ChaosManager.Instance.WillChangeLabel();

        QuestCollection.Instance.LoadFromSave(savedQuestCollection);
        QuestLog.Instance.LoadFromSave(savedQuestLog);

        // The upgrade runs after all saved data is applied, so its checks read the loaded
        // locations, quests, items and node.
        if (saveData.version < 1)
        {
            Debug.Log(string.Format("Updating Older Save Data. Version: {0}. Slot: {1}.", saveData.version, saveData.slotIndex));

            try
            {
                var serializedSaveData = JsonUtility.ToJson(saveData, true);
                // Backs up the loaded data beside the save with .bkp in place of .data, e.g.
                // SaveData_2.bkp for slot 2; a failure is only logged and the upgrade continues.
                File.WriteAllText(savePath.Replace("$", saveData.slotIndex.ToString()).Replace(".data", ".bkp"), serializedSaveData);
                Debug.Log(string.Format("Backup Save Created Successfully for Save. Index: {0}.", saveData.slotIndex));
            }
            catch (Exception e)
            {
                Debug.Log("Could not create backup save. Error Message: " + e.Message);
            }

            // Same story/hard mode rule as applied when files are read at Start.
            if (GameManager.IsStoryMode)
            {
                GameManager.IsHardMode = false;
            }
            else
            {
                GameManager.IsHardMode = true;
            }

            // Each of these two visited locations grants one potion.
            if ( campALocation.visited )
            {
                Inventory.Instance.AddItem(potionOfUndo, 1);
            }

            if ( minesExitToLennoriennLocation.visited )
            {
                Inventory.Instance.AddItem(potionOfUndo, 1);
            }

            // Cogni grows by a fixed amount per purchased tome: two purchased highTomes and one
            // purchased veryHighTome add 400 + 400 + 600 = 1400.
            foreach( Equipment item in highTomes )
            {
                if ( item.purchased )
                {
                    Inventory.Instance.Cogni += 400;
                }
            }

            foreach ( Equipment item in veryHighTomes )
            {
                if ( item.purchased )
                {
                    Inventory.Instance.Cogni += 600;
                }
            }

            if ( throneLocation.cleared )
            {
                Inventory.Instance.Cogni += 1050;
            }

            // The bonus applies if the ending quest has started, or if the saved node is
            // act3Palace while the flee task is active.
            if ( endingQuest.state == QuestState.Started
                || (GameManager.CurrentNode == act3Palace.identifier  && fleeThePalaceTask.active) )
            {
                Inventory.Instance.Cogni += 740;
            }

            if ( elvenTome.amountOwned > 0 )
            {
                returnTomeBool.isTrue = true;
            }

        }

        // Loads the saved scene without the fairy effect over a 0.5 second fade; this
        // SceneController overload clears its one-shot callbacks.
        SceneController.Instance.FadeAndLoadScene(saveData.savedActiveScene, false, 0.5f);

    }

    #endregion
}
