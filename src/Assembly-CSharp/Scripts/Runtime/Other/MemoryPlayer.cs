/*
 * Plays a Memory as a timed series of localized lines in a single text element. PlayMemory sets
 * the Unpausable game state and starts the routine, and Continue runs the memory's completion
 * events and removes that state. canContinue is set true only in Awake, so Continue acts at most
 * once for this component.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemoryPlayer : MonoBehaviour {
	public static MemoryPlayer Instance;
	private bool canContinue;
	private Memory memory;
	[SerializeField] private TextMeshProUGUI text;

	private Color fadedColor = new Color(0.8f, 0.8f, 0.8f);

	private void Awake() {
		Instance = this;
		canContinue = true;
		// A duration of zero hides the text at once, before any memory plays.
		text.CrossFadeAlpha(0, 0.0f, true);
	}

	public void PlayMemory(Memory memory) {
		this.memory = memory;
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
		StartCoroutine(Routine());
	}

	private IEnumerator Routine() {
		// Timing: a 3 s lead-in, then for each line a 0.5 s fade-in, a 3 s hold, a 1 s fade-out
		// and a two-second gap.
		yield return new WaitForSeconds(3.0f);
		foreach (Memory.MemoryLine line in memory.memoryLines) {
			text.text = line.identifier.Localized();
			// Lines marked isAurora show in white, and all others show in light grey.
			text.color = line.isAurora ? Color.white : fadedColor;
			text.CrossFadeAlpha(1.0f, 0.5f, false);
			yield return new WaitForSeconds(3.0f);
			text.CrossFadeAlpha(0.0f, 1.0f, false);
			yield return YieldReturns.twoSeconds;
		}
		Continue();
	}

	public void Continue() {
		if (!canContinue) {
			return;
		}
		canContinue = false;
		memory.onCompleteEvents.Execute();
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
	}
}
