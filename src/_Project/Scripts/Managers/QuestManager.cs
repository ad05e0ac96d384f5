/*
 * Keeps the active quests keyed by their hash and mirrors each newly added quest into the QuestLog
 * component on the same GameObject. Completing a quest updates its state and log entry, and on
 * success fills the shared Rewards report and broadcasts the victory screen messages. The
 * dictionary is emptied on WillLoadGame, which SaveManager broadcasts before applying a save.
 */
using System.Collections.Generic;
using pan;
using UnityEngine;

public class QuestManager:MonoBehaviour
{
    #region Variables & Properties

    private static QuestManager instance;
    public static QuestManager Instance { get { return instance; } }

    public Dictionary<int, Quest> quests = new Dictionary<int, Quest>();
    Rewards report;
    QuestLog questLog;

    public static Dictionary<int, Quest> Quests { get { return Instance.quests; } }

    #endregion

    #region Awake Methods

    public void Awake()
    {
        instance = this;
        report = new Rewards();
        questLog = GetComponent<QuestLog>();
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    #endregion

    public void AddQuest(Quest quest)
    {
        // A quest whose hash is already present is logged and not added to the log again.
        if (!quests.ContainsKey(quest.hash))
        {
            quests.Add(quest.hash, quest);

            questLog.AddQuest(quest);
        }
        else
            Debug.Log(string.Format("Quest already Active in Quest Manager. Identifier: {0} - Hash: {1}", quest.identifier, quest.hash));
    }

    public void CompleteQuest(Quest quest, bool successful)
    {
        quest.state = QuestState.Completed;
        quest.successful = successful;

        questLog.SetEntryCompleted(quest.hash, successful);

        if (successful)
        {
            // One Rewards instance is reused, so it is cleared before each quest's rewards are
            // added.
            report.Clear();
            report.AddRewards(quest);
            AbstractMessenger<SystemMessages>.Broadcast<Rewards, EventCollection, bool>(SystemMessages.PrepareVictoryScreen, report, null, true);
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowVictoryScreen);
        }
    }

    void OnWillLoadGame()
    {
        quests.Clear();
    }
}
