using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links a list of Selectables with explicit linear navigation that wraps from the last active item
/// to the first. Under gamepad input, it also scrolls the container to the focused item.
/// </summary>
public class SelectablesScreen<T> : ScreenBase where T : Selectable
{
    public enum NavigationDirection
    {
        Horizontal = 1,
        Vertical = 2,
    }

    public List<T> Selectables { get { return selectables; } }

    [SerializeField]
    protected NavigationDirection navigationDirection = NavigationDirection.Vertical;
    [SerializeField]
    protected List<T> selectables = new List<T>();

    [SerializeField]
    protected RectTransform selectablesContainer;

    private float speed;
    private const float k_TimeToReachTargetPos = 0.15f;
    private Vector3 targetLocalPos;

    private void Update()
    {
        if (InputManager.IsGamepad && selectablesContainer)
        {
            // The container follows focus only under gamepad input.
            selectablesContainer.localPosition = Vector3.MoveTowards(selectablesContainer.localPosition, targetLocalPos, speed * Time.deltaTime);
        }
    }

    protected void UpdateTargetPosition(Transform targetTransform)
    {
        // Shifts the container by the target's local y, so an item at y -240 gives a target y of
        // 240.
        targetLocalPos = Vector3.up * -targetTransform.localPosition.y;
        if (selectablesContainer)
        {
            // Sized so the move takes 0.15 s from the current spot. A 300-unit gap gives 2000
            // units/s.
            speed = Mathf.Abs(targetLocalPos.y - selectablesContainer.localPosition.y) / k_TimeToReachTargetPos;
        }
    }

    protected void SnapToTargetPosition(Transform targetTransform)
    {
        targetLocalPos = Vector3.up * -targetTransform.localPosition.y;
        if (selectablesContainer)
        {
            selectablesContainer.localPosition = targetLocalPos;
        }
    }

    public override void Show()
    {
        // Navigation is rebuilt first, because base.Show ends up calling Select.
        PrepareNavigation();
        base.Show();
    }

    public override bool Close()
    {
        // Resets scroll at once, so the next Show starts at the top.
        targetLocalPos.y = 0;
        if (selectablesContainer)
        {
            selectablesContainer.localPosition = targetLocalPos;
        }
        return base.Close();
    }

    protected virtual void PrepareNavigation()
    {
        for (int i = 0; i < selectables.Count; i++)
        {
            var selectable = selectables[i];
            var nav = selectable.navigation;

            // Explicit mode with all links cleared, so the only moves are to the list neighbours
            // set below.
            nav.mode = Navigation.Mode.Explicit;
            nav.selectOnUp = null;
            nav.selectOnLeft = null;
            nav.selectOnRight = null;
            nav.selectOnDown = null;

            if (navigationDirection == NavigationDirection.Horizontal)
            {
                nav.selectOnLeft = i > 0 ? selectables[i - 1] : default(T);
                nav.selectOnRight = i < selectables.Count - 1 ? selectables[i + 1] : default(T);
            }
            else
            {
                nav.selectOnUp = i > 0 ? selectables[i - 1] : default(T);
                nav.selectOnDown = i < selectables.Count - 1 ? selectables[i + 1] : default(T);
            }

            

            selectable.navigation = nav;
        }

        // Wrap-around: the first item links to the last active one and back. This is skipped when
        // the first item is hidden or is the only active one.
        if(selectables.Count > 1)
        {
            var first = selectables[0];
            var last = selectables.FindLast(s => s.gameObject.activeSelf);

            if (!first.gameObject.activeSelf || last == null)
                return;

            if (last != first)
            {
                var navFirst = first.navigation;
                if (navigationDirection == NavigationDirection.Horizontal)
                {
                    navFirst.selectOnLeft = last;
                }
                else
                {
                    navFirst.selectOnUp = last;
                }
                first.navigation = navFirst;

                var navLast = last.navigation;
                if (navigationDirection == NavigationDirection.Horizontal)
                {
                    navLast.selectOnRight = first;
                }
                else
                {
                    navLast.selectOnDown = first;
                }
                last.navigation = navLast;
            }
        }
    }

    public override void Select()
    {
        if (selectables.Count > 0)
        {
            // The default focus is reset to the first entry on every Select.
            firstSelected = selectables[0].gameObject;
        }

        base.Select();
    }
}
