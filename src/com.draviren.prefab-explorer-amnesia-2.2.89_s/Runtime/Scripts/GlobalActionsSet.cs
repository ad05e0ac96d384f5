/*
 * Declares every global action and composes some of them into axes. Pause, skip, enlarge-text,
 * face-button and d-pad actions are plain buttons. The two bumpers form one axis. Each stick's
 * four direction actions form a two-axis action, while four more single actions read whole stick
 * axes directly. GlobalActionsListener adds all bindings after constructing the set.
 */
using InControl;

public class GlobalActionsSet : PlayerActionSet
{
	public PlayerAction pauseNOT;
	public PlayerAction dpadWestButton;
	public PlayerAction dpadEastButton;
	public PlayerAction dpadNorthButton;
	public PlayerAction dpadSouthButton;
	public PlayerAction gamepadWestButton;
	public PlayerAction gamepadEastButton;
	public PlayerAction gamepadNorthButton;
	public PlayerAction gamepadSouthButton;
	public PlayerAction enlargeText;
	public PlayerAction skipDialogue;
	public PlayerAction skipAction;
	public PlayerAction leftBumper;
	public PlayerAction rightBumper;
	public PlayerAction leftStickXLeft;
	public PlayerAction leftStickXRight;
	public PlayerAction leftStickYUp;
	public PlayerAction leftStickYDown;
	public PlayerAction rightStickXLeft;
	public PlayerAction rightStickXRight;
	public PlayerAction rightStickYUp;
	public PlayerAction rightStickYDown;
	/// <summary>
	/// These four actions are bound in GlobalActionsListener to the full stick axes (LeftStickX,
	/// LeftStickY and so on), not built from the per-direction actions above.
	/// </summary>
	public PlayerAction leftStickVertical;
	public PlayerAction leftStickHorizontal;
	public PlayerAction rightStickVertical;
	public PlayerAction rightStickHorizontal;
	public PlayerOneAxisAction bumperAction;
	public PlayerTwoAxisAction leftStickAction;
	public PlayerTwoAxisAction rightStickAction;

	public GlobalActionsSet()
	{
		// Each action is created under its own name within this set.
		pauseNOT = CreatePlayerAction("PauseNOT");
		enlargeText = CreatePlayerAction("EnlargeText");
		skipDialogue = CreatePlayerAction("SkipDialogue");
		skipAction = CreatePlayerAction("SkipAction");
		gamepadWestButton = CreatePlayerAction("GamepadWestButton");
		gamepadEastButton = CreatePlayerAction("GamepadEastButton");
		gamepadNorthButton = CreatePlayerAction("GamepadNorthButton");
		gamepadSouthButton = CreatePlayerAction("GamepadSouthButton");
		dpadWestButton = CreatePlayerAction("DPadWestButton");
		dpadEastButton = CreatePlayerAction("DPadEastButton");
		dpadNorthButton = CreatePlayerAction("DPadNorthButton");
		dpadSouthButton = CreatePlayerAction("DPadSouthButton");
		leftBumper = CreatePlayerAction("LeftBumper");
		rightBumper = CreatePlayerAction("RightBumper");
		// leftBumper is the negative side and rightBumper the positive side, so the listener's
		// bumper callback receives a negative value for left and a positive value for right.
		bumperAction = CreateOneAxisPlayerAction(leftBumper, rightBumper);
		leftStickXLeft = CreatePlayerAction("LeftStickXLeft");
		leftStickXRight = CreatePlayerAction("LeftStickXRight");
		leftStickYUp = CreatePlayerAction("LeftStickYUp");
		leftStickYDown = CreatePlayerAction("LeftStickYDown");
		rightStickXLeft = CreatePlayerAction("RightStickXLeft");
		rightStickXRight = CreatePlayerAction("RightStickXRight");
		rightStickYUp = CreatePlayerAction("RightStickYUp");
		rightStickYDown = CreatePlayerAction("RightStickYDown");
		leftStickVertical = CreatePlayerAction("LeftStickVertical");
		leftStickHorizontal = CreatePlayerAction("LeftStickHorizontal");
		rightStickVertical = CreatePlayerAction("RightStickVertical");
		rightStickHorizontal = CreatePlayerAction("RightStickHorizontal");
		// Arguments run negative X, positive X, negative Y, positive Y, so up gives a positive Y
		// on both sticks.
		leftStickAction = CreateTwoAxisPlayerAction(leftStickXLeft, leftStickXRight, leftStickYDown, leftStickYUp);
		rightStickAction = CreateTwoAxisPlayerAction(rightStickXLeft, rightStickXRight, rightStickYDown, rightStickYUp);
	}
}
