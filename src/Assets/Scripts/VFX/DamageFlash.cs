/*
 * Flashes a full-screen white image and an aura light when Flash is called, through a static
 * Instance that Awake must have set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DamageFlash : MonoBehaviour {
  private static DamageFlash Instance;
  public static Image image;

  public AudioClip audioClip;

  void Awake() {
    Instance = this;
    image = GetComponent<Image>();
    image.color = Color.white;
    // Hidden by alpha rather than disabling the image, so FlashRoutine only has to toggle alpha.
    image.canvasRenderer.SetAlpha(0);
  }

  public static void Flash() {
    Singleton<AuraLights>.Instance.FlashColor(Color.white);
    Instance.StartCoroutine(Instance.FlashRoutine());
  }

  private IEnumerator FlashRoutine() {
    AudioManager.PlayClip(audioClip);
    image.canvasRenderer.SetAlpha(1);
    // Real-time wait, so the flash lasts 0.025 s even when Time.timeScale is 0.
    yield return new WaitForSecondsRealtime(0.025f);
    image.canvasRenderer.SetAlpha(0);
  }
}
