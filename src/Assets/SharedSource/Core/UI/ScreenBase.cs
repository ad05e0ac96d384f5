/*
 * Base for UI screens tracked by ScreensManager. Show activates the object and reports it, Close
 * reports it and deactivates it, and the manager calls Select and Deselect to move gamepad focus.
 * Subclasses hook in through AwakeInitialization and StartInitialization, which run inside Awake
 * and Start. A screen hides itself in Start when disableOnStart is set, and on every WillLoadGame
 * message.
 */
using UnityEngine;

public abstract class ScreenBase : MonoBehaviour
{
    public bool CanBeInputClosed
    {
        get { return m_CanBeClosed; }
        set { m_CanBeClosed = value; }
    }
    [SerializeField]
    public bool disableOnStart = true;

    [SerializeField]
    protected bool rememberSelected;
    [SerializeField]
    protected GameObject firstSelected;
    [SerializeField]
    protected GameObject lastSelected;

    [SerializeField]
    protected bool m_CanBeClosed = true;

    protected bool selected;
    
    protected virtual void Awake()
    {
        // Reset RectTransform //
        transform.localPosition = Vector3.zero;

        AwakeInitialization();
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    protected virtual void Start()
    {
        StartInitialization();
        if (disableOnStart)
            gameObject.SetActive(false);
    }

    protected virtual void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
    }

    protected virtual void OnWillLoadGame()
    {
        gameObject.SetActive(false);
    }

    protected virtual void AwakeInitialization() {}

    protected virtual void StartInitialization() {}

    public virtual void Select()
    {
        selected = true;
        // With a non-gamepad device, the selection is cleared and nothing gets focus.
        if (!InputManager.IsGamepad)
        {
            GameManager.EventSystem.SetSelectedGameObject(null);
            return;
        }

        if (rememberSelected && lastSelected)
        {
            // Clearing first means the target is freshly selected even if the event system already
            // held it.
            GameManager.EventSystem.SetSelectedGameObject(null);
            GameManager.EventSystem.SetSelectedGameObject(lastSelected);
        }
        else 
        {
            GameManager.EventSystem.SetSelectedGameObject(null);
            GameManager.EventSystem.SetSelectedGameObject(firstSelected);
        }
    }

    public virtual void Deselect()
    {
        selected = false;
        if (!InputManager.IsGamepad)
            return;

        // This records whatever the event system holds at deselection, and the next Select
        // restores it while rememberSelected is on.
        if (rememberSelected)
        {
            lastSelected = GameManager.EventSystem.currentSelectedGameObject;
        }
        GameManager.EventSystem.SetSelectedGameObject(null);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        ScreensManager.ScreenShown(this);
    }

    public virtual bool Close()
    {
        selected = false;
        ScreensManager.ScreenClosed(this);
        gameObject.SetActive(false);
        return true;
    }
}
