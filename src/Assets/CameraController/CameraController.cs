/*
 * Drives an orthographic camera rig from a local 2D offset, position, which is mapped to the world
 * as originPos plus the rig's rotation times that offset. Messenger events switch it between three
 * states: player control (follow target, stick, screen-edge and drag scrolling, stepped zoom),
 * cinematic following, and snapping to a CameraSocket. The scene's CameraSettings supplies origin,
 * bounds, start point, zoom mode and parallax factor, and origin and bounds are re-read every
 * LateUpdate. Moves go through ClampToBounds so the view stays inside the bounds rect. Input
 * callbacks mostly record values or targets, and LateUpdate applies them once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; the getter builds a fresh rig when this is null.
    /// </summary>
    private static CameraController instance;
    [SerializeField] private CameraState state;
    /// <summary>
    /// True when the camera aspect is above 2:1; set in Start and on resolution change, and read by
    /// sockets and ParalaxLayer.
    /// </summary>
    public bool isWide;

    /// <summary>
    /// Gates zoom and stick or edge scrolling in LateUpdate; the follow and smoothing step above
    /// that check still runs while this is false.
    /// </summary>
    private bool canControl = false;
    private bool isDragButtonHeld = false;
    private bool canZoom = true;

    /// <summary>
    /// Index into cameraSizes; mouse wheel and stick press step it, and Isometric settings seed it.
    /// </summary>
    private int sizeIndex = 1;
    /// <summary>
    /// Current orthographic size; LateUpdate eases it toward targetCameraSize through SetSize(...,
    /// false).
    /// </summary>
    private float cameraSize;
    private float targetCameraSize;
    /// <summary>
    /// Zoom levels as orthographic sizes, so index 0 (8) is the closer view and index 1 (10) the
    /// wider one.
    /// </summary>
    public static List<float> cameraSizes = new List<float> { 8, 10 };
    /// <summary>
    /// Multiplier on stick, edge and drag scrolling, derived from the scene's parallax layer
    /// strength in FindCameraSettings.
    /// </summary>
    private float paralaxSpeedOffset = 1f;

    /// <summary>
    /// An all-default rect means no bounds; ClampToBounds then pins x and y to zero.
    /// </summary>
    private Rect boundsRect = new Rect();
    [SerializeField] private float edgeMoveSpeed = 10f;
    [SerializeField] private float stickMoveSpeed = 10f;
    /// <summary>
    /// Fraction of the screen width or height that triggers edge scrolling; at 1920 pixels wide,
    /// 0.005 is under 10 pixels.
    /// </summary>
    [SerializeField] private float pointerEdgeArea = .005f;
    [SerializeField] private float moveSmoothingTime = .25f;
    private InputDeviceType device = InputDeviceType.Mouse;
    /// <summary>
    /// Offset from the follow target, rotated by the target's rotation before use.
    /// </summary>
    private Vector3 followOffset;
    private Vector2 rightStickValue;

    public bool HasBounds => boundsRect != new Rect();
    public bool ControlledByPlayer => state == CameraState.PlayerControlled && canControl;
    public float CameraSize => camera.orthographicSize;
    public new Camera Camera => camera;

    /// <summary>
    /// World point that position is measured from, taken from CameraSettings.
    /// </summary>
    private Vector3 originPos = new Vector3(0f, 0f, 0f);
    [SerializeField] private Vector3 position = new Vector3(0f, 0f, 0f);
    [SerializeField] private Vector3 targetPosition = new Vector3(0f, 0f, 0f);
    public Vector3 Position => position;

    [SerializeField] private Vector2 pointerPosition;
    [SerializeField] private Vector2 lastPointerPosition;
    [SerializeField] private Vector3 pointerMoveDelta;
    [SerializeField] private Vector3 cameraVelocity;

    private Transform followTransform;
    [SerializeField] private CameraActionsListener cameraActions;

    public static CameraController Instance { 
        get
        {
            // Creates the rig on demand, so reading Instance before any scene controller exists
            // builds a default one.
            if (instance == null) 
                CreateCameraInstance();
            return instance;
        }
        set
        {
            instance = value;
        }
    }
    [SerializeField] private new Camera camera;
    [SerializeField] private CameraSocket socket;
    [SerializeField] CameraSettings cameraSettings;
    [SerializeField] private PhysicsRaycaster physicsRaycaster;
    [SerializeField] private Physics2DRaycaster physics2DRaycaster;

    private void Awake()
    {
        Instance = this;
        // Only the center is set, so the rect stays zero-sized until CameraSettings supplies
        // bounds.
        boundsRect.center = transform.position;

        cameraActions.OnMouseZoom += OnMouseWheelMove;
        cameraActions.OnGamepadZoom += OnRightStickPress;
        cameraActions.OnMouseMove += OnPointerMove;
        cameraActions.OnGamepadMove += OnRightStickMove;
        cameraActions.EnableAllActions();

        // Starts both pointer samples at screen center so the first drag delta is measured from
        // there.
        lastPointerPosition = pointerPosition = new Vector3(Screen.width / 2, Screen.height / 2);

        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupStarted, OnBattleOrSetupStarted);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, OnBattleOrSetupStarted);
        AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
        AbstractMessenger<SystemMessages>.AddHandler<CameraSocket>(SystemMessages.EnableCameraSocket, SetCameraSocket);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.SceneChanged, FindCameraSettings);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.CinematicEnded, OnCinematicEnded);
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResolutionChanged, OnResolutionChanged);
        
        AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimStarted, DisableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.SetupAnimEnded, EnableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, DisableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlEnabled, EnableControl);
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.PlayerControlDisabled, DisableControl);
    }

    private void Start()
    {
        // A ratio above 2:1 is treated as wide screen here and in OnResolutionChanged.
        isWide = camera.aspect  > 2f;
        FindCameraSettings();
    }

    private void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupStarted, OnBattleOrSetupStarted);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleOrSetupStarted);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.SceneChanged, FindCameraSettings);
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceTypeChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
        AbstractMessenger<SystemMessages>.RemoveHandler<CameraSocket>(SystemMessages.EnableCameraSocket, SetCameraSocket);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.CinematicEnded, OnCinematicEnded);
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResolutionChanged, OnResolutionChanged);
        
        AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, FollowUnit);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimStarted, DisableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.SetupAnimEnded, EnableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, DisableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlEnabled, EnableControl);
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.PlayerControlDisabled, DisableControl);
    }
    
    private void LateUpdate()
    {
        // Re-reading each frame lets other scripts, such as CameraWideScreenClamp, change bounds
        // at runtime.
        if (cameraSettings)
        {
            originPos = cameraSettings.transform.position;
            boundsRect = cameraSettings.boundsRect;
        }

        switch (state)
        {
            case CameraState.PlayerControlled:
                if (followTransform)
                {
                    // Follow target's world point plus its rotated offset, converted into the same
                    // local space as position.
                    targetPosition = ConvertWorldToLocalPosition(followTransform.position + (followTransform.rotation * followOffset));
                    targetPosition = ClampToBounds(targetPosition);
                }

                if (position != targetPosition)
                {
                    // cameraVelocity persists across frames so SmoothDamp eases in and out;
                    // moveSmoothingTime is roughly the time to arrive.
                    position = Vector3.SmoothDamp(position, targetPosition, ref cameraVelocity, moveSmoothingTime);
                    transform.position = originPos + transform.rotation * position;
                }
                
                // Following and smoothing still run without control, but zoom and manual scrolling
                // stop here.
                if (!canControl) break;
                
                // Eases size at 3.5 units per second, so the step from 8 to 10 takes about 0.57 s;
                // false keeps the target intact.
                if(cameraSize != targetCameraSize)
                    SetSize(Mathf.MoveTowards(cameraSize, targetCameraSize, Time.deltaTime * 3.5f), false);
                
                // Stick input wins over edge scrolling for the frame; Move also drops any follow
                // target.
                if (rightStickValue != new Vector2())
                {
                    Move(rightStickValue * stickMoveSpeed * paralaxSpeedOffset * Time.smoothDeltaTime);
                    break;
                }

                // Edge scrolling is suppressed while dragging so the drag in OnPointerMove is the
                // only source of motion.
                if (!isDragButtonHeld && IsPointerCloseToScreenEdge(out Vector2 edgeDirection))
                {
                    Move(edgeDirection * edgeMoveSpeed * paralaxSpeedOffset * Time.smoothDeltaTime);
                }
                break;
            case CameraState.Cinematic:
                // Without a follow target a cinematic leaves the camera where it is.
                if (!followTransform) 
                    return;
                targetPosition = ConvertWorldToLocalPosition(followTransform.position + (followTransform.rotation * followOffset));
                targetPosition = ClampToBounds(targetPosition);
                position = Vector3.SmoothDamp(position, targetPosition, ref cameraVelocity, moveSmoothingTime);
                transform.position = originPos + transform.rotation * position;
                break;
            case CameraState.Animated:
                if (!socket) break;
                // Wide screens can replace the socket's size with the scene's wide size or the
                // global default.
                if (socket.overrideInWide && isWide)
                {
                    if(cameraSettings)
                        SetSize(cameraSettings.wideSize);
                    else
                        SetSize(DCVariables.defaultWideViewCameraSize);
                }
                else
                {
                    SetSize(socket.size);
                }
                // Snaps to the socket every frame, so a moving socket carries the camera with it.
                WorldWarp(socket.transform.position);
                break;
        }
    }

    private void OnInputDeviceTypeChanged(InputDeviceType device)
    {
        this.device = device;
    }

    private void OnGameStateChanged(GameState gameState)
    {
        // Re-enables the camera whenever the global state set holds neither blocking state; the
        // switch below can turn it back off.
        if (!GameManager.States.Contains(GameState.MainMenu) && !GameManager.States.Contains(GameState.CameraDisabled))
        {
            camera.enabled = true;
        }
        
        switch (gameState)
        {
            case GameState.None:
                state = CameraState.PlayerControlled;
                EnableControl();
                break;
            case GameState.Battle:
                EnableControl();
                break;
            case GameState.Cinematic:
                DisableControl();
                state = CameraState.Cinematic;
                break;
            case GameState.MainMenu:
            case GameState.CameraDisabled:
                camera.enabled = false;
                DisableControl();
                break;
            default:
                DisableControl();
                break;
        }
    }

    private void OnBattleOrSetupStarted()
    {
        // Runs when a socket or other size has left the camera off the zoom ladder; LateUpdate
        // then eases back to the indexed level while controllable.
        if(!cameraSizes.Contains(camera.orthographicSize))
            targetCameraSize = cameraSizes[Mathf.Clamp(sizeIndex, 0, cameraSizes.Count - 1)];
    }

    private void OnCinematicEnded()
    {
        state = CameraState.PlayerControlled;
    }

    public void EnableControl()
    {
        // Regaining control drops any socket, though state stays as it was.
        socket = null;
        canControl = true;
        cameraActions.EnableAllActions();
    }

    public void DisableControl()
    {
        canControl = false;
        cameraActions.DisableAllActions();
    }
    
    public void SetCameraSocket(CameraSocket cameraSocket)
    {
        socket = cameraSocket;

        // Applies the socket pose and size immediately so the first frame is already correct;
        // LateUpdate keeps it there while Animated.
        if (socket)
        {
            state = CameraState.Animated;
            transform.SetPositionAndRotation(socket.transform.position, socket.transform.rotation);
            cameraSize = targetCameraSize = socket.size;
            camera.orthographicSize = socket.size;
            return;
        }
        
        state = CameraState.PlayerControlled;
        // Clearing the socket returns to player state but with control off, so a later
        // EnableControl is needed.
        DisableControl();
    }

    private void FindCameraSettings()
    {
        cameraSettings = Singleton<CameraSettings>.Instance;
        
        if (cameraSettings)
        {
            cameraVelocity = Vector3.zero;
            if(cameraSettings.paralaxLayer)
            {
                // Maps strength to a speed factor: -0.25 gives 1.5 and 0.75 gives 0.5.
                if (cameraSettings.paralaxLayer.strength < 0)
                    paralaxSpeedOffset = 1f - 2f * cameraSettings.paralaxLayer.strength;
                else
                    paralaxSpeedOffset = -1f + 2f * cameraSettings.paralaxLayer.strength;
            }
            else
                paralaxSpeedOffset = 1f;
            
            state = CameraState.PlayerControlled;
            
            switch (cameraSettings.cameraType)
            {
                case CameraSettings.CameraType.SideView:
                    canZoom = false;
                    sizeIndex = 0;
                    // On wide screens with zero-width bounds the scene's wideSize is used;
                    // otherwise a fixed side-view size.
                    if (camera.aspect > 2f && cameraSettings.boundsRect.width == 0f)
                        cameraSize = targetCameraSize = cameraSettings.wideSize;
                    else
                        cameraSize = targetCameraSize = DCVariables.sideViewCameraSize;
                    camera.orthographicSize = cameraSize;
                    break;
                case CameraSettings.CameraType.Isometric:
                    canZoom = true;
                    sizeIndex = cameraSettings.sizeIndex;
                    // The clamp keeps a bad scene index inside the list, for example 5 becomes 1.
                    cameraSize = targetCameraSize = cameraSizes[Mathf.Clamp(sizeIndex, 0, cameraSizes.Count - 1)];
                    camera.orthographicSize = cameraSize;
                    break;
            }
            
            originPos = cameraSettings.transform.position;
            position = cameraSettings.startPosition;
            transform.position = cameraSettings.transform.position;
            transform.rotation = cameraSettings.transform.rotation;
            
            // Bounds and orthographic size must be set before Warp because ClampToBounds reads
            // both.
            boundsRect = cameraSettings.boundsRect;
            // startPosition is a Vector2, so z arrives as zero; Warp also clears any follow
            // target.
            Warp(position);
        }
        else
        {
            canZoom = false;
            boundsRect = new Rect();
            paralaxSpeedOffset = 1f;
            transform.position = originPos = position = new Vector3();
        }
    }

    public void FollowUnit(Unit unit)
    {
        followTransform = unit.transform;
        followOffset = unit.UnitCenterOffset;
    }
    
    public void FollowObject(Transform objectTransform, Vector3 offset)
    {
        followOffset = offset;
        followTransform = objectTransform;
    }

    public void ClearFollowTarget()
    {
        followTransform = null;
        followOffset = new Vector3();
    }

    /// <summary>
    /// Nudges the offset, clamps, and places the rig at once; by default it also takes over from
    /// any follow or LookAt target so LateUpdate does not pull back.
    /// </summary>
    public void Move(Vector3 delta, bool overrideTargetLook = true)
    {
        // Only planar movement exists in the local space; z is always discarded.
        delta.z = 0;
        position += delta;
        position = ClampToBounds(position);
        transform.position = originPos + transform.rotation * position;
        
        if (overrideTargetLook)
        {
            followOffset = new Vector3();
            followTransform = null;
            // Makes the target equal the new spot so the SmoothDamp step in LateUpdate stays idle.
            targetPosition = position;
        }
    }
    
    public void SetSize(float size, bool updateTargetSize = true)
    {
        cameraSize = size;
        if (updateTargetSize)
            targetCameraSize = size;
        camera.orthographicSize = size;
        // A bigger view shrinks the allowed area, so both target and current offset are
        // re-clamped; false preserves any follow target.
        targetPosition = ClampToBounds(targetPosition);
        Move(Vector3.zero, false);
    }

    /// <summary>
    /// Instant jump in local space: clears following, sets target and position together, and skips
    /// smoothing.
    /// </summary>
    public void Warp(Vector3 localPosition)
    {
        followOffset = new Vector3();
        followTransform = null;
        targetPosition = position = ClampToBounds(localPosition);
        transform.position = originPos + transform.rotation * position;
    }
    
    public void WorldWarp(Vector3 worldPosition)
    {
        Warp(ConvertWorldToLocalPosition(worldPosition));
    }

    /// <summary>
    /// Sets only the target; LateUpdate eases toward it in player state, and this overload does not
    /// clamp the target itself.
    /// </summary>
    public void LookAt(Vector3 localPosition)
    {
        position = ClampToBounds(position);
        followOffset = new Vector3();
        followTransform = null;
        targetPosition = localPosition;
    }

    public void WorldLookAt(Vector3 worldPosition)
    {
        Vector3 localPosition = ConvertWorldToLocalPosition(worldPosition);
        LookAt(ClampToBounds(localPosition));
    }

    /// <summary>
    /// Keeps the view edges inside boundsRect; clamping is around local zero and ignores the rect's
    /// own position.
    /// </summary>
    public Vector3 ClampToBounds(Vector3 localPosition)
    {
        Rect rect = GetPositionRect();
        localPosition.x = Mathf.Clamp(localPosition.x, -rect.width / 2f, rect.width / 2f);
        localPosition.y = Mathf.Clamp(localPosition.y, -rect.height / 2f, rect.height / 2f);
        localPosition.z = 0;

        // A view larger than the bounds on an axis pins that axis to zero, centering the view.
        if (rect.width <= 0)
            localPosition.x = 0;
        if (rect.height <= 0)
            localPosition.y = 0;

        return localPosition;
    }

    /// <summary>
    /// Shrinks the bounds by the visible area. Example: bounds 40x20, size 8, aspect 1.5 gives a
    /// 24x16 view, so x is limited to ±8 and y to ±2.
    /// </summary>
    protected Rect GetPositionRect()
    {
        Rect rect = boundsRect;
        float cameraHeight = 2f * camera.orthographicSize;
        float cameraWidth = cameraHeight * camera.aspect;
        rect.width -= cameraWidth;
        rect.height = Mathf.Max(0, rect.height - cameraHeight);
        rect.center = boundsRect.center;
        return rect;
    }

    public Vector3 ConvertWorldToLocalPosition(Vector3 worldPosition)
    {
        // The world point relative to the rig, plus the current offset, gives its offset from
        // originPos in the same space as position.
        Vector3 localPosition = transform.InverseTransformPoint(worldPosition) + position;
        localPosition.z = 0f;
        return localPosition;
    }

    /// <summary>
    /// Normalizes the mouse or, for other devices, the virtual cursor to 0–1 screen units and
    /// returns a unit-or-less push toward each edge touched.
    /// </summary>
    private bool IsPointerCloseToScreenEdge(out Vector2 edgeDirection)
    {
        edgeDirection = new Vector2();
        Vector2 pointerAreaPosition;
        if (device == InputDeviceType.Mouse)
        {
            pointerAreaPosition.x = pointerPosition.x / Screen.width;
            pointerAreaPosition.y = pointerPosition.y / Screen.height;
        }
        else
        {
            // With no virtual cursor, non-mouse devices get no edge scrolling.
            if (VirtualCursor.Instance == null)
                return false;
            Vector3 cursorPosition = VirtualCursor.Instance.PointerPosition;
            pointerAreaPosition.x = cursorPosition.x / Screen.width;
            pointerAreaPosition.y = cursorPosition.y / Screen.height;
        }
        
        if (pointerAreaPosition.x < pointerEdgeArea)
            edgeDirection.x = -1f;
        else if (pointerAreaPosition.x > 1f - pointerEdgeArea)
            edgeDirection.x = 1f;
        
        if (pointerAreaPosition.y < pointerEdgeArea)
            edgeDirection.y = -1f;
        else if (pointerAreaPosition.y > 1f - pointerEdgeArea)
            edgeDirection.y = 1f;

        // A corner yields (1,1); clamping to length 1 stops diagonal scrolling from being about
        // 41% faster.
        edgeDirection = Vector3.ClampMagnitude(edgeDirection, 1f);
        if (edgeDirection != new Vector2())
            return true;

        return false;
    }

    private void OnRightStickMove(Vector2 value)
    {
        rightStickValue = value;
    }

    private void OnPointerMove(Vector2 value)
    {
        // Reads the mouse directly, ignoring the action value, and converts the movement into a
        // world delta in the rig's local axes.
        pointerPosition = Input.mousePosition;
        pointerMoveDelta = (camera.ScreenToWorldPoint(pointerPosition) - camera.ScreenToWorldPoint(lastPointerPosition));
        pointerMoveDelta = transform.InverseTransformDirection(pointerMoveDelta);
        lastPointerPosition = pointerPosition;
        
        if(cameraActions.IsDragButtonHeld)
        {
            ClearFollowTarget();
            // Moves opposite the pointer so the ground appears to stay under the cursor.
            Move(-pointerMoveDelta * paralaxSpeedOffset);
        }
    }
    
    private void OnMouseWheelMove(float value)
    {
        // Scales wheel values into index steps: 0.05 rounds to 1, so scrolling up lowers the index
        // and zooms in.
        value *= 20f;
        
        if (!canZoom || !canControl) 
            return;
        
        int step = Mathf.RoundToInt(value);
        
        sizeIndex = Mathf.Clamp(sizeIndex - step, 0, cameraSizes.Count - 1);

        targetCameraSize = cameraSizes[sizeIndex];
    }
    
    private void OnRightStickPress()
    {
        if (!canZoom) 
            return;
               
        // Cycles through the zoom levels, wrapping from the last back to the first.
        sizeIndex = (sizeIndex + 1) % cameraSizes.Count;
        targetCameraSize = cameraSizes[sizeIndex];
    }

    private void OnResolutionChanged()
    {
        // Re-clamps against the new aspect; passing true also drops any follow target.
        Move(Vector3.zero, true);
        isWide = camera.aspect > 2f;
    }

    /// <summary>
    /// Coroutine that smooths position toward a local point until they are equal, sharing
    /// cameraVelocity with LateUpdate.
    /// </summary>
    public IEnumerator LookRoutine(Vector3 targetLocalPosition, float smoothingTime)
    {
        while (position != targetLocalPosition)
        {
            position = Vector3.SmoothDamp(position, targetLocalPosition, ref cameraVelocity, smoothingTime);
            transform.position = originPos + transform.rotation * position;
            yield return null;
        }
    }

    /// <summary>
    /// Builds a fallback rig: a controller object with an orthographic child camera carrying both
    /// raycasters and CameraShake.
    /// </summary>
    private static void CreateCameraInstance()
    {
        Instance = new GameObject(nameof(CameraController), typeof(CameraController)).GetComponent<CameraController>();
        instance.camera = new GameObject("GameCamera", typeof(Camera), typeof(PhysicsRaycaster), typeof(CameraShake), typeof(Physics2DRaycaster)).GetComponent<Camera>();
        instance.camera.backgroundColor = Color.black;
        instance.Camera.orthographic = true;
        instance.Camera.orthographicSize = 5f;
        instance.camera.transform.SetParent(instance.transform.transform, false);
        instance.physicsRaycaster = instance.camera.GetComponent<PhysicsRaycaster>();
        instance.physics2DRaycaster = instance.camera.GetComponent<Physics2DRaycaster>();
        instance.physicsRaycaster.eventMask = Layers.TileMask;
        instance.physics2DRaycaster.eventMask = Layers.DefaultMask;
    }

    /// <summary>
    /// Editor hook that refreshes camera and raycaster references from this object and its
    /// children.
    /// </summary>
    private void OnValidate()
    {
        physicsRaycaster = GetComponent<PhysicsRaycaster>();
        physics2DRaycaster = GetComponent<Physics2DRaycaster>();
        camera = GetComponentInChildren<Camera>();
    }
}
