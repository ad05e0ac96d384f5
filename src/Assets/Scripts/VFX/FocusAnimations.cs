/*
 * Plays a per-character focus animation with its sound and an aura flash in the team attack
 * colour, raising OnAnimationStart before and OnAnimationEnd after. Both Play overloads are
 * coroutines, so they must be run with StartCoroutine; the second also calls OnComplete after
 * OnAnimationEnd. The animator's object is active only while its clip plays.
 */
using System;
using System.Collections;
using UnityEngine;

public class FocusAnimations : MonoBehaviour {
  public static FocusAnimations Instance;

  [SerializeField]
  private Animator[] animators;

  [SerializeField]
  private AudioClip[] clips;

  public Action OnAnimationStart;
  public Action OnAnimationEnd;

  private const string playTriggerName = "Play";

  void Awake() {
    Instance = this;

  }

  public IEnumerator Play(Unit unit) {
    OnAnimationStart?.Invoke();

    var anim = GetAnimatorForUnit(unit);
    anim.gameObject.SetActive(true);
    
    Singleton<AuraLights>.Instance.FlashColor(unit.teamAttackColor);
    yield return anim.WaitForCurrentAnimToFinish();
    anim.gameObject.SetActive(false);

    OnAnimationEnd?.Invoke();
  }

  public IEnumerator Play(Unit unit, Action OnComplete) {
    OnAnimationStart?.Invoke();

    var anim = GetAnimatorForUnit(unit);
    anim.gameObject.SetActive(true);
    
    Singleton<AuraLights>.Instance.FlashColor(unit.teamAttackColor);
    yield return anim.WaitForCurrentAnimToFinish();
    anim.gameObject.SetActive(false);

    OnAnimationEnd?.Invoke();
    OnComplete?.Invoke();
  }

  private Animator GetAnimatorForUnit(Unit unit) {
    // Also plays that character's clip as a side effect; an unknown identifier falls back to the
    // first animator with no sound.
    switch (unit.identifier) {
      case "Aurora": AudioManager.PlayClip(clips[0]); return animators[0];
      case "Brigandine": AudioManager.PlayClip(clips[1]); return animators[1];
      case "Fren": AudioManager.PlayClip(clips[2]); return animators[2];
      case "Hellaron": AudioManager.PlayClip(clips[3]); return animators[3];
      default: return animators[0];
    }
  }

  private void OnValidate() {
    name = GetType().Name;

    // Fills the animators only when the array is null, including inactive children.
    if(animators == null) {
      animators = GetComponentsInChildren<Animator>(true);
    }
  }
}
