/*
 * Screen that marks the game as in the MainMenu state for its lifetime, plays a timed intro that
 * fades in the text and then the canvas, and only then accepts input. Continue loads sceneName
 * through SceneController once. The gamepad north and west buttons are subscribed when the screen
 * is shown and open confirmation popups that launch external pages.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ToBeContinuedScene : ScreenBase
{
    public string sceneName;
    public Object sceneObject;
    bool canContinue;
    bool animatingIntro;

    [SerializeField] Graphic textGraphic;
    [SerializeField] CanvasGroup canvasGroup;

    GlobalActionsListener globalActions;

	protected override void AwakeInitialization()
	{
		base.AwakeInitialization();

        globalActions = GlobalActionsListener.Instance;

        // SaveManager reads this state, so a load started while it is set skips the in-game
        // confirmation.
        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.MainMenu);
        textGraphic.canvasRenderer.SetAlpha(0.0f);
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

	IEnumerator Start()
    {
        animatingIntro = true;

        yield return YieldReturns.oneSecond;

        textGraphic.CrossFadeAlpha(1, 1, true);
        // The text fades in over one second, then the screen holds for six seconds before the
        // canvas fades in.
        yield return new WaitForSeconds(6);

        yield return canvasGroup.FadeIn(1);
        canvasGroup.blocksRaycasts = true;
        canContinue = true;

        animatingIntro = false;

        Show();
    }

    public override void Show()
    {
        base.Show();
        // Removing before adding keeps a single subscription each, even when Show runs more than
        // once.
        globalActions.OnGamepadNorthButtonPressed -= DiscordButton;
        globalActions.OnGamepadWestButtonPressed -= WishlistButton;

        globalActions.OnGamepadNorthButtonPressed += DiscordButton;
        globalActions.OnGamepadWestButtonPressed += WishlistButton;
    }

    public override void Select()
    {
        // Selection is ignored until Start finishes the intro.
        if(animatingIntro)
        {
            return;
        }

        base.Select();
    }

    protected override void OnDestroy()
    {
        globalActions.OnGamepadNorthButtonPressed -= DiscordButton;
        globalActions.OnGamepadWestButtonPressed -= WishlistButton;

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.MainMenu);

		base.OnDestroy();
	}

    public void ContinueButton()
    {
        if (!canContinue)
        {
            return;
        }

        // Cleared first so repeated presses start only one scene load.
        canContinue = false;

        SceneController.Instance.FadeAndLoadScene(sceneName);
    }

    public void DiscordButton()
    {
        MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("DEMO/OPENINBROWSERMESSAGE"), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(), () =>
        {
            Application.OpenURL("https://community.example/invite/studio-community");
        });
    }

    public void WishlistButton()
    {
        MessagePopup.Instance.ShowConfirmationMessage(LocalizationManager.GetString("DEMO/OPENINBROWSERMESSAGE"), DCString.ConfirmKey.Localized(), DCString.CancelKey.Localized(), () =>
        {
            Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID?utm_source=prologue&utm_campaign=prologue&utm_medium=steam");
        });
    }

	void OnValidate()
	{
		if ( sceneObject )
		{
			// The scene asset's name is copied into sceneName in the editor.
			sceneName = sceneObject.name;
		}
	}
}
