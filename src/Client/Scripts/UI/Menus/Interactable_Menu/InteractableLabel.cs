/*
 * Shows a tooltip while the pointer is over this label and hides it on exit, through the shared
 * InteractableTooltip instance cached in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractableLabel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Boolean boolean;

    [SerializeField]
    [LocalizationKey]
    private string stringKey = string.Empty;

    private InteractableTooltip interactableTooltip;

    private void Awake()
    {
        interactableTooltip = InteractableTooltip.Instance;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An unassigned condition counts as met, so the label's key is shown. Only an assigned
        // condition that is false swaps in the generic unknown-name key.
        if (boolean == null || boolean.isTrue)
        {
            interactableTooltip.Show(stringKey);
        }
        else
        {
            interactableTooltip.Show("UNIT/NAME/UNKNOWN");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        interactableTooltip.Hide();
    }
}
