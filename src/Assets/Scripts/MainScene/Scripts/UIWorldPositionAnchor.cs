/*
 * Keeps a UI element over a world point, clamped so the whole rect stays inside a border inset
 * from the screen edges. The point is projected to screen space with the screen-position camera
 * when one is set, otherwise with the view camera, and is then turned back into a world position
 * through the view camera. SetWorldPosition moves the element at once, and Update repeats the
 * projection each frame while a view camera is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWorldPositionAnchor : MonoBehaviour
{
    public enum AnchorType
    {
        WorldPosition,
        ScreenPosition
    }

    public Camera viewCamera;
    public Camera screenPosCamera;
    public Canvas canvas;
    public CanvasScaler canvasScaler;
    public Vector2 minBoundsBorder;
    public Vector2 maxBoundsBorder;
    Vector2 minScreenBounds;
    Vector2 maxScreenBounds;

    Vector3 worldPosition;
    /// <summary>
    /// Hides the inherited Component.transform, so references in this class use the RectTransform.
    /// </summary>
    [HideInInspector] public RectTransform transform;

    void Awake()
    {
        transform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        canvasScaler = canvas.GetComponent<CanvasScaler>();
    }

    void OnEnable()
    {
        // Borders are fractions of the screen size; e.g. 0.05 on a 1920-pixel-wide screen reserves
        // 96 pixels. They are computed only on enable, so a resolution change takes effect only
        // after re-enabling.
        minScreenBounds = new Vector2(Screen.width * minBoundsBorder.x, Screen.height * minBoundsBorder.y);
        maxScreenBounds = new Vector2(Screen.width - Screen.width * maxBoundsBorder.x, Screen.height - Screen.height * maxBoundsBorder.y);
    }

    void Update()
    {
        if (viewCamera == null)
        {
            return;
        }

        UpdatePosition();
    }

    void UpdatePosition()
    {
        var screenPoint = Vector3.zero;
        if (screenPosCamera)
        {
            screenPoint = screenPosCamera.WorldToScreenPoint(worldPosition);
        }
        else
        {
            screenPoint = viewCamera.WorldToScreenPoint(worldPosition);
        }

        // Ratio of the canvas pixel size to the scaler's reference resolution, used to turn the
        // rect's size into screen pixels.
        var scale = new Vector2(canvas.pixelRect.width / canvasScaler.referenceResolution.x, canvas.pixelRect.height / canvasScaler.referenceResolution.y);
        var dialogSize = new Vector2(transform.rect.size.x * scale.x, transform.rect.size.y * scale.y);
        // The clamp accounts for the pivot: with pivot 0.5 and a 200-pixel-wide dialog, x stays at
        // least 100 pixels inside each border.
        screenPoint.x = Mathf.Clamp(screenPoint.x, minScreenBounds.x + dialogSize.x * transform.pivot.x, maxScreenBounds.x - (1 - transform.pivot.x) * dialogSize.x);
        screenPoint.y = Mathf.Clamp(screenPoint.y, minScreenBounds.y + dialogSize.y * transform.pivot.y, maxScreenBounds.y - (1 - transform.pivot.y) * dialogSize.y);
        // A fixed depth of 1 in front of the view camera is used for the screen-to-world
        // conversion.
        screenPoint.z = 1;

        transform.position = viewCamera.ScreenToWorldPoint(screenPoint);
    }

    public void SetCamera(Camera camera)
    {
        viewCamera = camera;
    }

    public void SetScreenPosCamera(Camera camera)
    {
        screenPosCamera = camera;
    }

    public void SetWorldPosition(Vector3 worldPosition)
    {
        this.worldPosition = worldPosition;
        UpdatePosition();
    }
}
