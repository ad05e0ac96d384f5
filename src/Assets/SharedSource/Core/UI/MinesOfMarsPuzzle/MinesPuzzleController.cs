/*
 * Runs a rune-rotation puzzle. Start hides the rays, glows and canvas groups and locks the rune
 * buttons. StartPuzzle unlocks them, announces the puzzle game state, subscribes to input-device
 * changes and evaluates the rays once. Each UpdateRays call lights a ray only when both of its
 * linked rune ways are open, and turns on a colour glow only when every ray in that colour's list
 * is lit. Once every ray's lit state matches its required flag, it calls EndPuzzle, which locks
 * input, withdraws the state and handler, and fires the continue scene event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MinesPuzzleController : MonoBehaviour
{
    [SerializeField]
    private List<Rune> runes = new List<Rune>();
    [SerializeField]
    private List<RayData> rays = new List<RayData>();

    /// <summary>
    /// UpdateRays reads these colour lists only to decide their glow. It never toggles them, so a
    /// ray missing from rays keeps its current active state, and an empty list leaves its glow on.
    /// </summary>
    [SerializeField]
    private List<RayData> redRays = new List<RayData>();
    [SerializeField]
    private List<RayData> blueRays = new List<RayData>();
    [SerializeField]
    private List<RayData> yellowRays = new List<RayData>();
    [SerializeField]
    private GameObject amulets;
    [SerializeField]
    private GameObject puzzleStartedSFX;

    [SerializeField]
    private Image redGlow;
    [SerializeField]
    private Image blueGlow;
    [SerializeField]
    private Image yellowGlow;

    [SerializeField]
    private GameObject skipButton;

    [SerializeField]
    private SceneEvent continueSceneEvent;
    [SerializeField]
    private ParticleSystem pSystem;

    private void Start()
    {
        redGlow.enabled = false;
        blueGlow.enabled = false;
        yellowGlow.enabled = false;

        foreach (RayData rayData in rays)
        {
            rayData.gameObject.SetActive(false);
        }
        foreach (Rune runeData in runes)
        {
            runeData.rotateButton.interactable = false;
        }
        foreach (RayData rayData in rays)
        {
            rayData.gameObject.SetActive(false);
        }

        // Passing true also finds groups under inactive children, so every group starts invisible
        // and unclickable.
        var canvasGroups = GetComponentsInChildren<CanvasGroup>(true);
        for (var i = 0; i < canvasGroups.Length; i++)
        {
            canvasGroups[i].alpha = 0;
            canvasGroups[i].interactable = false;
            canvasGroups[i].blocksRaycasts = false;
        }

        if (skipButton)
            skipButton.SetActive(false);
    }

    /// <summary>
    /// Withdraws the puzzle state if the object is disabled mid-puzzle; after EndPuzzle this is a
    /// second removal broadcast.
    /// </summary>
    private void OnDisable()
    {
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Puzzle);
    }

    private void OnDestroy()
    {
        // Unsubscribes here too, in case EndPuzzle never ran.
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
    }

    public void StartPuzzle()
    {
        // Only groups under active children are found, and only interactivity and raycast blocking
        // are restored.
        var canvasGroups = GetComponentsInChildren<CanvasGroup>();
        for (var i = 0; i < canvasGroups.Length; i++)
        {
            canvasGroups[i].interactable = true;
            canvasGroups[i].blocksRaycasts = true;
        }

        foreach (Rune runeData in runes)
        {
            runeData.rotateButton.interactable = true;
        }

        if(skipButton)
        {
            if (Debug.isDebugBuild)
                skipButton.SetActive(true);
            else
                skipButton.SetActive(false);
        }

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Puzzle);
        AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
        // Selects the first rune right away, because the device-change handler reacts only to
        // later changes.
        if (InputManager.IsGamepad)
        {
            GamepadSelection();
        }

        amulets.SetActive(true);  
	    gameObject.SetActive(true);
        puzzleStartedSFX.SetActive(true);
        Singleton<AuraLights>.Instance.FlashColor(Color.yellow);
        UpdateRays();
    }

    public void EndPuzzle()
    {
        foreach (Rune runeData in runes)
        {
            runeData.rotateButton.interactable = false;
        }

        if (skipButton)
            skipButton.SetActive(false);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Puzzle);
        AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);

        pSystem.gameObject.SetActive(true);
        continueSceneEvent.Execute();
    }

    public void RotateCounterRunes(Rune rune, int dir)
    {
        var index = GetRuneIndex(rune);
        // C# % keeps the sign of the dividend, so the previous index adds Count. With 6 runes and
        // index 0, the next rune is 1 and the previous is ((-1 % 6) + 6) % 6 = 5. The clicked rune
        // itself is not turned here. With 2 runes, the single neighbour turns twice.
        runes[(index + 1) % runes.Count].RotateRune(dir);
        var nextIndex = (((index - 1) % runes.Count) + runes.Count) % runes.Count;
        runes[nextIndex].RotateRune(dir);

        Singleton<AuraLights>.Instance.FlashColor(Color.yellow);
    }

    public int GetRuneIndex(Rune rune)
    {
        return runes.IndexOf(rune);
    }

    public void UpdateRays()
    {
        // Stays true only if no ray's lit state differs from its required flag.
        bool finished = true;

        foreach (RayData rayData in rays)
        {
            // In each link, x is the index into runes and y is the way index passed to
            // GetAbsoluteWay.
            var rune0 = rayData.link0.x;
            var rune0W = rayData.link0.y;
            var rune1 = rayData.link1.x;
            var rune1W = rayData.link1.y;

            rayData.gameObject.SetActive(runes[rune0].GetAbsoluteWay(rune0W) && runes[rune1].GetAbsoluteWay(rune1W));

            if (rayData.gameObject.activeSelf != rayData.required)
                finished = false;
        }

        // Each glow starts on and is cleared by the first unlit ray in its colour list.
        redGlow.enabled = true;
        blueGlow.enabled = true;
        yellowGlow.enabled = true;

        foreach (RayData ray in redRays)
        {
            if (!ray.gameObject.activeSelf)
            {
                redGlow.enabled = false;
                break;
            }
        }
        foreach (RayData ray in blueRays)
        {
            if (!ray.gameObject.activeSelf)
            {
                blueGlow.enabled = false;
                break;
            }
        }
        foreach (RayData ray in yellowRays)
        {
            if (!ray.gameObject.activeSelf)
            {
                yellowGlow.enabled = false;
                break;
            }
        }
        // StartPuzzle calls this too, so an already-solved layout ends the puzzle immediately.
        if (finished)
        {
            EndPuzzle();
        }
    }

    private void OnInputDeviceChanged(InputDeviceType args)
    {
        switch (args)
        {
            case InputDeviceType.Mouse:
                // Mouse clears the selection, the gamepad types select the first rune's button,
                // and any other device type leaves the selection as it is.
                GameManager.EventSystem.SetSelectedGameObject(null);
                break;
            case InputDeviceType.Xbox:
            case InputDeviceType.Playstation:
            case InputDeviceType.Joycon:
                GameManager.EventSystem.SetSelectedGameObject(runes[0].rotateButton.gameObject);
                break;
        }
    }

    private void GamepadSelection()
    {
        GameManager.EventSystem.SetSelectedGameObject(runes[0].rotateButton.gameObject);
	}
}
