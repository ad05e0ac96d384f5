/// <summary>
/// Game states from 0; Exploration aliases None, so both equal 0.
/// </summary>
public enum GameState
{
	None,
	MainMenu,
	Screen,
	Battle,
	Cinematic,
	Animation,
	Dialogue,
	Lockpick,
	SceneTransition,
	Puzzle,
	Shop,
	Pause,
	Options,
	Popup,
	Unpausable,
	CameraDisabled,
	Exploration = None
}
