/*
 * Shows the active battle's objectives as a collapsible list. Handlers registered in Awake rebuild
 * the list when the active battle changes and mark an entry when its objective completes. They
 * also expand or collapse the panel, and the input listener's toggle action does the same. Every
 * show, hide or toggle goes through ExtraObjectivesToggle, which flips objectivesExpanded, so
 * ShowObjectives and HideObjectives first set the flag to the opposite of the state they want.
 * Layout refreshes are run from coroutines so they happen after Unity has placed new or resized
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleScreenObjectives : MonoBehaviour
{
    public bool objectivesExpanded;
    
    public List<ObjectiveEntry> objectiveEntries = new List<ObjectiveEntry>();

    public Image buttonBackground;
    public GameObject objectivesGroup;
    public CanvasGroup objectivesCanvas;
    public Transform objectivesContainer;

    public VerticalLayoutGroup verticalLayoutGroup;
    
    public GameObject objectiveDivisionPrefab;
    public ObjectiveEntry objectiveEntryPrefab;
    public ButtonAudioPlayer buttonAudioPlayer;
    
    [SerializeField] private BattleActionsListener battleActions;

    private void Awake()
    {
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.ShowObjectives, ShowObjectives);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.HideObjectives, HideObjectives);
        AbstractMessenger<BattleMessages>.AddHandler<Battle>(BattleMessages.ActiveBattleChanged, SetupObjectives);
        AbstractMessenger<BattleMessages>.AddHandler<Objective>(BattleMessages.ObjectiveCompleted, UpdateObjectiveStatus);
        // Flips the serialized starting value of objectivesExpanded, so the panel starts in the
        // opposite state to the flag set in the inspector.
        ExtraObjectivesToggle();
    }

    private void OnEnable()
    {
        // Removing before adding keeps the handler from being registered twice when the object is
        // disabled and enabled again.
        battleActions.OnUIToggleObjectives -= ToggleAction;
        battleActions.OnUIToggleObjectives += ToggleAction;

        StartCoroutine(UpdateSelf());
    }
    
    private IEnumerator UpdateSelf()
    {
        // Waits one frame, then turning the layout group off and on makes it lay out its children
        // again.
        yield return null;
        verticalLayoutGroup.enabled = false;
        verticalLayoutGroup.enabled = true;
    }

    private void OnDisable()
    {
        battleActions.OnUIToggleObjectives -= ToggleAction;
    }

    private void OnDestroy()
    {
        battleActions.OnUIToggleObjectives -= ToggleAction;
        
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.ShowObjectives, ShowObjectives);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.HideObjectives, HideObjectives);
        AbstractMessenger<BattleMessages>.RemoveHandler<Battle>(BattleMessages.ActiveBattleChanged, SetupObjectives);
        AbstractMessenger<BattleMessages>.RemoveHandler<Objective>(BattleMessages.ObjectiveCompleted, UpdateObjectiveStatus);
    }

    private void SetupObjectives(Battle battle)
    {
        objectivesGroup.SetActive(battle.objectives.Count > 0);
        
        // Destroy takes effect at the end of the frame, so childCount stays the same while the
        // loop runs, and both entries and dividers are removed.
        for (var i = 0; i < objectivesContainer.childCount; i++)
        {
            Destroy(objectivesContainer.GetChild(i).gameObject);
        }
        
        objectiveEntries.Clear();
        
        if(!objectivesGroup.activeSelf)
            return;
        if(battle.objectives.Count == 0)
            return;
        
        // The list was just cleared, so i always equals its count and each objective gets a new
        // entry. Dividers go only between entries: three objectives give entry, divider, entry,
        // divider, entry.
        for (int i = 0; i < battle.objectives.Count; i++)
        {
            if (i == objectiveEntries.Count)
            {
                objectiveEntries.Add(Instantiate(objectiveEntryPrefab, objectivesContainer));

                if (i + 1 < battle.objectives.Count)
                    Instantiate(objectiveDivisionPrefab, objectivesContainer);
            }

            var objectiveEntry = objectiveEntries[i];
            objectiveEntry.SetObjective(battle.objectives[i], battle);
            objectiveEntry.gameObject.SetActive(true);
        }

        // Set to false so the toggle leaves the panel expanded after a rebuild.
        objectivesExpanded = false;
        ExtraObjectivesToggle();
    }

    private void UpdateObjectiveStatus(Objective objective)
    {
        // Matched by reference; a completion for an objective with no entry is ignored.
        var entry = objectiveEntries.Find((oe) => oe.Objective == objective);
        if (entry != null)
        {
            entry.UpdateCompleted();
        }
    }

    private void ToggleAction()
    {
        if (buttonAudioPlayer)
        {
            buttonAudioPlayer.PlayClick();
        }
            
        ExtraObjectivesToggle();
    }
    
    public void ExtraObjectivesToggle()
    {
        objectivesExpanded = !objectivesExpanded;

        buttonBackground.enabled = !objectivesExpanded;
        objectivesCanvas.gameObject.SetActive(objectivesExpanded);

        // A coroutine cannot be started on an inactive object, so the layout refresh is skipped
        // while the panel is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateLayout());
        }
    }

    public void ShowObjectives()
    {
        // Toggling from false gives true, so the panel ends expanded; HideObjectives does the
        // reverse and ends collapsed.
        objectivesExpanded = false;
        ExtraObjectivesToggle();
    }

    public void HideObjectives()
    {
        objectivesExpanded = true;
        ExtraObjectivesToggle();
    }

    private IEnumerator UpdateLayout()
    {
        // Waits until the frame has rendered, then rebuilds all canvases so the resized panel lays
        // out at once.
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
    }
}
