/*
 * Assigns the Canvas sorting order back to itself on each enable and on Refresh calls.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasForceRefresher : MonoBehaviour
{
    Canvas myCanvas;

    void Awake ()
    {
        myCanvas = GetComponent<Canvas>();
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh ()
    {
        myCanvas.sortingOrder = myCanvas.sortingOrder;
    }
}
