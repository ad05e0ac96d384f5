/*
 * Runs every scene change as one coroutine: fade the screen out, swap through a transition scene
 * while the old scene and unused assets are freed, load the target with a progress bar, then fade
 * back in. Callers pick an overload to attach one-shot callbacks, while the persistent callbacks
 * stay across transitions. The SceneTransition game state is added and removed around the whole
 * sequence, with WillChangeScene and SceneChanged broadcast around the swap. Starting a new
 * transition stops any one in progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneController : MonoBehaviour
{
    public string activeScene;

    const string transitionScene = "SCN_Transition"; //name of scene that handles transitions.

    public System.Action OnSceneLoaded;

    public System.Action OnTransitionComplete;

    public System.Action OnTransitionStartPersistent;

    public System.Action OnTransitionCompletePersistent;

    public float activeFadeTime = 0.5f;
    const float defaultFadeTime = 0.5f;

    /// <summary>
    /// The first instance to wake becomes the singleton; later ones don't replace it.
    /// </summary>
    static SceneController m_Instance;
    public static SceneController Instance { get { return m_Instance; } }
    [SerializeField] AudioClip fairyTeleportClip;
    [SerializeField] ScreenFader screenFader;
    [SerializeField] GameObject fairyTeleport;
    [SerializeField] Image loadingImage;
    [SerializeField] CanvasGroup loadingCanvas;

    void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
        }

        fairyTeleport.SetActive(false);

        activeFadeTime = defaultFadeTime;
        loadingCanvas.SetVisibile(false);
    }


    public void FadeAndLoadScene(string sceneName, bool isFairy = false, float fadeTime = 0.5f)
    {
        activeFadeTime = fadeTime;

        // Clears both one-shot callbacks so ones from an earlier call can't fire after this
        // transition.
        OnSceneLoaded = null;
        OnTransitionComplete = null;

        // Cancels any running transition so two routines never drive the fader at once.
        StopAllCoroutines();
        StartCoroutine(FadeAndLoadRoutine(sceneName, isFairy));
    }

    public void FadeAndLoadScene(string sceneName, System.Action OnSceneLoadedAction, bool isFairy = false, float fadeTime = 0.5f)
    {
        activeFadeTime = fadeTime;

        OnSceneLoaded = OnSceneLoadedAction;
        OnTransitionComplete = null;

        StopAllCoroutines();
        StartCoroutine(FadeAndLoadRoutine(sceneName, isFairy));
    }

    public void FadeAndLoadScene(string sceneName, System.Action OnSceneLoadedAction, System.Action OnTransitionCompleteAction, bool isFairy = false, float fadeTime = 0.5f)
    {
        // Unlike the other overloads, a fadeTime of 0 falls back to the 0.5 default here instead
        // of giving an instant fade.
        if(fadeTime == 0)
        {
            activeFadeTime = defaultFadeTime;
        }
        else
        {
            activeFadeTime = fadeTime;
        }
        
        OnSceneLoaded = OnSceneLoadedAction;
        OnTransitionComplete = OnTransitionCompleteAction;

        StopAllCoroutines();
        StartCoroutine(FadeAndLoadRoutine(sceneName, isFairy));
    }

    IEnumerator FadeAndLoadRoutine(string sceneName, bool waitForFairy)
    {
        activeScene = sceneName;

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.SceneTransition);

        if (waitForFairy)
        {
            AudioManager.PlayClip(fairyTeleportClip);

            screenFader.SetColor(Color.white);
            // With the fairy option, the screen fades to white after the 2.75 second particle
            // wait; the colour is reset to black once the new scene has faded in.
            yield return PlayFairyParticle();
        }

        OnTransitionStartPersistent?.Invoke();

        yield return screenFader.FadeToAlpha(1,activeFadeTime);

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.WillChangeScene);

        // The old scene's name is read before the transition scene is loaded, since that load
        // changes which scene is active.
        string activeSceneName = SceneManager.GetActiveScene().name;

        //First, load the transition scene.
        SceneManager.LoadScene(transitionScene);
        //Then, we unload the whole hierarchy of the scene hold the Controller script on it's RootGameObject.
        yield return SceneManager.UnloadSceneAsync(activeSceneName);
        yield return null;

		//Free up data no longer needed.
		yield return Resources.UnloadUnusedAssets();
		yield return null;
		// Garbage is collected after assets are unloaded, between the two scenes, while the screen
		// is fully faded.
		System.GC.Collect();
		yield return null;

        //Wait until we complete this process before loading the new scene.
		yield return LoadScene(sceneName);
		yield return null;

        AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.SceneChanged);
        OnSceneLoaded?.Invoke();

        fairyTeleport.SetActive(false);

        //Fade back into the new scene.
        yield return screenFader.FadeToAlpha(0,activeFadeTime);
        screenFader.SetColor(Color.black);

		if ( SceneEnterAnimation.Instance )
		{
			yield return SceneEnterAnimation.Instance.Play();
		}

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.SceneTransition);

        // The persistent listener runs before the one-shot completion callback.
        OnTransitionCompletePersistent?.Invoke();
        OnTransitionComplete?.Invoke();
    }

	IEnumerator LoadScene(string sceneName)
	{
        loadingImage.fillAmount = 0;
        loadingCanvas.SetVisibile(true);

        // loadingImage is filled with the load's progress each frame until the load finishes.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncLoad.isDone)
        {
            loadingImage.fillAmount = asyncLoad.progress;
            yield return null;
        }

        loadingCanvas.SetVisibile(false);
    }

    IEnumerator PlayFairyParticle()
    {
        fairyTeleport.SetActive(true);

        yield return new WaitForSeconds(2.75f);
    }
}
