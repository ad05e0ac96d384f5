/*
 * Runs each AI unit's turn when battle messages announce it. A unit that cannot move or attack is
 * reported done at once. Any other unit asks its brain for one action, runs it as a coroutine, and
 * then broadcasts AIActionCompleted. While the action runs, a death handler is attached; it stops
 * the coroutine and sends the completion itself, so the turn still ends if the acting unit dies
 * mid-action.
 */
using System.Collections;
using UnityEngine;

public class AIController : MonoBehaviour
{
	private static AIController m_Instance;

	public static AIController Instance
	{
		get
		{
			// If no instance exists yet, one is built on a new GameObject that is kept across
			// scene loads. The Awake of a scene-placed controller overwrites it instead.
			if (m_Instance == null)
			{
				m_Instance = new GameObject("AIController", typeof(AIController)).GetComponent<AIController>();
				DontDestroyOnLoad(m_Instance);
			}
			return m_Instance;
		}
		set => m_Instance = value;
	}

	private void Awake()
	{
		Instance = this;
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.AITurnStarted	, OnAITurn);
		AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.AITurnContinue, OnAITurn);
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, StopAllCoroutines);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.AITurnStarted, OnAITurn);
		AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.AITurnContinue, OnAITurn);
	}

	private void OnAITurn(Unit unit)
	{
		CameraController.Instance.DisableControl();

		if(!unit.CanMoveOrAttack)
		{
			AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AIActionCompleted);
			return;
		}

		StartCoroutine(PerformAction(unit));
	}

	private void ActiveUnitDied(Unit unit)
    {
		// Stopping the coroutine first means its own AIActionCompleted broadcast never runs, so
		// only this one is sent.
		StopAllCoroutines();
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AIActionCompleted);
    }

	private IEnumerator PerformAction(Unit unit)
	{
		if (unit.ActionPoints > 0)
		{
			AIActionBase aiAction = unit.Brain.StartBrain();
			unit.OnUnitDeath += ActiveUnitDied;
			yield return aiAction.Execute(unit);
			unit.OnUnitDeath -= ActiveUnitDied;

		}
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.AIActionCompleted);
	}
}
