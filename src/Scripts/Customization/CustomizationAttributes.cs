/*
 * Drives the attribute leveling panel of the customization screen. It shows a unit's base, item
 * and total Might, Finesse and Armor, and lets the player spend attribute points on a ten-node
 * track for each attribute. Awake wires the three rows and thirty nodes to shared handlers and
 * subscribes to customization messages. CustomizeUnitChanged stores the unit and redraws
 * everything, while CustomizeEquipmentChanged refreshes only the texts. Clicks and submits check
 * CanUnlockAttribute, then open a confirmation popup whose callback runs UnlockNode, which spends
 * a point, plays effects, levels the unit and redraws. Handlers read the stored unit without a
 * null check, so a unit must be set before any input arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

public class CustomizationAttributes : MonoBehaviour
{
    /// <summary>
    /// Set only through the CustomizeUnitChanged message; texts, node tracks and unlock checks all
    /// read it.
    /// </summary>
    private Unit unit;
    /// <summary>
    /// Row that currently has UI selection. It is set on select or submit and cleared on deselect,
    /// and the submit confirmation reads it when the popup is confirmed.
    /// </summary>
    private AttributeRow selectedRow;

    [SerializeField]
    private AudioClip lockClip;

    [SerializeField]
    private AudioClip unlockClip;

    [SerializeField]
    private GameObject lockNodeGBI;

    [SerializeField]
    private AttributeRow mightAttributeRow;

    [SerializeField]
    private AttributeRow finesseAttributeRow;

    [SerializeField]
    private AttributeRow armorAttributeRow;

    [SerializeField]
    private GameObject highlightGem;

    [SerializeField]
    private ParticleSystem unlockParticles;

    [SerializeField]
    private TextMeshProUGUI baseMightValue;

    [SerializeField]
    private TextMeshProUGUI baseFinesseValue;

    [SerializeField]
    private TextMeshProUGUI baseArmorValue;

    [SerializeField]
    private TextMeshProUGUI pointsAvailableValue;

    [SerializeField]
    private TextMeshProUGUI extraMightValue;

    [SerializeField]
    private TextMeshProUGUI extraFinesseValue;

    [SerializeField]
    private TextMeshProUGUI extraArmorValue;

    [SerializeField]
    private TextMeshProUGUI totalMightValue;

    [SerializeField]
    private TextMeshProUGUI totalFinesseValue;

    [SerializeField]
    private TextMeshProUGUI totalArmorValue;

    [SerializeField]
    private TextMeshProUGUI nodeGainValue;

    [SerializeField]
    private List<AttributeNode> mightNodes;

    [SerializeField]
    private List<AttributeNode> finesseNodes;

    [SerializeField]
    private List<AttributeNode> armorNodes;

    /// <summary>
    /// Indicator effects for the next unlockable node: index 0 for Might, 1 for Finesse and 2 for
    /// Armor. PrepareLevelingNodes reparents each one onto the next node of its track.
    /// </summary>
    [SerializeField]
    private GameObject[] availableParticles;

    [SerializeField]
    private GlobalActionsListener globalActions;


    private void Awake()
    {
        lockNodeGBI.SetActive(false);

        nodeGainValue.text = string.Empty;

        // Node tracks depend only on attribute levels and points, not items, so equipment changes
        // refresh just the texts, while unit changes go through SetUnit for a full redraw.
        AbstractMessenger<CustomizationMessages>.AddHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);
        AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeEquipmentChanged, UpdateAttributeTexts);

        for (int i = 0; i < availableParticles.Length; i++)
        {
            availableParticles[i].SetActive(false);
        }

        //setup attribute rows
        mightAttributeRow.SetEvents(AttributeType.Might,
                             OnRowSubmit, OnRowLeftClicked, OnRowRightClicked,
                             OnRowSelected, OnRowDeselected);
        finesseAttributeRow.SetEvents(AttributeType.Finesse,
                             OnRowSubmit, OnRowLeftClicked, OnRowRightClicked,
                             OnRowSelected, OnRowDeselected);
        armorAttributeRow.SetEvents(AttributeType.Armor,
                             OnRowSubmit, OnRowLeftClicked, OnRowRightClicked,
                             OnRowSelected, OnRowDeselected);


        //setup attribute nodes
        for (int i = 0; i < 10; i++)
        {
            // Each node list is indexed 0 to 9 here, so every list needs at least ten entries.
            // Rows and nodes of all three attributes share the same handlers and pass their
            // AttributeType back.
            mightNodes[i].SetEvents(AttributeType.Might, OnNodeLeftClicked, OnNodeRightClicked);
            finesseNodes[i].SetEvents(AttributeType.Finesse, OnNodeLeftClicked, OnNodeRightClicked);
            armorNodes[i].SetEvents(AttributeType.Armor, OnNodeLeftClicked, OnNodeRightClicked);
        }
    }

    /// <summary>
    /// Removes the same two handlers added in Awake so a destroyed panel stops receiving
    /// customization messages.
    /// </summary>
    private void OnDestroy()
    {
        AbstractMessenger<CustomizationMessages>.RemoveHandler<Unit>(CustomizationMessages.CustomizeUnitChanged, SetUnit);        
        AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeEquipmentChanged, UpdateAttributeTexts);
    }

    /// <summary>
    /// Hides lockNodeGBI again so nothing from the previous unit lingers, then redraws the texts
    /// followed by the node tracks.
    /// </summary>
    private void SetUnit(Unit unit)
    {
        this.unit = unit;
        lockNodeGBI.SetActive(false);

        UpdateAttributeTexts();        
        PrepareLevelingNodes();
    }

    /// <summary>
    /// Fills the base column from the unit's attribute fields, the extra column from item values,
    /// and the totals from Might, Finesse and Armor, each colorized with its attribute's color tag.
    /// </summary>
    public void UpdateAttributeTexts()
    {
        baseMightValue.text = unit.AttrMight.ToString();
        baseFinesseValue.text = unit.AttrFinesse.ToString();
        baseArmorValue.text = unit.AttrArmor.ToString();

        extraMightValue.text = unit.ItemMight.ToString();
        extraFinesseValue.text = unit.ItemFinesse.ToString();
        extraArmorValue.text = unit.ItemArmor.ToString();

        totalMightValue.text = unit.Might.ToString().Colorize(DCColors.mightColorTag);
        totalFinesseValue.text = unit.Finesse.ToString().Colorize(DCColors.finesseColorTag);
        totalArmorValue.text = unit.Armor.ToString().Colorize(DCColors.armorColorTag);
    }


    /// <summary>
    /// Rebuilds all three tracks in three passes. First every node is reset to hidden and
    /// non-interactive, then the graphics of unlocked nodes are shown, and only when points remain
    /// is the node at index equal to the current level exposed as the next unlock. For example,
    /// with Might level 3 and one point, nodes 0 to 2 are shown, node 3 is transparent and
    /// interactive with particle 0 on it, and nodes 4 to 9 stay hidden. Levels are used as indices,
    /// so each must stay within 0 to 10.
    /// </summary>
    public void PrepareLevelingNodes()
    {
        // The gem is shown only while at least one point can be spent.
        highlightGem.SetActive(unit.attributePointsAvailable > 0);
        pointsAvailableValue.text = unit.attributePointsAvailable.ToString();

        for (int i = 0; i < 10; i++)
        {
            mightNodes[i].interactable = false;
            mightNodes[i].targetGraphic.enabled = false;
            // Collapsing unlockingImage to zero scale hides any unlock image left on the node.
            mightNodes[i].unlockingImage.transform.localScale = Vector3.zero;

            finesseNodes[i].interactable = false;
            finesseNodes[i].targetGraphic.enabled = false;
            finesseNodes[i].unlockingImage.transform.localScale = Vector3.zero;

            armorNodes[i].interactable = false;
            armorNodes[i].targetGraphic.enabled = false;
            armorNodes[i].unlockingImage.transform.localScale = Vector3.zero;
        }

        for (int i = 0; i < unit.attrMightLevel; i++)
        {
            mightNodes[i].targetGraphic.enabled = true;
        }

        for (int i = 0; i < unit.attrFinesseLevel; i++)
        {
            finesseNodes[i].targetGraphic.enabled = true;
        }

        for (int i = 0; i < unit.attrArmorLevel; i++)
        {
            armorNodes[i].targetGraphic.enabled = true;
        }

        // With no points nothing can be unlocked, so all indicators are hidden and no node becomes
        // interactive.
        if (unit.attributePointsAvailable == 0)
        {
            for (int i = 0; i < availableParticles.Length; i++)
            {
                availableParticles[i].gameObject.SetActive(false);                
            }
            return;
        }

        // A track at level 10 is full and has no next node, so its indicator is hidden instead of
        // indexing past the list.
        if (unit.attrMightLevel < 10)
        {
            AttributeNode node = mightNodes[unit.attrMightLevel];
            node.targetGraphic.enabled = true;
            // The next node's graphic is enabled but fully transparent, so it can take clicks
            // without looking unlocked.
            node.targetGraphic.canvasRenderer.SetAlpha(0);
            node.interactable = true;

            availableParticles[0].SetActive(true);
            // Reparenting keeps the world position, then a small negative local z places the
            // indicator just in front of the node it now follows.
            availableParticles[0].transform.SetParent(node.transform, true);
            availableParticles[0].transform.localPosition = new Vector3(0f, 0f, -0.1f);
        }
        else
        {
            availableParticles[0].SetActive(false);
        }

        if (unit.attrFinesseLevel < 10)
        {
            AttributeNode node = finesseNodes[unit.attrFinesseLevel];

            availableParticles[1].SetActive(true);
            availableParticles[1].transform.SetParent(node.transform, true);
            availableParticles[1].transform.localPosition = new Vector3(0f, 0f, -0.1f);

            node.targetGraphic.enabled = true;
            node.targetGraphic.canvasRenderer.SetAlpha(0);
            node.interactable = true;
        }
        else
        {
            availableParticles[1].SetActive(false);
        }

        if (unit.attrArmorLevel < 10)
        {
            AttributeNode node = armorNodes[unit.attrArmorLevel];

            availableParticles[2].SetActive(true);
            availableParticles[2].transform.SetParent(node.transform, true);
            availableParticles[2].transform.localPosition = new Vector3(0f, 0f, -0.1f);

            node.targetGraphic.enabled = true;
            node.targetGraphic.canvasRenderer.SetAlpha(0);
            node.interactable = true;

            
        }
        else 
        {
            availableParticles[2].SetActive(false);
        }

    }

    /// <summary>
    /// Submit records the row as selected. The confirmation callback reads selectedRow when it
    /// runs, not the row that was submitted.
    /// </summary>
    private void OnRowSubmit(AttributeRow attributeRow)
    {
        selectedRow = attributeRow;
        if (selectedRow == null || !CanUnlockAttribute(selectedRow.attributeType))
        {
            return;
        }

        MessagePopup.Instance.ShowConfirmationMessage(DCString.ApplyChangesKey.Localized(), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
            () =>
            {
                UnlockNode(selectedRow.attributeType);
            }, PopUpMessageType.Default);
    }

    private void OnRowSelected(AttributeRow attributeRow)
    {
        selectedRow = attributeRow;
    }

    /// <summary>
    /// Mouse clicks go through the same check and popup as submit, but the callback captures the
    /// clicked row itself.
    /// </summary>
    private void OnRowLeftClicked(AttributeRow attributeRow)
    {
        if (!CanUnlockAttribute(attributeRow.attributeType))
        {            
            return;
        }

        MessagePopup.Instance.ShowConfirmationMessage(DCString.ApplyChangesKey.Localized(), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
            () =>
            {
                UnlockNode(attributeRow.attributeType);
            }, PopUpMessageType.Default);
    }

    private void OnRowRightClicked(AttributeRow attributeRow)
    {
        //nothing should happen here mouse right clicked row
    }

    /// <summary>
    /// Deselection clears the stored row and hides lockNodeGBI.
    /// </summary>
    private void OnRowDeselected(AttributeRow attributeRow)
    {
        selectedRow = null;
        lockNodeGBI.SetActive(false);
    }

    /// <summary>
    /// The node's attributeType decides which track gains the level; the node's position on the
    /// track is not used.
    /// </summary>
    private void OnNodeLeftClicked(AttributeNode attributeNode)
    {
        if (!CanUnlockAttribute(attributeNode.attributeType))
        {            
            return;
        }

        MessagePopup.Instance.ShowConfirmationMessage(DCString.ApplyChangesKey.Localized(), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(),
            () =>
            {
                UnlockNode(attributeNode.attributeType);
            }, PopUpMessageType.Default);
    }

    private void OnNodeRightClicked(AttributeNode attributeNode)
    {

    }

    /// <summary>
    /// Spends one point on the given attribute and redraws. The checks from CanUnlockAttribute are
    /// repeated here because this runs from a popup callback, and state may have changed since the
    /// popup opened.
    /// </summary>
    private void UnlockNode(AttributeType attribute)
    {
        if (unit.attributePointsAvailable == 0)
        {
            return;
        }

        if(attribute == AttributeType.Might && unit.attrMightLevel >= 10)
        { 
            return;
        }

        if (attribute == AttributeType.Finesse && unit.attrFinesseLevel >= 10)
        {
            return;
        }

        if (attribute == AttributeType.Armor && unit.attrArmorLevel >= 10)
        {
            return;
        }

        AudioManager.PlayClip(unlockClip, true, 1f);

        // The point is taken before the level-up call and the new count is shown right away.
        unit.attributePointsAvailable--;

        nodeGainValue.text = string.Empty;
        pointsAvailableValue.text = unit.attributePointsAvailable.ToString();

        // A fresh particle instance is created for each unlock and placed on the node at the
        // current level index, read before the LevelUp call. For example, Finesse level 4 places
        // it on finesseNodes[4], the node PrepareLevelingNodes made interactive, with a cyan start
        // color.
        ParticleSystem particle = Instantiate<ParticleSystem>(unlockParticles);
        ParticleSystem.MainModule mainModule = particle.main;

        switch (attribute)
        {
            case AttributeType.Might:
                particle.transform.position = mightNodes[unit.attrMightLevel].transform.position - new Vector3(0f, 0f, 0.1f);
                mainModule.startColor = Color.red;
                unit.LevelUpMight();
                break;

            case AttributeType.Finesse:
                particle.transform.position = finesseNodes[unit.attrFinesseLevel].transform.position - new Vector3(0f, 0f, 0.1f);
                mainModule.startColor = Color.cyan;
                unit.LevelUpFinesse();
                break;

            case AttributeType.Armor:
                particle.transform.position = armorNodes[unit.attrArmorLevel].transform.position - new Vector3(0f, 0f, 0.1f);
                mainModule.startColor = DCColors.armorColor;
                unit.LevelUpArmor();
                break;
        }

        particle.Play();

        // Redrawing after the level change moves the next-node indicator along; the broadcast then
        // informs other listeners of the unlock.
        UpdateAttributeTexts();
        PrepareLevelingNodes();

        AbstractMessenger<CustomizationMessages>.Broadcast(CustomizationMessages.AttributeUnlocked);

    }

    /// <summary>
    /// Returns false when no points remain or when the given attribute's level is already 10 or
    /// more. Any other attribute type passes as soon as points are available.
    /// </summary>
    private bool CanUnlockAttribute(AttributeType attribute)
    {
        if (unit.attributePointsAvailable == 0)
        {
            return false;
        }

        if (attribute == AttributeType.Might && unit.attrMightLevel >= 10)
        {
            return false;
        }

        if (attribute == AttributeType.Finesse && unit.attrFinesseLevel >= 10)
        {
            return false;
        }

        if (attribute == AttributeType.Armor && unit.attrArmorLevel >= 10)
        {
            return false;
        }

        return true;
    }
}
