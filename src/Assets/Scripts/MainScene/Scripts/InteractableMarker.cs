/*
 * Shows or hides a marker object depending on whether any of the listed markables currently
 * reports itself markable. It listens for game-state messages from Awake until OnDestroy. Entering
 * exploration re-checks the markables, and entering dialogue hides the marker. Enabling the
 * component also re-checks, and a left click hides the marker until the next check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractableMarker : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private GameObject marker;
    [SerializeField] private MarkableScriptableObject[] markables;

    void Awake()
    {
        // Paired with the removal in OnDestroy so the handler does not outlive this component.
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
    }

    void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
    }

    private void OnGameStateChanged(GameState gameState)
    {
        // Any other state leaves the marker as it is.
        switch (gameState)
        {
            case GameState.Exploration:
            {
                UpdateMarker();
                break;
            }
            case GameState.Dialogue:
            {
                marker.SetActive(false);
                break;
            }
        }
    }

    void OnEnable()
    {
        UpdateMarker();
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (marker)
        {
            marker.SetActive(false);
        }
    }

    void UpdateMarker()
    {
        if (!marker)
        {
            return;
        }

        // One markable returning true is enough to show the marker; it is hidden only when none
        // do, including when the array is empty.
        for (int i = 0; i < markables.Length; i++)
        {
            if (markables[i].Markable())
            {
                marker.SetActive(true);
                return;
            }
        }

        marker.SetActive(false);
    }
}
