/*
 * Keeps the scrolling quest journal. Quest entries sit under contentTransform, and each quest's
 * task entries sit inside its entriesContainer. allEntries indexes quests and tasks by hash, while
 * entriesList holds only the top-level quest entries, and those decide where dividers go. Adding
 * or completing entries and loading a save all end by rebuilding the dividers. Visibility follows
 * the QuestLogToggle message, and entering a shop turns the journal toggle off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestLog : MonoBehaviour
{
	public static QuestLog Instance;

	[SerializeField]
	private ScrollRectToSliderValue scrollRect;

	[SerializeField]
	private Toggle journalToggle;

	[SerializeField]
	private Image toggleBackground;

	[SerializeField]
	private RectTransform contentTransform;

	[SerializeField]
	private GameObject questLogDivisionPrefab;

	[SerializeField]
	private QuestLogEntry questLogEntryPrefab;

	/// <summary>
	/// These dividers are destroyed and recreated on each call to GenerateDivisions.
	/// </summary>
	private List<GameObject> divisionsList = new List<GameObject>();

	/// <summary>
	/// Holds quest entries only, never tasks. Dividers are placed after these.
	/// </summary>
	private List<QuestLogEntry> entriesList = new List<QuestLogEntry>();

	/// <summary>
	/// Quests and tasks share one hash key space, so a task hash equal to a quest hash counts as a
	/// duplicate.
	/// </summary>
	private Dictionary<int, QuestLogEntry> allEntries = new Dictionary<int, QuestLogEntry>();

	public Dictionary<int, QuestLogEntry> EntriesDictionary => allEntries;

	private void Awake()
	{
		Instance = this;
		OnQuestLogToggle(visible: true);
	}

	private void Start()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.QuestLogToggle, OnQuestLogToggle);
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.QuestLogToggle, OnQuestLogToggle);
		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
	}

	private void OnGameStateChanged(GameState gameState)
	{
		if (gameState == GameState.Shop)
		{
			journalToggle.isOn = false;
		}
	}

	public void OnQuestLogToggle(bool visible)
	{
		// The toggle background is shown exactly when the log is hidden.
		toggleBackground.enabled = !visible;
		base.gameObject.SetActive(visible);
	}

	private void OnWillLoadGame()
	{
		// Destroy is deferred to the end of the frame, so childCount does not shrink during the
		// loop and every child is reached.
		for (int i = 0; i < contentTransform.childCount; i++)
		{
			Object.Destroy(contentTransform.GetChild(i).gameObject);
		}
		allEntries.Clear();
		entriesList.Clear();
	}

	public void RebuildScrollView()
	{
		// Rebuild is called by name through Invoke, 0.05 seconds later rather than immediately.
		scrollRect.Invoke("Rebuild", 0.05f);
	}

	public void AddQuest(Quest quest)
	{
		if (allEntries.ContainsKey(quest.hash))
		{
			Debug.Log($"Quest already exists in QuestLog. Hash {quest.hash}.");
			return;
		}
		QuestLogEntry questLogEntry = Object.Instantiate(questLogEntryPrefab, contentTransform);
		questLogEntry.SetQuest(quest);
		allEntries.Add(quest.hash, questLogEntry);
		entriesList.Add(questLogEntry);
		GenerateDivisions();
		RebuildScrollView();
	}

	public void AddTask(Task task)
	{
		if (allEntries.ContainsKey(task.hash))
		{
			Debug.Log($"Task already exists in QuestLog. Hash: {task.hash}.");
		}
		else if (allEntries.TryGetValue(task.questHash, out var value))
		{
			QuestLogEntry questLogEntry = Object.Instantiate(questLogEntryPrefab, value.entriesContainer, worldPositionStays: false);
			questLogEntry.SetTask(task);
			allEntries.Add(task.hash, questLogEntry);
		}
		else
		{
			Debug.Log($"Parenting Task failed. Parent Hash: {task.hash}.");
		}
	}

	public void SetEntryCompleted(int entryHash, bool successful)
	{
		if (allEntries.TryGetValue(entryHash, out var value))
		{
			// A completed entry is removed from the log, not kept with a completed mark.
			DestroyEntry(value);
			GenerateDivisions();
		}
		else
		{
			Debug.Log($"Set Entry Completed Failed. Hash: {entryHash}.");
		}
	}

	private void DestroyEntry(QuestLogEntry entry)
	{
		entriesList.Remove(entry);
		allEntries.Remove(entry.hash);
		Object.Destroy(entry.gameObject);
	}

	public void LoadFromSave(SavedQuestLog savedQuestLog)
	{
		allEntries.Clear();
		entriesList.Clear();
		// In the first pass, entries are created unparented. A quest is restored only if it exists
		// and is not completed. A task is restored only if its quest and the task both exist and
		// neither is completed.
		List<SavedQuestLog.SavedQuestLogEntry> savedEntries = savedQuestLog.savedEntries;
		foreach (SavedQuestLog.SavedQuestLogEntry item in savedEntries)
		{
			Task task = null;
			Quest quest = null;
			switch (item.logType)
			{
			case QuestLogEntryType.Quest:
				quest = QuestCollection.GetQuest(item.questHash);
				if (!(quest == null) && quest.state != QuestState.Completed)
				{
					break;
				}
				continue;
			case QuestLogEntryType.Task:
				quest = QuestCollection.GetQuest(item.questHash);
				task = ((quest != null) ? quest.GetTask(item.hash) : null);
				if (!(quest == null) && !(task == null) && quest.state != QuestState.Completed && !task.completed)
				{
					break;
				}
				continue;
			}
			QuestLogEntry questLogEntry = Object.Instantiate(questLogEntryPrefab);
			switch (item.logType)
			{
			case QuestLogEntryType.Quest:
				questLogEntry.SetQuest(quest);
				entriesList.Add(questLogEntry);
				break;
			case QuestLogEntryType.Task:
				questLogEntry.SetTask(task);
				break;
			}
			// The entry is keyed by its own hash as set by SetQuest or SetTask, and the second
			// pass looks it up by the saved item's hash.
			allEntries.Add(questLogEntry.hash, questLogEntry);
		}
		// Parenting happens in this second pass, after every entry exists, so a task listed before
		// its quest still finds its parent.
		foreach (SavedQuestLog.SavedQuestLogEntry item2 in savedEntries)
		{
			if (!allEntries.ContainsKey(item2.hash))
			{
				continue;
			}
			switch (item2.logType)
			{
			case QuestLogEntryType.Quest:
				allEntries[item2.hash].transform.SetParent(contentTransform, worldPositionStays: false);
				break;
			case QuestLogEntryType.Task:
			{
				// This assumes the parent quest's entry was restored in the first pass.
				QuestLogEntry questLogEntry2 = allEntries[item2.questHash];
				allEntries[item2.hash].transform.SetParent(questLogEntry2.entriesContainer.transform, worldPositionStays: false);
				break;
			}
			}
			// Sibling indexes are applied in the saved order, which reproduces the saved ordering
			// within each parent.
			allEntries[item2.hash].transform.SetSiblingIndex(item2.siblingIndex);
		}
		GenerateDivisions();
	}

	private void GenerateDivisions()
	{
		foreach (GameObject divisions in divisionsList)
		{
			Object.Destroy(divisions);
		}
		divisionsList.Clear();
		// With zero or one quest there is nothing to separate.
		if (entriesList.Count <= 1)
		{
			return;
		}
		// N quests get N−1 dividers, each placed directly after quest i. For 3 quests, dividers go
		// after the first and second. The index is read fresh each time, so earlier insertions do
		// not misplace later ones.
		for (int i = 0; i < entriesList.Count - 1; i++)
		{
			QuestLogEntry questLogEntry = entriesList[i];
			GameObject gameObject = Object.Instantiate(questLogDivisionPrefab, contentTransform);
			gameObject.transform.SetSiblingIndex(questLogEntry.transform.GetSiblingIndex() + 1);
			divisionsList.Add(gameObject);
		}
	}
}
