/*
 * Declares the camera's InControl actions and combines them into axis controls. Each direction is
 * a separate named action; gamepadMove and mouseMove pair left/right with down/up, and zoom pairs
 * zoomOut with zoomIn. No bindings are added here: CameraActionsListener adds them after
 * constructing the set.
 */
using InControl;

public class CameraActionSet : PlayerActionSet
{
	public PlayerAction rightStickLeft;
	public PlayerAction rightStickRight;
	public PlayerAction rightStickUp;
	public PlayerAction rightStickDown;
	public PlayerAction mouseLeft;
	public PlayerAction mouseRight;
	public PlayerAction mouseUp;
	public PlayerAction mouseDown;
	public PlayerAction dragButtonHeld;
	public PlayerAction zoomIn;
	public PlayerAction zoomOut;
	public PlayerAction gamepadZoom;
	public OneAxisInputControl zoom;
	public TwoAxisInputControl mouseMove;
	public TwoAxisInputControl gamepadMove;

	public CameraActionSet()
	{
		rightStickLeft = CreatePlayerAction("RightStickLeft");
		rightStickRight = CreatePlayerAction("RightStickRight");
		rightStickUp = CreatePlayerAction("RightStickUp");
		rightStickDown = CreatePlayerAction("RightStickDown");
		// Arguments run negative X, positive X, negative Y, positive Y, so pushing the stick down
		// gives a negative Y and pushing it right gives a positive X.
		gamepadMove = CreateTwoAxisPlayerAction(rightStickLeft, rightStickRight, rightStickDown, rightStickUp);
		gamepadZoom = CreatePlayerAction("GamepadZoom");
		mouseLeft = CreatePlayerAction("MouseLeft");
		mouseRight = CreatePlayerAction("MouseRight");
		mouseUp = CreatePlayerAction("MouseUp");
		mouseDown = CreatePlayerAction("MouseDown");
		dragButtonHeld = CreatePlayerAction("DragButtonHeld");
		mouseMove = CreateTwoAxisPlayerAction(mouseLeft, mouseRight, mouseDown, mouseUp);
		zoomIn = CreatePlayerAction("ZoomIn");
		zoomOut = CreatePlayerAction("ZoomOut");
		// zoomOut is the negative side and zoomIn the positive side, so scrolling out yields a
		// value below zero and scrolling in a value above zero.
		zoom = CreateOneAxisPlayerAction(zoomOut, zoomIn);
	}
}
