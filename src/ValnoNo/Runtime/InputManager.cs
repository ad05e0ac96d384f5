/*
 * Decides whether the game is driven by mouse or gamepad and keeps UI input, cursors and button
 * icons in line with that choice. Every quarter second it polls InControl devices and switches to
 * gamepad mode on the first real input from a supported device. Off console, a large mouse
 * movement switches back to mouse mode. Each switch is broadcast as InputDeviceTypeChanged, and
 * the game state tracked from GameStateChanged decides whether the virtual cursor or the UI input
 * module is used.
 */
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using pan;

public class InputManager : MonoBehaviour
{
	public enum PlatformMode
	{
		None,
		Mouse,
		Touch,
		GamePad
	}

	private static InputManager m_Instance;

	private float interval;

	private Vector2 lastMousePos;

	public InputDeviceType deviceType = InputDeviceType.None;

	private bool gamepadDetected;

	private GameState gameState;

	private InControlInputModule incontrolInputModule;

	[SerializeField]
	private GamepadSpriteMap activeSpriteMap;

	[SerializeField]
	private GamepadSpriteMap xboxSpriteMap;

	[SerializeField]
	private GamepadSpriteMap playstationSpriteMap;

	[SerializeField]
	private GamepadSpriteMap switchSpriteMap;

	public static PlatformMode platformMode;

	/// <summary>
	/// Falls back to searching the scene when no instance has registered yet.
	/// </summary>
	public static InputManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = Object.FindObjectOfType<InputManager>();
			}
			return m_Instance;
		}
		set
		{
			m_Instance = value;
		}
	}

	public GamepadSpriteMap ActiveGamepadSpriteMap => activeSpriteMap;

	/// <summary>
	/// Any device type other than Mouse or None counts as gamepad.
	/// </summary>
	public static bool IsGamepad
	{
		get
		{
			if (Instance.deviceType != InputDeviceType.Mouse)
			{
				return Instance.deviceType != InputDeviceType.None;
			}
			return false;
		}
	}

    /// <summary>
    /// Once a gamepad has been seen, the result stays true without checking devices until
    /// gamepadDetected is cleared by a console disconnect or on destroy. Without an instance it
    /// returns false.
    /// </summary>
    internal static bool IsGamepadConnected()
    {
        if (Instance && !Instance.gamepadDetected)
        {
            if (InControl.InputManager.ActiveDevice != null
                && InControl.InputManager.ActiveDevice.IsActive)
            {
                Instance.gamepadDetected = true;
                return true;
            }

            return false;
        }

        else if (!Instance)
        {
            return false;
        }

        return true;
    }
    private void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Object.DestroyImmediate(base.gameObject);
			return;
		}
		m_Instance = this;
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		InControl.InputManager.OnDeviceAttached += delegate(InputDevice inputDevice)
		{
			GamepadWasConnected();
		};
		InControl.InputManager.OnDeviceDetached += delegate(InputDevice inputDevice)
		{
			GamepadWasDisconnected();
		};
		if (!PlatformManager.IsConsole())
		{
			lastMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
	}

	private void Start()
    {
        EnableUIInput();

        // Starts in mouse mode. On console, EnableGamepadMode switches straight to the default
        // Xbox icons and broadcasts the type itself, so only the mouse path broadcasts here.
        deviceType = InputDeviceType.Mouse;
        platformMode = PlatformMode.Mouse;
        if (PlatformManager.IsConsole())
        {
            EnableGamepadMode();
        }
        else
        {
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.InputDeviceTypeChanged, deviceType);
        }
    }

    private void Update()
	{
		// Unscaled time keeps the polling running while the game is paused with timeScale 0.
		interval -= Time.unscaledDeltaTime;
		if (interval < 0f)
		{
			interval = 0.25f;
			CheckForGamepad();
		}
		// lastMousePos is refreshed every frame, so this compares one frame's movement. A 40-pixel
		// jump in one frame returns to mouse mode, while a drift of 10 pixels per frame never
		// does.
		if (IsGamepad && !PlatformManager.IsConsole() && (new Vector2(Input.mousePosition.x, Input.mousePosition.y) - lastMousePos).magnitude > 32f)
		{
			EnableMouseMode();
		}
		lastMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	private void GamepadWasConnected()
	{
		Debug.Log("Gamepad was Connected.");
	}

	private void GamepadWasDisconnected()
	{
        Debug.Log("Gamepad was Disconnected.");
        // On console, losing the active device clears the cached detection so IsGamepadConnected
        // looks again.
        if (PlatformManager.IsConsole() && (InControl.InputManager.ActiveDevice == null || !InControl.InputManager.ActiveDevice.IsAttached))
        {
            if (gamepadDetected)
            {
                gamepadDetected = false;
            }
        }
        if (!IsGamepad)
		{
			return;
		}
		// Falls back to mouse when there is no active device, or, off console, when the active
		// device is detached. A console keeps gamepad mode even with a detached device.
		if (InControl.InputManager.ActiveDevice == null || (!InControl.InputManager.ActiveDevice.IsAttached && !PlatformManager.IsConsole()))
		{
			EnableMouseMode();
        }
	}

	public static bool IsGamepadOn()
	{
		return platformMode == PlatformMode.GamePad;
	}

	public void CheckForGamepad()
    {
        if (IsGamepadOn())
        {
            return;
        }
        {
            foreach (InputDevice device in InControl.InputManager.Devices)
            {
                // Only an active, attached device of a supported style that is actually being used
                // switches modes; a pad that is merely plugged in does not.
                if (device.IsActive && device.IsAttached && CheckIfDeviceTypeIsValid(device.DeviceStyle) && ((device.AnyButton.IsPressed || device.LeftStick.Value != Vector2.zero) || device.RightStick || device.DPadX.Value != 0f || device.DPadY.Value != 0f))
                {
                    EnableGamepadMode(device);
                    break;
                }
            }
        }
            
    }

	public InControlInputModule GetIncontrolInputModule()
	{
		if (!incontrolInputModule)
		{
			incontrolInputModule = GetComponent<InControlInputModule>();
		}
		return incontrolInputModule;
	}

	private bool CheckIfDeviceTypeIsValid(InputDeviceStyle style)
	{
		switch (style)
		{
		case InputDeviceStyle.Unknown:
		case InputDeviceStyle.PlayStationMove:
		case InputDeviceStyle.Vive:
		case InputDeviceStyle.Oculus:
			return false;
		default:
			return true;
		}
	}

	private void EnableMouseMode()
	{
		// Does nothing when already in mouse mode, so repeated calls from Update don't
		// rebroadcast.
		if (platformMode != PlatformMode.Mouse)
		{
			Debug.Log("-=Enable Mouse Mode!=-");
			Cursor.visible = true;
			deviceType = InputDeviceType.Mouse;
			platformMode = PlatformMode.Mouse;
			incontrolInputModule.allowMouseInput = true;
			incontrolInputModule.focusOnMouseHover = true;
			EnableUIInput();
			AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.InputDeviceTypeChanged, deviceType);
		}
	}

	/// <summary>
	/// There is no early return here, so each call rebroadcasts and reapplies the cursor or
	/// selection for the current state. With no device given, Xbox is assumed.
	/// </summary>
	private void EnableGamepadMode(InputDevice newDevice = null)
    {
		platformMode = PlatformMode.GamePad;
		incontrolInputModule.allowMouseInput = false;
		incontrolInputModule.focusOnMouseHover = false;
		if (newDevice == null)
		{
			deviceType = InputDeviceType.Xbox;
			activeSpriteMap = xboxSpriteMap;
		}
		else
		{
			switch (newDevice.DeviceStyle)
			{
			case InputDeviceStyle.Xbox360:
			case InputDeviceStyle.XboxOne:
				deviceType = InputDeviceType.Xbox;
				activeSpriteMap = xboxSpriteMap;
				break;
			case InputDeviceStyle.PlayStation2:
			case InputDeviceStyle.PlayStation3:
			case InputDeviceStyle.PlayStation4:
				deviceType = InputDeviceType.Playstation;
				activeSpriteMap = playstationSpriteMap;
				break;
			case InputDeviceStyle.NintendoSwitch:
				deviceType = InputDeviceType.Joycon;
				activeSpriteMap = switchSpriteMap;
				break;
			default:
				deviceType = InputDeviceType.Xbox;
				activeSpriteMap = xboxSpriteMap;
				break;
			}
		}
		VirtualCursor.Instance.SnapToMouse();
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.InputDeviceTypeChanged, deviceType);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.GamepadSpriteMapChanged, activeSpriteMap);

        // In None and Puzzle states the virtual cursor takes over. In MainMenu and Screen states
        // the top screen is selected so navigation has a starting point.
        switch (gameState)
		{
		case GameState.None:
		case GameState.Puzzle:
			EnableVirtualCursor();
            break;

        case GameState.MainMenu:
        case GameState.Screen:
            ScreensManager.SelectTopScreen();
            break;
		}


		Cursor.visible = false;

    }

    /// <summary>
    /// The virtual cursor and the UI input module exclude each other: enabling the cursor disables
    /// the module, and EnableUIInput does the reverse.
    /// </summary>
    private void EnableVirtualCursor()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.EnableVirtualCursor);
        incontrolInputModule.enabled = false;
    }

    private void EnableUIInput()
    {
        if(incontrolInputModule==null)
        {
            incontrolInputModule = GetComponent<InControlInputModule>();
        }

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.DisableVirtualCursor);
		if (incontrolInputModule)
		{
            incontrolInputModule.enabled = true;
			incontrolInputModule.ActivateModule();
            incontrolInputModule.SendMessage("UpdateInputState", SendMessageOptions.DontRequireReceiver);
        }
		if (EventSystem.current)
		{
            EventSystem.current.SendMessage("ChangeEventModule", incontrolInputModule);
        }
	}

	/// <summary>
	/// EnableGamepadMode and EnableCursorAfterMasterLock read the stored state later. In None and
	/// Puzzle states a mouse user keeps the current setup, while every other state restores UI
	/// input.
	/// </summary>
	private void OnGameStateChanged(GameState state)
    {
        gameState = state;
        switch (state)
        {
        case GameState.None:
        case GameState.Puzzle:
            if (deviceType != InputDeviceType.Mouse)
            {
                EnableVirtualCursor();
            }
            
            break;
        default:
            EnableUIInput();
            break;
        }
        
    }

    /// <summary>
    /// Sets InControl's SuspendInBackground to the lock flag. Unlocking also restores the virtual
    /// cursor where the current state uses it.
    /// </summary>
    public static void LockControls(bool lockControls)
    {
        Debug.Log("LOCK-- " + lockControls);
        InControl.InputManager.SuspendInBackground = lockControls;
        if (!lockControls)
            Instance.EnableCursorAfterMasterLock();
    }

    public void EnableCursorAfterMasterLock()
    {
        // This broadcasts in None and Puzzle states regardless of the current device type.
        if (gameState == GameState.Puzzle || gameState == GameState.None)
            AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.EnableVirtualCursor);
    }

	private void OnDestroy()
	{
        PlatformHelper.FlagInputManagerDestruction();
        Instance.gamepadDetected = false;
        Instance = null;
		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
	}
}
