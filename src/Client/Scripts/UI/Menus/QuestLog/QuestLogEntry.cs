/*
 * Shows the title of either a quest or one of its tasks, keeping the entry's own hash and its
 * quest's hash for lookup. A quest's hash doubles as its quest hash, and task entries get a
 * smaller font and no padding. The title is reloaded from the stored key on each language change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// used for logging tasks and quests
/// </summary>
public class QuestLogEntry : MonoBehaviour
{
    [SerializeField]
    private Image checkerArrow;
    [SerializeField]
    private TextMeshProUGUI titleText;

    public int hash;
    public int questHash;
    public Transform entriesContainer;

    public QuestLogEntryType entryLogType;

    private string textKey;
    [SerializeField]
    private VerticalLayoutGroup layoutGorup;

    private void Awake()
    {
        checkerArrow.enabled = false;
        // Requires a Toggle on the same object and disables it, so the entry does not act as a
        // toggle.
        GetComponent<Toggle>().enabled = false;
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
    }

    private void OnLocalizationChanged()
    {
        titleText.text = LocalizationManager.GetString(textKey);
    }

    public void SetQuest(Quest quest)
    {
        hash = quest.hash;
        questHash = quest.hash;
        entryLogType = QuestLogEntryType.Quest;
        textKey = quest.nameIdentifier;
        SetTitle(quest.LocalizedName);
    }

    public void SetTask(Task task)
    {
        hash = task.hash;
        questHash = task.questHash;
        entryLogType = QuestLogEntryType.Task;
        textKey = task.nameIdentifier;
        SetTitle(task.LocalizedText);
        SetFontSize(20);
        // A new RectOffset has all sides zero.
        layoutGorup.padding = new RectOffset();
    }

    private void SetTitle(string newTitle)
    {
        titleText.text = newTitle;
    }

    private void SetFontSize(int fontSize)
    {
        titleText.fontSize = fontSize;
    }
}
