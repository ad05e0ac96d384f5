// Stand-in helpers for the Unity UI package's internals (component lookup, canvas lookup, graphic raycasting; not rebuilt).
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.UI
{
    internal static class UIUtil
    {
        internal static readonly List<GameObject> s_Hovered = new List<GameObject>();
        static void ResetStandIn() { s_Hovered.Clear(); }

        internal static IEnumerable<Component> Components(GameObject go)
        {
            if (go == null)
            {
                yield break;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c != null && !c.destroyed)
                {
                    yield return c;
                }
            }
        }

        internal static IEnumerable<T> All<T>()
        {
            foreach (var c in Engine.LiveComponents())
            {
                if (c is T t)
                {
                    yield return t;
                }
            }
        }

        internal static Canvas RootCanvas(Transform from)
        {
            Canvas root = null;
            for (var t = from; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled)
                {
                    root = c;
                }
            }
            return root;
        }

        internal static bool BlocksRaycastsAllowed(Transform from)
        {
            for (var t = from; t != null; t = t.parent)
            {
                var components = t.gameObject.components;
                for (int i = 0; i < components.Count; i++)
                {
                    // Every enabled CanvasGroup up to the root counts here. Unity stops this walk
                    // at a group whose ignoreParentGroups is set, a property the stub CanvasGroup
                    // does not have.
                    if (components[i] is CanvasGroup g && !g.destroyed && g.enabled && !g.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        internal static List<int> SiblingPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
            {
                path.Add(t.GetSiblingIndex());
            }
            path.Reverse();
            return path;
        }

        internal static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Count.CompareTo(b.Count);
        }

        // The topmost raycast target that covers the whole screen (a popup's or a screen's backdrop) drawn above the
        // given place in the canvases (sorting order, then hierarchy order); for a place in the world, any such one.
        internal static GameObject Backdrop(Transform above)
        {
            Canvas aboveCanvas = above == null ? null : RootCanvas(above);
            (int order, List<int> path) floor = aboveCanvas == null ? (int.MinValue, null) : (aboveCanvas.sortingOrder, SiblingPath(above));
            (int order, List<int> path) best = floor;
            GameObject found = null;
            foreach (var g in Graphic.s_Graphics.ToArray())
            {
                var rt = g ? g.rectTransform : null;
                var canvas = rt == null ? null : RootCanvas(rt);
                if (canvas == null || !g.isActiveAndEnabled || !g.raycastTarget || !canvas.isActiveAndEnabled || !BlocksRaycastsAllowed(rt))
                {
                    continue;
                }
                rt.GetScreenRect(out var min, out var max);
                if (min.x > 0f || min.y > 0f || max.x < Screen.width || max.y < Screen.height)
                {
                    continue;
                }
                var place = (canvas.sortingOrder, SiblingPath(rt));
                bool higher = place.sortingOrder != best.order ? place.sortingOrder > best.order : best.path == null || ComparePaths(place.Item2, best.path) > 0;
                if (higher)
                {
                    best = place;
                    found = g.gameObject;
                }
            }
            return found;
        }

        internal static void GraphicRaycast(Vector2 position, List<RaycastResult> results)
        {
            var hits = new List<(Graphic g, int order, List<int> path)>();
            foreach (var g in Graphic.s_Graphics.ToArray())
            {
                var rt = g ? g.rectTransform : null;
                if (rt == null || !g.isActiveAndEnabled || !g.raycastTarget)
                {
                    continue;
                }
                var canvas = RootCanvas(rt);
                if (canvas == null || !canvas.isActiveAndEnabled || !BlocksRaycastsAllowed(rt))
                {
                    continue;
                }
                rt.GetScreenRect(out var min, out var max);
                // A hit is any raycast target whose screen rect holds the point. Unity's
                // GraphicRaycaster also asks each graphic's ICanvasRaycastFilter components, such
                // as alpha hit testing and Mask or RectMask2D clipping, and can skip reversed
                // graphics; nothing here does either.
                if (position.x >= min.x && position.x <= max.x && position.y >= min.y && position.y <= max.y)
                {
                    hits.Add((g, canvas.sortingOrder, SiblingPath(rt)));
                }
            }
            hits.Sort((a, b) => ComparePaths(a.path, b.path));
            for (int i = 0; i < hits.Count; i++)
            {
                results.Add(new RaycastResult { gameObject = hits[i].g.gameObject, sortingOrder = hits[i].order, depth = i });
            }
        }
    }
}
