/*
 * Walks an actor in from past the right edge of the grid. It starts the walking animation, moves
 * the actor 10 grid widths' worth of offset outside, moves it to the right edge at speed 25, stops
 * walking and registers its Unit with the battle.
 */
using System.Collections;
using UnityEngine;

public class CinematicWarmachineEntrance : CinematicAction
{
    [SerializeField] public int unitHash = 0;

    public override IEnumerator Perform( MonoBehaviour behaviour )
    {
        var warmachine = CinematicManager.Instance.GetActor( unitHash );
        // The Animator and the Unit are looked up in children, so they may sit below the actor's
        // root object.
        var warmachineAnim = warmachine.GetComponentInChildren<Animator>();

        warmachineAnim.SetTriggerInstant( DCHashes.StartWalking );

        // The start and end x values both scale by 3. For a grid 8 wide, the actor starts at x =
        // (8 + 10) * 3 = 54 and stops at x = 24, at a fixed z of 4.5.
        var pointOutside = new Vector3( ( Grid.Instance.size.x + 10.0f ) * 3.0f, 0.0f, 4.5f );

        warmachine.transform.position = pointOutside;

        var point = new Vector3( Grid.Instance.size.x * 3.0f, 0.0f, 4.5f );

        yield return warmachine.transform.MoveTo( point, speed: 25.0f );

        warmachineAnim.SetTriggerInstant( DCHashes.StopWalking );

        BattleManager.Instance.AddUnit( warmachine.GetComponentInChildren<Unit>() );
    }
}
