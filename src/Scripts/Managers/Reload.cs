/*
 * Removes any existing GameManager singleton object, then loads the scene named in sceneName
 * asynchronously, filling loadingImage with the load progress while loadingCanvas is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Reload : MonoBehaviour
{
    public Object mainMenuScene;
    [SerializeField] string sceneName;
    [SerializeField] Image loadingImage;
    [SerializeField] CanvasGroup loadingCanvas;

    void Awake()
    {
        if (Singleton<GameManager>.Instance)
        {
            // DestroyImmediate removes the object within Awake, before Start begins loading.
            DestroyImmediate(Singleton<GameManager>.Instance.gameObject);
        }

        loadingCanvas.SetVisibile(false);
    }

    IEnumerator Start()
    {
        loadingImage.fillAmount = 0;
        loadingCanvas.SetVisibile(true);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncLoad.isDone)
        {
            loadingImage.fillAmount = asyncLoad.progress;
            yield return null;
        }

        loadingCanvas.SetVisibile(false);
    }

	void OnValidate()
	{
        if (mainMenuScene)
        {
            // The scene asset's name is copied here in the editor, and that name is what gets
            // loaded at runtime.
            sceneName = mainMenuScene.name;
        }
    }
}
