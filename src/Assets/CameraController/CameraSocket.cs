/*
 * Marks a fixed camera pose; CameraController copies its pose and uses size as the orthographic
 * size while in the Animated state.
 */
using UnityEngine;

public class CameraSocket : MonoBehaviour
{
    public float size = 5f;
    public float aspectRatio = 16f / 9f;
    public bool overrideInWide;

    void OnDrawGizmos()
    {
        // Draws the framed view: half-height is size and half-width is size times aspect, so size
        // 5 at 16:9 outlines roughly 17.8 by 10 units.
        float horizontalSize = size * aspectRatio;
        Vector3 topLeft = transform.position + transform.rotation * Vector3.left * horizontalSize + transform.rotation * Vector3.up * size;
        Vector3 topRight = topLeft + (transform.rotation * Vector3.right) * size * aspectRatio * 2;
        Gizmos.DrawLine(topLeft, topRight);
        Vector3 bottomRightStart = topRight;
        topRight += transform.rotation * Vector3.down * size * 2;
        Gizmos.DrawLine(bottomRightStart, topRight);
        Vector3 bottomLeftStart = topRight;
        topRight += transform.rotation * Vector3.left * size * aspectRatio * 2;
        Gizmos.DrawLine(bottomLeftStart, topRight);
        Vector3 topLeftStart = topRight;
        topRight += transform.rotation * Vector3.up * size * 2;
        Gizmos.DrawLine(topLeftStart, topRight);
    }
}
