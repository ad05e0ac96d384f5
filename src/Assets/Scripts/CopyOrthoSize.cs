/*
 * Each LateUpdate copies one camera's orthographic size onto another; empty slots are filled in
 * the editor.
 */
using UnityEngine;

public class CopyOrthoSize : MonoBehaviour
{
    public Camera from;
    public Camera to;

    void LateUpdate ()
    {
        to.orthographicSize = from.orthographicSize;
    }

    private void OnValidate()
    {
        // GetComponentInParent also searches this object itself.
        if (!from)
        {
            from = GetComponentInParent<Camera>();
        }

        if (!to)
        {
            to = GetComponent<Camera>();
        }
    }
}
