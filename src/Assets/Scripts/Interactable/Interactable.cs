/*
 * Handles clicks and hover on scene objects. A left click plays the interact clip and then runs
 * the reaction collection. The default event collection runs only when no reaction's conditions
 * pass.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[SelectionBase]
public class Interactable : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    [HidePublic]
    public EventCollection defaultReaction;
    [HidePublic]
    public ReactionCollection reactionCollection;
    public AudioClip interactAudioClip;
    public AudioClip hoverAudioClip;

    public virtual void OnPointerClick(PointerEventData eventData)
	{
        if (!IsLeftClick(eventData.button)) return;

		AudioManager.PlayClip(interactAudioClip);
		Execute();
	}

    /// <summary>
    /// Public so code can trigger the same reaction logic without a click; no audio is played on
    /// this path.
    /// </summary>
    public void Execute()
    {
        if (!reactionCollection.React())
        {
            defaultReaction.Execute();
        }
    }

    /// <summary>
    /// Protected so subclasses can filter clicks with the same rule.
    /// </summary>
    protected bool IsLeftClick(PointerEventData.InputButton button)
    {
        return button == PointerEventData.InputButton.Left;
    }

	public void OnPointerEnter(PointerEventData eventData)
	{
		AudioManager.PlayClip(hoverAudioClip);
	}
}
