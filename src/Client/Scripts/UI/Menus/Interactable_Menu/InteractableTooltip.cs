/*
 * Draws one shared tooltip whose width animates between zero and the width of its localized text,
 * and whose position follows either a given transform or the pointer. Show sets the key and a
 * target width, and Hide sets the target to zero. Update moves the width toward that target each
 * frame and deactivates the object once the width reaches zero. Scene changes and the dialogue
 * screen opening both trigger Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.RectTransform;

public class InteractableTooltip : MonoBehaviour
{
    public static InteractableTooltip Instance;

    [SerializeField]
    private TextLocalizer textLocalizer;
    [SerializeField]
    private RectTransform textRectTransform;
    [SerializeField]
    private RectTransform containerRectTransform;

    private Transform anchor;
    private Camera anchorCamera;

    /// <summary>
    /// Seconds the width takes to reach its target, since the speed is distance divided by this.
    /// Going from 0 to 200 runs at about 13333 per second, so the change finishes within one frame
    /// at 60 fps.
    /// </summary>
    private readonly float transitionTime = 0.015f;

    private PlayerScreen playerScreen;
    private CameraController cameraController;

    private float sizingSpeed;
    private float targetWidth;

    private InputDeviceType inputDeviceType;

    private void Awake()
    {
        Instance = this;
        // Starts collapsed. The height is fixed once here, from the text's preferred height minus
        // the text rect's own size offset; only the width animates afterwards.
        containerRectTransform.SetSizeWithCurrentAnchors(Axis.Horizontal,
            0f);
        containerRectTransform.SetSizeWithCurrentAnchors(Axis.Vertical,
            LayoutUtility.GetPreferredHeight(textRectTransform) - textRectTransform.sizeDelta.y);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, Hide);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnControllerChanged);
    }

    private void Start()
    {
        playerScreen = PlayerScreen.Instance;
        cameraController = CameraController.Instance;
        DialogueScreen.Instance.OnShowScreen += Hide;

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        DialogueScreen.Instance.OnShowScreen -= Hide;
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, Hide);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, OnLocalizationChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnControllerChanged);
    }

    private void OnLocalizationChanged()
    {
        // A width of zero means the tooltip is collapsed, so a language change leaves it
        // collapsed.
        if (containerRectTransform.sizeDelta.x > 0f)
        {
            UpdateSize();
        }
    }

    private void Update()
    {
        if (containerRectTransform.sizeDelta.x != targetWidth)
        {
            float width = Mathf.MoveTowards(containerRectTransform.sizeDelta.x,
                    targetWidth,
                    sizingSpeed * Time.deltaTime);
            containerRectTransform.SetSizeWithCurrentAnchors(Axis.Horizontal, width);

            // Reaching zero after Hide is what finally switches the tooltip off.
            if (containerRectTransform.sizeDelta.x == 0f)
            {
                gameObject.SetActive(false);
            }
        }

        if (anchor)
        {
            // The point slightly above the anchor is expressed relative to the anchor's camera. It
            // is then placed at the same relative spot in front of the screen camera, at a fixed
            // depth of 5.
            Vector3 position = anchorCamera.transform.InverseTransformPoint(anchor.position + (Vector3.up * 0.65f));
            position = playerScreen.ScreenCamera.transform.TransformPoint(position);
            position.z = 5f;
            transform.position = position;
        }
        else
        {
            // Without an anchor, the tooltip tracks the mouse, or the virtual cursor for other
            // device types, one unit in front of the screen camera.
            Vector3 pointerPosition = inputDeviceType == InputDeviceType.Mouse ? Input.mousePosition : VirtualCursor.Instance.PointerPosition;
            transform.position = playerScreen.ScreenCamera.ScreenToWorldPoint(pointerPosition) + Vector3.forward;
        }
    }

    public void Show(string key, Transform anchor = null)
    {
        this.anchor = anchor;
        if (anchor)
        {
            // A parent canvas supplies its own world camera. Otherwise the anchor is treated as a
            // world object seen by the CameraController camera.
            Canvas anchorCanvas = anchor.GetComponentInParent<Canvas>(); 
            if (anchorCanvas)
            {
                anchorCamera = anchorCanvas.worldCamera;
            }
            else
            {
                anchorCamera = cameraController.Camera;
            }
        }

        gameObject.SetActive(true);
        textLocalizer.SetKey(key);
        UpdateSize();
    }

    private void UpdateSize()
    {
        // Adds 25 units of padding to the text's preferred width, after removing the text rect's
        // own size offset.
        targetWidth = LayoutUtility.GetPreferredWidth(textRectTransform) - textRectTransform.sizeDelta.x + 25f;
        sizingSpeed = Mathf.Abs(containerRectTransform.sizeDelta.x - targetWidth) / transitionTime;
    }

    private void OnControllerChanged(InputDeviceType type)
    {
        inputDeviceType = type;
    }

    #region Hide
    public void Hide()
    {
        targetWidth = 0f;
        sizingSpeed = Mathf.Abs(containerRectTransform.sizeDelta.x) / transitionTime;
    }
    #endregion
}
