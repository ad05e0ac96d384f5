/*
 * Dungeon map node that sets its visibility, clickability, border and artwork colours and icon
 * from its location's visible, cleared, open and visited flags. Exit nodes ignore all of these
 * flags. UpdateState makes the state choice, and GetSpriteForNodeType maps the node type to one of
 * the inspector sprites.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class DungeonNode : MapNode
{
    public enum DungeonNodeType
    {
        Exit,
        Battle,
        Dialogue,
        Treasure,
        Boss
    }

    protected override bool ShowTooltip => false;

    public SpriteRenderer iconRenderer;
    public bool showAsQuestionMark = true;

    public DungeonNodeType type;

    [SerializeField] private Sprite battleSprite, dialogueSprite, treasureSprite;
    [FormerlySerializedAs("misterySprite")]
    [SerializeField] private Sprite mysterySprite;
    [SerializeField] private Sprite exitSprite;

    public override void UpdateState()
    {
        // Exit nodes are shown and clickable with a green border, whatever the location flags say.
        if (type == DungeonNodeType.Exit)
        {
            gameObject.SetActive(true);

            boxCollider2D.enabled = true;
            iconRenderer.SetSprite(GetSpriteForNodeType());
            borderRenderer.color = Color.green;
            return;
        }

        if (location.visible)
        {
            // Cleared is tested before open, so a cleared node stays hidden and unclickable even
            // if its location is also open.
            if (location.cleared)
            {
                iconRenderer.enabled = false;
                boxCollider2D.enabled = false;
                borderRenderer.color = DCColors.transparent;
                artworkRenderer.color = DCColors.transparent;
            }
            else if (location.open)
            {
                iconRenderer.enabled = true;
                boxCollider2D.enabled = true;
                borderRenderer.color = Color.yellow;
                // An unvisited node shows the mystery sprite while showAsQuestionMark is set; once
                // visited it shows its real type.
                iconRenderer.sprite = showAsQuestionMark && !location.visited ? mysterySprite : GetSpriteForNodeType();
                artworkRenderer.color = location.visited ? Color.white : DCColors.darkGray;
            }
            else
            {
                iconRenderer.enabled = true;
                boxCollider2D.enabled = false;
                borderRenderer.color = Color.red;
                artworkRenderer.color = DCColors.darkGray;
                iconRenderer.sprite = showAsQuestionMark && !location.visited ? mysterySprite : GetSpriteForNodeType();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private Sprite GetSpriteForNodeType()
    {
        switch (type)
        {
            case DungeonNodeType.Exit:
                return exitSprite;
            case DungeonNodeType.Battle:
                return battleSprite;
            case DungeonNodeType.Dialogue:
                return dialogueSprite;
            case DungeonNodeType.Treasure:
                return treasureSprite;
            // Boss nodes have no sprite of their own and reuse the battle sprite.
            case DungeonNodeType.Boss:
                return battleSprite;

            default:
                return battleSprite;
        }
    }
}
