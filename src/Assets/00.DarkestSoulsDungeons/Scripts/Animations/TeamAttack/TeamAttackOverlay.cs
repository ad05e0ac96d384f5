/*
 * Plays the full-screen team attack cut-in. Play shows a two-, three- or four-unit portrait panel
 * with action lines and a sound while the game is marked unpausable. PlayTeamAttackMulti starts
 * Play without its end broadcast and waits out most of the overlay animation. It then moves the
 * target unit to the anchor inside the team world and runs a resource-loaded attack prefab whose
 * hit callbacks drive the target's animator. Finally it cleans up, restores the target and
 * broadcasts TeamAnimEnded itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TeamAttackOverlay : MonoBehaviour
{
	public static TeamAttackOverlay Instance;

	[SerializeField]
	private AudioClip audioClip2;

	[SerializeField]
	private AudioClip audioClip3;

	[SerializeField]
	private AudioClip audioClip4;

	[SerializeField]
	private GameObject duoAttack;

	[SerializeField]
	private GameObject trioAttack;

	[SerializeField]
	private GameObject quadAttack;

	[SerializeField]
	private GameObject actionLines;

	[SerializeField]
	private Animator actionLinesAnim;

	[SerializeField]
	private Image[] duoSprites;

	[SerializeField]
	private Image[] duoSpritesBG;

	[SerializeField]
	private Image[] trioSprites;

	[SerializeField]
	private Image[] trioSpritesBG;

	[SerializeField]
	private Image[] quadSprites;

	[SerializeField]
	private Image[] quadSpritesBG;

	[FormerlySerializedAs("teamWorldAnchor")]
	[SerializeField]
	private Transform anchor;

	[SerializeField]
	private GameObject teamWorld;

	/// <summary>
	/// Animator of the current target, held only while PlayTeamAttackMulti runs so the prefab's hit
	/// callbacks can reach it.
	/// </summary>
	private Animator targetAnim;

	private Animator overlayAnim;

	[SerializeField]
	private Gradient auraGradient;

	/// <summary>
	/// Trigger hashes are cached once; PlayLong starts the overlay and Play is fired near the end
	/// of the attack.
	/// </summary>
	private int hash_Play = Animator.StringToHash("Play");

	private int hash_PlayLong = Animator.StringToHash("PlayLong");

	private void Awake()
	{
		Instance = this;
		duoAttack.SetActive(false);
		trioAttack.SetActive(false);
		quadAttack.SetActive(false);
		actionLines.SetActive(false);
		teamWorld.SetActive(false);
		overlayAnim = GetComponent<Animator>();
	}

	/// <summary>
	/// anim is a Resources path to a prefab that must carry both a TeamAttackBehaviour and an
	/// Animator.
	/// </summary>
	public IEnumerator PlayTeamAttackMulti(List<Unit> units, Unit targetUnit, string anim)
	{
		Vector3 targetUnitGridPosition = targetUnit.transform.position;
		LookDirection targetUnitLookDirection = targetUnit.LookDirection;
		targetAnim = targetUnit.Anim;
		GameObject prefab = Resources.Load<GameObject>(anim);
		GameObject teamAttackObject = UnityEngine.Object.Instantiate(prefab, anchor);
		TeamAttackBehaviour teamAttackBehaviour = teamAttackObject.GetComponent<TeamAttackBehaviour>();
		Animator teamAttackAnimator = teamAttackObject.GetComponent<Animator>();
		// Hit events raised by the attack prefab are routed to the target's animator through these
		// two handlers.
		teamAttackBehaviour.OnTargetHit = (Action)Delegate.Combine(teamAttackBehaviour.OnTargetHit, new Action(PlayTargetHit));
		teamAttackBehaviour.OnTargetHitAndFreeze = (Action)Delegate.Combine(teamAttackBehaviour.OnTargetHitAndFreeze, new Action(PlayTargetHitAndFreeze));
		teamAttackObject.SetActive(false);
		teamAttackObject.transform.SetPositionAndRotation(anchor.position, anchor.rotation);
		overlayAnim.SetTriggerInstant(hash_PlayLong);
		StartCoroutine(Play(units, broadcastAnimEndEvent: false));
		// With an overlay state of 1.0 s, the aura animates over 0.9 s and the reveal below
		// happens at 0.85 s, just before the overlay ends.
		Singleton<AuraLights>.Instance.SetColorAnimation(auraGradient, overlayAnim.GetCurrentStateLength() - 0.1f);
		yield return new WaitForSeconds(overlayAnim.GetCurrentStateLength() - 0.15f);
		// The target is parked at the anchor facing left for the attack; its position and facing
		// were saved above and are restored afterwards.
		targetUnit.LookInDirection(LookDirection.Left);
		targetUnit.transform.position = anchor.position;
		teamWorld.SetActive(value: true);
		teamAttackObject.SetActive(value: true);
		// Runs alongside the wait below and fires the overlay's Play trigger 0.25 s before the
		// attack animation ends.
		StartCoroutine(DisableTeamWorld(teamAttackAnimator.GetCurrentStateLength()));
		yield return teamAttackAnimator.WaitForCurrentAnimToFinish();
		// Cleanup mirrors the setup: destroy the instance, hide the team world, put the target
		// back, then announce the end.
		targetAnim = null;
		UnityEngine.Object.Destroy(teamAttackObject);
		Resources.UnloadUnusedAssets();
		teamWorld.SetActive(value: false);
		targetUnit.LookInDirection(targetUnitLookDirection);
		targetUnit.transform.position = targetUnitGridPosition;
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.TeamAnimEnded);
	}

	private void PlayTargetHit()
	{
		targetAnim.SetTriggerInstant(DCHashes.Hit);
	}

	private void PlayTargetHitAndFreeze()
	{
		targetAnim.SetTriggerInstant(DCHashes.Hit);
	}

	/// <summary>
	/// units must hold at least one unit, since units[0] supplies the flash color; counts other
	/// than 2, 3 or 4 show no panel but still wait for the action lines.
	/// </summary>
	public IEnumerator Play(List<Unit> units, bool broadcastAnimEndEvent = true)
	{
		// Unpausable is added here and removed at the end, so the two broadcasts must stay paired.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.TeamAnimStarted);
		actionLines.SetActive(value: true);
		Singleton<AuraLights>.Instance.FlashColor(units[0].teamAttackColor);
		if (units.Count == 2)
		{
			duoAttack.SetActive(value: true);
			AudioManager.PlayClip(audioClip2);
			duoSprites[0].sprite = units[0].TeamAttackSprite;
			duoSprites[1].sprite = units[1].TeamAttackSprite;
			duoSpritesBG[0].color = units[0].teamAttackColor;
			duoSpritesBG[1].color = units[1].teamAttackColor;
			duoSprites[0].SetNativeSize();
			duoSprites[0].MatchSpritePivot();
			duoSprites[1].SetNativeSize();
			duoSprites[1].MatchSpritePivot();
		}
		if (units.Count == 3)
		{
			trioAttack.SetActive(value: true);
			AudioManager.PlayClip(audioClip3);
			trioSprites[0].sprite = units[0].TeamAttackSprite;
			trioSprites[1].sprite = units[1].TeamAttackSprite;
			trioSprites[2].sprite = units[2].TeamAttackSprite;
			trioSpritesBG[0].color = units[0].teamAttackColor;
			trioSpritesBG[1].color = units[1].teamAttackColor;
			trioSpritesBG[2].color = units[2].teamAttackColor;
			trioSprites[0].SetNativeSize();
			trioSprites[0].MatchSpritePivot();
			trioSprites[1].SetNativeSize();
			trioSprites[1].MatchSpritePivot();
			trioSprites[2].SetNativeSize();
			trioSprites[2].MatchSpritePivot();
		}
		if (units.Count == 4)
		{
			quadAttack.SetActive(value: true);
			AudioManager.PlayClip(audioClip4);
			quadSprites[0].sprite = units[0].TeamAttackSprite;
			quadSprites[1].sprite = units[1].TeamAttackSprite;
			quadSprites[2].sprite = units[2].TeamAttackSprite;
			quadSprites[3].sprite = units[3].TeamAttackSprite;
			quadSpritesBG[0].color = units[0].teamAttackColor;
			quadSpritesBG[1].color = units[1].teamAttackColor;
			quadSpritesBG[2].color = units[2].teamAttackColor;
			quadSpritesBG[3].color = units[3].teamAttackColor;
			quadSprites[0].SetNativeSize();
			quadSprites[0].MatchSpritePivot();
			quadSprites[1].SetNativeSize();
			quadSprites[1].MatchSpritePivot();
			quadSprites[2].SetNativeSize();
			quadSprites[2].MatchSpritePivot();
			quadSprites[3].SetNativeSize();
			quadSprites[3].MatchSpritePivot();
		}
		// All panels are hidden together, so the action lines animation alone decides how long the
		// cut-in stays up.
		yield return actionLinesAnim.WaitForCurrentAnimToFinish();
		duoAttack.SetActive(value: false);
		trioAttack.SetActive(value: false);
		quadAttack.SetActive(value: false);
		actionLines.SetActive(value: false);
		// PlayTeamAttackMulti passes false here and sends TeamAnimEnded itself once the attack
		// prefab finishes.
		if (broadcastAnimEndEvent)
		{
			AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.TeamAnimEnded);
		}
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
	}

	private IEnumerator DisableTeamWorld(float animLength)
	{
		// Example: a 2.0 s attack animation fires the overlay's Play trigger at 1.75 s.
		yield return new WaitForSeconds(animLength - 0.25f);
		overlayAnim.SetTriggerInstant(hash_Play);
	}
}
