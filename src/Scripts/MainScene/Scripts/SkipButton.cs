/*
 * Fires OnSkip once the skip action has been held for skipHoldTime seconds, filling an image to
 * show progress while it is held. Input comes from the global actions listener's pressed and
 * released events, subscribed only while enabled. Releasing early hides the canvas and resets the
 * fill. After OnSkip fires, done stays true, so the event fires at most once per component.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkipBehaviour : MonoBehaviour
{
    [SerializeField] private float skipHoldTime = 1.5f;
    private float skipTime;
    private bool done;
    private bool skipping;
    [SerializeField] private Image image;
    [SerializeField] private Canvas canvas;
    
    public UnityEvent OnSkip;
    
    private GlobalActionsListener globalActions;

    void Awake()
    {
        globalActions = Singleton<GlobalActionsListener>.Instance;
        canvas.enabled = false;
    }

    private void OnEnable()
    {
        globalActions.OnSkipActionPressed += OnSkipPressed;
        globalActions.OnSkipActionReleased += OnSkipReleased;
    }

    private void OnDisable()
    {
        globalActions.OnSkipActionPressed -= OnSkipPressed;
        globalActions.OnSkipActionReleased -= OnSkipReleased;
    }

    void Update()
    {
        if (skipping && !done)
        {
            // The fill runs from 0 to 1 over the hold; e.g. with 1.5 seconds total and 0.75
            // seconds left, it is 0.5.
            image.fillAmount = 1 - (skipTime - Time.time) / skipHoldTime;
            if (Time.time >= skipTime)
            {
                done = true;
                OnSkip?.Invoke();
                return;
            }
        }
        else if (!done)
        {
            image.fillAmount = 0;
        }
    }

    void OnSkipPressed()
    {
        skipTime = Time.time + skipHoldTime;
        // Once done, pressing again shows the canvas but does not restart the countdown.
        skipping = !done;
        canvas.enabled = true;
    }

    void OnSkipReleased()
    {
        skipping = false;
        canvas.enabled = false;
    }

    #region Editor

    void OnValidate()
    {
        var rt = GetComponent<RectTransform>();
        // Forces the anchors and pivot to the bottom-right corner in the editor.
        rt.anchorMin = rt.anchorMax = Vector2.right;
        rt.pivot = Vector2.right;
    }

    #endregion
}
