/*
 * Scene singleton holding the bounds, start offset, parallax layer and zoom mode that
 * CameraController reads when a scene loads. In the editor the object is renamed and cameraType
 * follows canZoom.
 */
using UnityEngine;

public class CameraSettings : Singleton<CameraSettings>
{
    public Rect boundsRect;
    public Vector2 startPosition;
    public ParalaxLayer paralaxLayer;

    public enum CameraType
    {
        SideView,
        Isometric,
    }

    public int sizeIndex = 1;
    public float wideSize = DCVariables.defaultWideViewCameraSize;
    public bool canZoom = true;
    public CameraType cameraType = CameraType.Isometric;

    public override void InstanceAwake()
    {
    }

    private void OnValidate()
    {
        name = GetType().Name;
        // Zooming scenes become Isometric, others SideView; the controller reads cameraType, not
        // canZoom.
        cameraType = canZoom ? CameraType.Isometric : CameraType.SideView;
    }
}
