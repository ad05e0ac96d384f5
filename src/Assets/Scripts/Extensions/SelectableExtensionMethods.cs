using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Builds explicit menu navigation from list order.
/// </summary>
public static class SelectableExtensionMethods
{
    /// <summary>
    /// Provides a horizontal/vertical selection wrap-around for each element in a menu.
    /// </summary>
    public static void PrepareNavigation<T>(this List<T> selectables, Navigation.Mode mode, bool loops = false) where T : Selectable
    {
        for (var i = 0; i < selectables.Count; i++)
        {
            var selectable = selectables[i];
            var nav = selectable.navigation;
            // All four links are cleared first so links from earlier calls cannot survive.
            nav.selectOnUp = null;
            nav.selectOnRight = null;
            nav.selectOnDown = null;
            nav.selectOnLeft = null;
            // Always Explicit, so Unity's automatic navigation cannot override these links. The
            // mode argument only chooses the axis.
            nav.mode = Navigation.Mode.Explicit;

            if (i > 0)
            {
                // Any mode other than Horizontal is treated as vertical.
                if (mode == Navigation.Mode.Horizontal)
                {
                    nav.selectOnLeft = selectables[i - 1];
                }
                // default
                else
                {
                    nav.selectOnUp = selectables[i - 1];
                }
            }

            if (i < selectables.Count - 1)
            {
                if (mode == Navigation.Mode.Horizontal)
                {
                    nav.selectOnRight = selectables[i + 1];
                }
                else // default
                {
                    nav.selectOnDown = selectables[i + 1];
                }
            }
            // Navigation is a struct. The edited copy has no effect until it is assigned back.
            selectable.navigation = nav;
        }

        // here to stop us breaking other menus
        if (!loops)
            return;        

        // only connect the loops if we have more than one element
        if (selectables.Count > 1)
        {
            // first and last selectables
            var first = selectables[0];
            // The chain above links inactive items too. The wrap, however, joins the first item to
            // the last active one.
            var last = selectables.FindLast(s => s.gameObject.activeSelf);

            // if the first is disabled, or there isn't an valid last, return
            if (!first.gameObject.activeSelf || last == null)
                return;

            // do nothing if we have one item
            if (last != first)
            {
                // define the end behaviours
                var firstNavigation = first.navigation;
                var lastNavigation = last.navigation;

                // Same axis rule as above: Horizontal wraps left and right, everything else wraps
                // up and down.
                if (mode == Navigation.Mode.Horizontal)
                {
                    firstNavigation.selectOnLeft = last;
                    lastNavigation.selectOnRight = first;
                }
                else // default
                {
                    firstNavigation.selectOnUp = last;
                    lastNavigation.selectOnDown = first;
                }

                // finally, assign them back
                first.navigation = firstNavigation;
                // Both copies must be written back because each is a separate struct value.
                last.navigation = lastNavigation;
            }
        }
    }
}
