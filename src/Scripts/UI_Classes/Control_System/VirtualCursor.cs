/*
 * An event-system input module that moves a screen-space pointer with the left stick. Each Process
 * tick moves the pointer, clamps it to the screen, places the cursor image, raycasts and sends
 * enter and exit events. A click is sent only when the south button fires OnClick. Enable and
 * disable messages toggle the module together with its cursor image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualCursor : BaseInputModule
{
    public static VirtualCursor Instance;

    [SerializeField]
    private float cursorSpeed = 0.05f;

    /// <summary>
    /// The current position of the game object pointer
    /// </summary>
    public Vector3 PointerPosition
    {
        get
        {
            return pointerEventData.position;
        }
    }

    [SerializeField]
    private Vector2 stickInput;
    [SerializeField]
    private Vector2 screenResolution;

    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Transform imageTransform;

    private GlobalActionsListener globalActions;
    private PointerEventData pointerEventData;

    protected override void Awake()
    {
        // A second instance returns before base.Awake and the subscriptions, so it never sets up a
        // pointer.
        if (Instance != null && Instance != this)
        {
            return;
        }
        Instance = this;
        globalActions = Singleton<GlobalActionsListener>.Instance;
        base.Awake();

        // Turning off raycastTarget stops the cursor image from catching the raycast under itself.
        imageTransform.GetComponent<Image>().raycastTarget = false;
        imageTransform.gameObject.SetActive(false);

        pointerEventData = new PointerEventData(base.eventSystem);

        // Position the pointer at the center of the screen to start with
        pointerEventData.position = new Vector2(Screen.width / 2, Screen.height / 2);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.EnableVirtualCursor, ActivateModule);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.DisableVirtualCursor, DeactivateModule);
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.EnableVirtualCursor, ActivateModule);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.DisableVirtualCursor, DeactivateModule);
    }

    public void SnapToMouse()
    {
    }

    public override void ActivateModule()
    {
        // This guard turns repeated enable messages into no-ops.
        if (enabled)
        {
            return;
        }
        // Removing before adding ensures the click handler is never subscribed twice.
        globalActions.OnGamepadSouthButtonPressed -= OnClick;
        globalActions.OnGamepadSouthButtonPressed += OnClick;
        imageTransform.gameObject.SetActive(true);
        // Dividing by the canvas scale turns screen pixels into canvas units, so (960, 540) at
        // scale 2 becomes (480, 270).
        imageTransform.localPosition = pointerEventData.position / canvas.scaleFactor;
        base.ActivateModule();
        enabled = true;
    }

    public override void DeactivateModule()
    {
        if (!enabled)
        {
            return;
        }
        imageTransform.gameObject.SetActive(false);
        globalActions.OnGamepadSouthButtonPressed -= OnClick;
        base.DeactivateModule();
        enabled = false;
    }

    void OnClick()
    {
        ProcessPointerEventPress(pointerEventData);
    }

    public override void Process()
    {
        screenResolution.x = Screen.width;
        screenResolution.y = Screen.height;

        Vector2 mousePosition = pointerEventData.position;
        // Speed is a fraction of the resolution per second: full stick at 0.05 on a 1920-wide
        // screen moves 96 pixels a second, so crossing takes 20 seconds at any resolution.
        // Unscaled time keeps the cursor moving when timeScale is 0.
        mousePosition += (globalActions.LeftStickValue * cursorSpeed) * screenResolution * Time.unscaledDeltaTime;
        mousePosition.x = Mathf.Clamp(mousePosition.x, 0f, Screen.width);
        mousePosition.y = Mathf.Clamp(mousePosition.y, 0f, Screen.height);
        pointerEventData.position = mousePosition;

        imageTransform.localPosition = pointerEventData.position / canvas.scaleFactor;
        eventSystem.RaycastAll(pointerEventData, m_RaycastResultCache);
        RaycastResult rayCast = FindFirstRaycast(m_RaycastResultCache);
        // The shared cache is cleared so it can be reused on the next raycast.
        m_RaycastResultCache.Clear();

        pointerEventData.pointerCurrentRaycast = rayCast;
        ProcessPointerMove(pointerEventData);
    }

    // Called from Process()
    void ProcessPointerMove(PointerEventData pointerEventData)
    {
        // When either target is null, every hovered object gets an exit and the list is emptied,
        // and with no current target processing stops there.
        GameObject currentTarget = pointerEventData.pointerCurrentRaycast.gameObject;
        GameObject previousTarget = pointerEventData.pointerEnter;

        if (currentTarget == null || previousTarget == null)
        {
            for (int i = 0; i < pointerEventData.hovered.Count; i++)
            {
                ExecuteEvents.Execute(pointerEventData.hovered[i], pointerEventData, ExecuteEvents.pointerExitHandler);
            }

            pointerEventData.hovered.Clear();

            if (currentTarget == null)
            {
                pointerEventData.pointerEnter = null;
                return;
            }
        }

        if (currentTarget != null && previousTarget == currentTarget)
        {
            return;
        }

        // Exits run from the old target up to, but not including, the common ancestor, and enters
        // run from the new target up to it. Moving between two buttons in one panel exits the old
        // button and enters the new one while the panel stays hovered.
        GameObject commonRoot = FindCommonRoot(previousTarget, currentTarget);
        if (previousTarget != null)
        {
            Transform t = previousTarget.transform;
            while (t != null)
            {
                if (commonRoot != null && commonRoot.transform == t)
                    break;

                ExecuteEvents.Execute(t.gameObject, pointerEventData, ExecuteEvents.pointerExitHandler);
                pointerEventData.hovered.Remove(t.gameObject);
                t = t.parent;
            }
        }

        pointerEventData.pointerEnter = currentTarget;
        if (currentTarget != null)
        {
            Transform t = currentTarget.transform;
            while (t != null && t.gameObject != commonRoot)
            {
                ExecuteEvents.Execute(t.gameObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
                pointerEventData.hovered.Add(t.gameObject);
                t = t.parent;
            }
        }
    }

    // Called from OnClick()
    void ProcessPointerEventPress(PointerEventData pointerEventData)
    {
        // Clicking empty space clears the selection; otherwise ExecuteHierarchy sends only a click
        // to the nearest click handler up the hierarchy, with no down or up events.
        GameObject currentTarget = pointerEventData.pointerCurrentRaycast.gameObject;

        if (currentTarget == null)
        {
            eventSystem.SetSelectedGameObject(null, pointerEventData);
            return;
        }

        if (currentTarget)
        {
            ExecuteEvents.ExecuteHierarchy(currentTarget, pointerEventData,
                ExecuteEvents.pointerClickHandler);
        }
    }
}
