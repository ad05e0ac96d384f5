/*
 * Shows the glossary as one tab per category, a column of buttons for the visible entries of the
 * active tab, and the visible paragraphs of the clicked entry. Show resets the tab order, rebuilds
 * the tab layout and opens the first tab. OnTabClicked fills the pooled entry buttons and
 * auto-clicks the first one. EntryButtonClick fills the pooled paragraph views, clears the entry's
 * updated flag and recounts the new-entry badges. Both pools only grow: spare items are hidden,
 * not destroyed. While the screen is selected, the shoulder bumpers cycle the tabs.
 */
using System;
using System.Collections.Generic;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Input = UnityEngine.Input;

public class GlossaryScreen : SelectablesScreen<GlossaryEntryButton>
{
    [SerializeField]
    private Glossary glossary;
    [SerializeField]
    private SystemMessages openMessage = SystemMessages.OpenGlossary;
    [SerializeField]
    private GlossaryEntryButton entryButtonPrefab;
    [SerializeField]
    private GlossaryEntryParagrapth paragrapthEntryPrefab;
    [SerializeField]
    private GameObject highlightObject;

    [SerializeField]
    private TextMeshProUGUI newEntriesCountLabel;

    [SerializeField]
    private GameObject verticalTitleGroup, horizontalTitleGroup;
    [SerializeField]
    private Image verticalTitleImage, horizontalTitleImage;
    [SerializeField]
    private TextMeshProUGUI verticalTitleText, horizontalTitleText;
    [SerializeField]
    private TextMeshProUGUI noEntriesText;

    [SerializeField]
    private List<Button> tabs = new List<Button>();

    [SerializeField]
    private List<GameObject> tabHighlight = new List<GameObject>();

    [SerializeField]
    private List<TextMeshProUGUI> tabUpdatedCount = new List<TextMeshProUGUI>();

    [SerializeField]
    private Sprite tabActiveSprite;

    [SerializeField]
    private RectTransform entryButtonsContainer, paragrapthEntriesContainer;

    [SerializeField]
    private ScrollRectToSliderValue scrollRectToSlider;

    [SerializeField]
    private RectTransform tabsContainer;

    [SerializeField]
    private AudioClip showClip, hideClip;

    /// <summary>
    /// The active tab, or null before the first OnTabClicked; SwitchTabAction finds its position
    /// from it.
    /// </summary>
    private Button currentTab;

    /// <summary>
    /// A pool of paragraph views that grows to the largest number of visible paragraphs any entry
    /// has shown.
    /// </summary>
    private List<GlossaryEntryParagrapth> paragrathEntries = new List<GlossaryEntryParagrapth>();

    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Button closeButton;

    private GlobalActionsListener globalActions;

    protected override void AwakeInitialization()
    {
        globalActions = GlobalActionsListener.Instance;

        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        // Every tab starts hidden, and the loop below reveals only the first categories.Count
        // tabs, so tabs must hold at least as many buttons as there are categories.
        tabs.ForEach(tab =>
        {
            tab.onClick.AddListener(() =>
            {
                OnTabClicked(tab);
            });
            tab.gameObject.SetActive(false);
        });

        for (int i = 0; i < glossary.categories.Count; i++)
        {
            tabs[i].gameObject.SetActive(true);
            tabs[i].GetComponentInChildren<TextLocalizer>().SetKey(glossary.categories[i].nameKey);
        }
        // The layout is rebuilt after the labels get their keys, so tab widths can follow the
        // label text.
        RebuildTabsLayout();
        AbstractMessenger<SystemMessages>.AddHandler(openMessage, Show);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, ForceRebuildLayout);
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
    }

    /// <summary>
    /// When a battle starts, the badges are recounted, so entries flagged as updated show up on the
    /// tabs.
    /// </summary>
    private void OnGameStateChanged(GameState gameState)
    {
        if (gameState == GameState.Battle)
        {
            CheckHighlights();
        }
    }


    void ForceRebuildLayout()
    {
        RebuildTabsLayout();
    }

    public override bool Close()
    {
        AudioManager.PlayClip(hideClip, true);
        return base.Close();
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(openMessage, Show);
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, ForceRebuildLayout);
        base.OnDestroy();
    }

    /// <summary>
    /// The bumper value is rounded and added to the current tab index, then passed through Repeat,
    /// bounded by the last usable index, which is the smaller of the tab and category counts minus
    /// one; for example, 5 tabs and 3 categories give a bound of 2.
    /// </summary>
    void SwitchTabAction(float value)
    {
        int index = tabs.IndexOf(currentTab);
        index += Mathf.RoundToInt(value);
        index = index.Repeat(0, Mathf.Min(tabs.Count, glossary.categories.Count) - 1);
        OnTabClicked(tabs[index]);
    }

    void OnTabClicked(Button clickedTab)
    {

        // Unity's null check skips this on the first open; otherwise the previous tab gets its
        // normal sprite back and becomes clickable again.
        if (currentTab)
        {
            (currentTab.targetGraphic as Image).overrideSprite = null;
            currentTab.interactable = true;
        }

        currentTab = clickedTab;

        (clickedTab.targetGraphic as Image).overrideSprite = tabActiveSprite;
        clickedTab.interactable = false;
        // RebuildTabsLayout makes tabs overlap, so the active tab is moved to the end of the
        // sibling order to draw it over its neighbours.
        clickedTab.transform.SetAsLastSibling();

        // Tab index equals category index, the same mapping AwakeInitialization uses to label the
        // tabs.
        int index = tabs.IndexOf(clickedTab);
        List<GlossaryEntry> entries = glossary.categories[index].entries;

        noEntriesText.gameObject.SetActive(true);

        // All pooled buttons are hidden and deselected first, so no button from the previous tab
        // stays visible.
        selectables.ForEach(eb =>
        {
            eb.gameObject.SetActive(false);
            eb.OnDeselect(null);
        });

        paragrathEntries.ForEach(p =>
        {
            p.gameObject.SetActive(false);
        });

        int counter = 0;

        // counter counts only visible entries; the pool grows by one whenever counter reaches its
        // size, so 3 pooled buttons and 5 visible entries add 2 buttons.
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].Visible)
            {
                if (counter == selectables.Count)
                {
                    selectables.Add(Instantiate(entryButtonPrefab, entryButtonsContainer));
                }
                GlossaryEntryButton button = selectables[counter++];
                button.SetEntry(entries[i], EntryButtonClick);
                button.gameObject.SetActive(entries[i].Visible);
            }
        }
        PrepareNavigation();
        GameManager.EventSystem.SetSelectedGameObject(null);
        // Selection is cleared, then set to the first pooled button, even if that button is
        // inactive because the tab has no visible entries.
        if (selectables.Count > 0)
        {
            GameManager.EventSystem.SetSelectedGameObject(selectables[0].gameObject);
        }

        // The first entry is clicked only if its button is active. Otherwise the titles and
        // paragraphs are hidden, and the no-entries text set above stays shown.
        if (selectables.Count > 0 && selectables[0].gameObject.activeInHierarchy)
        {
            selectables[0].OnPointerClick(null);
        } else
        {
            verticalTitleGroup.SetActive(false);
            horizontalTitleGroup.SetActive(false);
            paragrathEntries.ForEach(p => p.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// The tabs are put back in list order, undoing the SetAsLastSibling from the last session
    /// before the first tab is activated.
    /// </summary>
    public override void Show()
    {
        base.Show();

        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].transform.SetSiblingIndex(i);
        }

        gameObject.SetActive(true);
        ForceRebuildLayout();
        AudioManager.PlayClip(showClip, true);
        OnTabClicked(tabs[0]);
    }


    /// <summary>
    /// Tabs are laid out left to right, each overlapping the one before it by 42 units. For widths
    /// 100 and 120, the positions are 0 and 58, the running total is 136, and the container gets
    /// 178, the right edge of the last tab. The forced rebuild and canvas update run first so the
    /// preferred widths reflect the current text.
    /// </summary>
    void RebuildTabsLayout()
    {
        float totalTabWidth = 0;
        LayoutRebuilder.ForceRebuildLayoutImmediate(tabsContainer);
        Canvas.ForceUpdateCanvases();

        for (int i = 0; i < tabs.Count; i++)
        {
            RectTransform tab = (tabs[i].transform as RectTransform);
            tab.transform.localPosition = Vector3.right * totalTabWidth;

            tabs[i].targetGraphic.SetLayoutDirty();

            float width = LayoutUtility.GetPreferredWidth(tab);
            tab.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            
            totalTabWidth += width - 42;
        }
        tabsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalTabWidth + 42);
    }

    /// <summary>
    /// The handler is removed before it is added, so repeated Select calls leave a single
    /// subscription.
    /// </summary>
    public override void Select()
    {
        globalActions.OnShoulderBumperAction -= SwitchTabAction;
        globalActions.OnShoulderBumperAction += SwitchTabAction;

        base.Select();
    }

    public override void Deselect()
    {
        globalActions.OnShoulderBumperAction -= SwitchTabAction;

        base.Deselect();
    }

    /// <summary>
    /// Only the title group matching the entry's titleStyle is shown, and both groups share the
    /// same image and name. The updated flag is cleared before CheckHighlights, so this entry drops
    /// out of the badges. The no-entries text stays visible unless at least one visible paragraph
    /// exists, and each shown paragraph is marked seen.
    /// </summary>
    void EntryButtonClick(GlossaryEntryButton entryButton)
    {
        GlossaryEntry entry = entryButton.Entry;
        entry.updated = false;
        verticalTitleGroup.SetActive(entry.titleStyle == GlossaryEntry.TitleStyle.Vertical);
        horizontalTitleGroup.SetActive(entry.titleStyle == GlossaryEntry.TitleStyle.Horizontal);

        verticalTitleImage.sprite = horizontalTitleImage.sprite = entry.titleImage;
        verticalTitleText.text = horizontalTitleText.text = entry.LocalizedName;

        paragrathEntries.ForEach(p =>
        {
            p.gameObject.SetActive(false);
        });

        noEntriesText.gameObject.SetActive(true);
        entry.updated = false;
        CheckHighlights();
        UpdateTargetPosition(entryButton.transform);
        int counter = 0;
        for (int i = 0; i < entry.paragraphs.Count; i++)
        {
            GlossaryParagraph paragraph = entry.paragraphs[i];
            if (paragraph.visible)
            {
                if (counter >= paragrathEntries.Count)
                {
                    paragrathEntries.Add(Instantiate(paragrapthEntryPrefab, paragrapthEntriesContainer));
                }
                noEntriesText.gameObject.SetActive(false);
                GlossaryEntryParagrapth button = paragrathEntries[counter++];
                button.SetParagrapth(entry.paragraphs[i]);
                button.gameObject.SetActive(true);

                paragraph.seen = true;
            }
        }
        // The scroll helper is refreshed after the paragraph views change, then the slider is set
        // to 1.
        scrollRectToSlider.Refresh();
        slider.value = 1;
    }

    /// <summary>
    /// Counts the updated entries per category for the tab badges and the total label; the shared
    /// highlight object is on if any entry is updated. tabHighlight and tabUpdatedCount need an
    /// item for each category.
    /// </summary>
    void CheckHighlights()
    {
        highlightObject.SetActive(false);

        int newCount = 0;
        for (int i = 0; i < glossary.categories.Count; i++)
        {
            int categoryNewCount = 0;
            foreach (GlossaryEntry entry in glossary.categories[i].entries)
            {
                if (entry.updated)
                {
                    highlightObject.SetActive(true);
                    categoryNewCount++;
                    newCount++;
                }
            }
            tabHighlight[i].SetActive(categoryNewCount > 0);
            tabUpdatedCount[i].text = categoryNewCount.ToString();
        }

        newEntriesCountLabel.text = newCount.ToString();
    }
}
