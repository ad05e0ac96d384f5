/*
 * Runs one dialogue at a time as a chain of phases. OpenDialogue resets the dialogue asset and
 * picks its starting phase, shows the dialogue screen if it is hidden, and executes that phase;
 * later phases run as continue, execute-phase and end messages arrive. Closing always goes through
 * the dialogue screen's close callback, which pops the Dialogue game state and clears the active
 * dialogue. SkipDialogue fast-forwards along the chain until it reaches a phase that needs the
 * player or ends the dialogue.
 */
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
  public static DialogueManager Instance;
  public Dialogue activeDialogue;
  public DialoguePhase activePhase;


  private ChaosManager chaosManager;
  private DialogueScreen dialogueScreen;

  /// <summary>
  /// The static Instance is overwritten by whichever manager awakes last, and every handler
  /// registered here is removed in OnDestroy.
  /// </summary>
  private void Awake()
	{
    Instance = this;
		dialogueScreen = GetComponent<DialogueScreen>();
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<DialogueMessages>.AddHandler(DialogueMessages.EnableContinue, EnableContinue);
		AbstractMessenger<DialogueMessages>.AddHandler(DialogueMessages.DisableContinue, DisableContinue);
		AbstractMessenger<DialogueMessages>.AddHandler(DialogueMessages.ContinueDialogue, ContinueDialogue);
    AbstractMessenger<DialogueMessages>.AddHandler(DialogueMessages.EndDialogue, EndDialogue);
    AbstractMessenger<DialogueMessages>.AddHandler<DialoguePhase>(DialogueMessages.ExecutePhase, ExecutePhase);
  }

  private void Start()
  {
    chaosManager = ChaosManager.Instance;
  }

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<DialogueMessages>.RemoveHandler(DialogueMessages.EnableContinue, EnableContinue);
		AbstractMessenger<DialogueMessages>.RemoveHandler(DialogueMessages.DisableContinue, DisableContinue);
		AbstractMessenger<DialogueMessages>.RemoveHandler(DialogueMessages.ContinueDialogue, ContinueDialogue);
    AbstractMessenger<DialogueMessages>.RemoveHandler(DialogueMessages.EndDialogue, EndDialogue);
    AbstractMessenger<DialogueMessages>.RemoveHandler<DialoguePhase>(DialogueMessages.ExecutePhase, ExecutePhase);
  }

  public void OpenDialogue(Dialogue newDialogue, DialoguePhase overrideStartingPhase = null)
  {
		activeDialogue = newDialogue;
    activeDialogue.ResetObject();
		activePhase = overrideStartingPhase ? overrideStartingPhase : newDialogue.GetStartingPhase();

    if (dialogueScreen.Active)
    {
      StartDialogue();
    }
    else
    {
      dialogueScreen.Show(StartDialogue);
    }
	}

  public void StartDialogue()
  {
    // GameManager appends repeated entries of the same state and removes only one entry per
    // request. Without this guard, a restart would push Dialogue twice, and a single removal would
    // leave Dialogue on the stack.
    if (!GameManager.States.Contains(GameState.Dialogue))
    {
      AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Dialogue);
    }

    activePhase.Execute();
  }

  private void ContinueDialogue()
  {
    // When the screen is hidden, this same method is passed as the show callback, so the advance
    // happens once the screen is up.
    if (!dialogueScreen.Active)
    {
      dialogueScreen.Show(ContinueDialogue);
      return;
    }

    if (activePhase.nextPhase)
    {
			activePhase = activePhase.nextPhase;
			activePhase.Execute();
    }
    else
    {
      CloseDialogue();
    }
  }

  private void ExecutePhase(DialoguePhase phase)
  {
    // A null phase is treated as the end of the dialogue.
    if (phase)
    {
      activePhase = phase;
      activePhase.Execute();
    }
    else
    {
      CloseDialogue();
    }
  }

  /// <summary>
  /// Walks forward from the active phase without executing plain text phases. The walk stops at a
  /// SuspendPhase or EndPhase, at a later TextPhase with a chaos display, at a TextPhase with at
  /// least one answer whose conditions are met, at an EventPhase flagged stopOnPhase, or at a
  /// BranchPhase. Example: current text A, then event E without stopOnPhase, text B with no
  /// answers, then an EndPhase; A and B are passed over, E's events fire, and the EndPhase
  /// executes.
  /// </summary>
  public void SkipDialogue()
  {
    DialoguePhase phase = activePhase;

    while (true)
    {
      if (phase is SuspendPhase || phase is EndPhase)
      {
                dialogueScreen.CanContinue = false;
                dialogueScreen.RefreshInputIngoreTime();
                activePhase = phase;
        activePhase.Execute();
        return;
      }

      TextPhase textPhase = (phase as TextPhase);
      if (textPhase)
      {
        // The phase != activePhase test lets a skip that starts on a chaos-display text move past
        // it instead of stopping there again.
        if (textPhase.chaosDisplay != TextPhase.ChaosDisplay.None && phase != activePhase)
        {
                    dialogueScreen.CanContinue = false;
                    dialogueScreen.RefreshInputIngoreTime();
                    activePhase = textPhase;
          textPhase.Execute();
          return;
        }
        else if (textPhase.answers.Length > 0)
        {
          for (int num = 0; num < textPhase.answers.Length; num++)
          {
            if (textPhase.answers[num].ConditionsAreMet())
            {
              activePhase = textPhase;
              textPhase.Execute();
              return;
            }
          }
        }
      }

			EventPhase eventPhase = (phase as EventPhase);
			if (eventPhase)
      {
                dialogueScreen.CanSnap = false;
                dialogueScreen.CanContinue = false;
                dialogueScreen.RefreshInputIngoreTime();
                activePhase = eventPhase;
                // Only the event collection runs here, not the phase's Execute. Without
                // stopOnPhase the walk falls through to the nextPhase step below.
                eventPhase.eventCollection.Execute();

                if (eventPhase.stopOnPhase)
        {
          return;
        }
      }

      BranchPhase branchPhase = (phase as BranchPhase);
      if (branchPhase)
      {
        // The first branch whose conditions pass decides where to go. If no branch passes, the
        // branch phase's own nextPhase is the fallback.
        for (int i = 0; i < branchPhase.branches.Length; i++)
        {
          if (branchPhase.branches[i].conditionCollection.Check())
          {
            if (branchPhase.branches[i].nextPhase)
            {
              activePhase = branchPhase.branches[i].nextPhase;
              activePhase.Execute();
              return;
            }
            else
            {
              CloseDialogue();
              return;
            }
          }
        }

        if (phase.nextPhase)
        {
          activePhase = phase.nextPhase;
          activePhase.Execute();
          return;
        }
        else
        {
          CloseDialogue();
          return;
        }
      }

      if (phase.nextPhase)
      {
        phase = phase.nextPhase;
      }
      else
      {
        break;
      }
    }

    CloseDialogue();
  }

  private void EndDialogue()
  {
    AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Dialogue);
    activeDialogue = null;
  }

  public void SelectAnswer(DialogueAnswer answer)
  {
    // The answer is marked as chosen before moving on, whether or not it leads to another phase.
    answer.hasBeenChosen = true;

    if (answer.nextPhase)
    {
      ExecutePhase(answer.nextPhase);
    }
    else
    {
      CloseDialogue();
    }
  }

  public void CloseDialogue()
  {
    dialogueScreen.Close(EndDialogue);
  }

	private void EnableContinue()
	{
		dialogueScreen.CanContinue = true;
	}

  private void DisableContinue()
  {
    dialogueScreen.CanContinue = false;
  }

  private void OnWillLoadGame()
  {
    activePhase = null;
    activeDialogue = null;
  }
}
