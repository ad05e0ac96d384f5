/*
 * Plays a save indicator on every GameSaved message. It places the indicator relative to the
 * overlay camera's screen origin, then switches the object off and on so its enable-time behaviour
 * restarts even mid-play. The object starts hidden.
 */
using UnityEngine;

public class SavingScroll : MonoBehaviour
{
    [SerializeField]
    private Camera overlayCamera;

    private void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.GameSaved, PlayAnimation);
        gameObject.SetActive(false);
    }

    private void PlayAnimation()
    {
        // Reposition with screenSpace
        transform.position = overlayCamera.ScreenToWorldPoint(Vector3.zero) + new Vector3(1.5f, 0, 5);
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.GameSaved, PlayAnimation);
    }
}
