/*
 * Walks a Unit between tiles, or along scripted world coordinates, by splitting each move into
 * steps timed by the animator. Each step stores a start and end position, fires a trigger or
 * replays the current layer-0 state, and waits for that animation to finish. Meanwhile
 * OnAnimatorMove places the unit at the stepCurve fraction between the two points while
 * drivenByAnimator is set. MoveToTile picks a short or a long walk, updates the unit's tile and
 * handles tile effects. CinematicMoveThroughPath follows coordinate lists with optional fades and
 * movement styles. If the animator lacks the needed triggers, the unit jumps or uses a plain timed
 * move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitMotor : MonoBehaviour
{
    /// <summary>
    /// When false, the start animation plays in place instead of moving toward the first tile.
    /// </summary>
    public bool moveAtStart = true;
    public bool walksIntoStop = true;
    /// <summary>
    /// Fraction of the way to the next tile covered by the start step; stopStepSize is the fraction
    /// of the remaining way covered by the walk-in step before stopping.
    /// </summary>
    public float startStepSize = .5f;
    public float stopStepSize = .5f;
    public bool phases;
    public bool walkCycleInShort;
    [Header("Animator Value")]
    public float stepCurve;
    private Unit controlledUnit;

    /// <summary>
    /// While true, OnAnimatorMove sets the transform position every animator update; each walk sets
    /// it at the start and clears it at the end.
    /// </summary>
    private bool drivenByAnimator = false;
    private Vector3 stepStartPosition, stepEndPosition;

    /// <summary>
    /// Index of the cinematic coordinate being walked to.
    /// </summary>
    private int pathStep;

    private Animator anim;

    private void Awake()
    {
        controlledUnit = GetComponent<Unit>();
        // Requires a Unit on this GameObject; the Unit's Animator is cached.
        anim = controlledUnit.Anim;
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, BattleStarted);
    }

    private void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, BattleStarted);
    }

    private void BattleStarted()
    {
        // A new battle clears the Casual and Running bools.
        UpdateMovementStyle(MovementStyle.Normal);
    }

    private void OnAnimatorMove()
    {
        if (drivenByAnimator)
        {
            transform.position = Vector3.Lerp(stepStartPosition, stepEndPosition, stepCurve);
        }
    }

    private void OnDisable()
    {
        // Clearing these keeps a re-enabled unit from being pulled toward stale step positions.
        stepCurve = 0;
        drivenByAnimator = false;
    }

    /// <summary>
    /// Runs the matching walk, then calls OnCompleted, which must not be null.
    /// </summary>
    public IEnumerator MoveToTile(Tile targetTile, System.Action OnCompleted)
    {
        yield return MoveToTile(targetTile);
        OnCompleted();
    }

    public IEnumerator MoveToTile(Tile targetTile, List<Tile> moveTiles, System.Action OnCompleted)
    {
        yield return MoveToTile(targetTile, moveTiles);
        OnCompleted();
    }

    public IEnumerator MoveToTile(Tile targetTile)
    {
        if (!anim.HasParameter(DCHashes.StartWalking))// Controlled unit doesn't support walk cycles, just teleports there
        {
            controlledUnit.SetOnTile(targetTile);
            yield break;
        }

        stepCurve = 0;
        drivenByAnimator = true;

        stepStartPosition = transform.position;

        // Adjacent tiles get the short walk; anything farther goes to LongWalk, which finds its
        // own path.
        if (controlledUnit.CurrentTile.DistanceTo(targetTile) == 1)
            yield return ShortWalk(targetTile);
        else
            yield return LongWalk(targetTile, null);

        drivenByAnimator = false;
    }

    public IEnumerator MoveToTile(Tile targetTile, List<Tile> moveTiles)
    {
        if (!anim.HasParameter(DCHashes.StartWalking))// Controlled unit doesn't support walk cycles, just teleports there
        {
            controlledUnit.SetOnTile(targetTile);
            yield break;
        }

        stepCurve = 0;
        drivenByAnimator = true;

        stepStartPosition = transform.position;

        // A one-tile route is the short walk; otherwise LongWalk walks every entry but the last
        // and then ends on targetTile.
        if (moveTiles.Count == 1)
            yield return ShortWalk(targetTile);
        else
            yield return LongWalk(targetTile, moveTiles);

        drivenByAnimator = false;
    }

    private IEnumerator ShortWalk(Tile targetTile)
    {
        // The old tile is emptied before the unit leaves; SetOnTile places the unit on the new
        // tile at the end.
        controlledUnit.CurrentTile.unit = null;

        controlledUnit.LookAtTile(targetTile);

        anim.SetTriggerInstant(DCHashes.StartWalking);

        stepStartPosition = transform.position;
        // Start step: with startStepSize 0.5, the unit ends halfway to the target.
        stepEndPosition = Vector3.Lerp(transform.position, targetTile.transform.position, startStepSize);

        yield return anim.WaitForCurrentAnimToFinish(0);

        stepCurve = 0;
        stepStartPosition = transform.position;
        // Optional walk-cycle step covering stopStepSize of what is left: from halfway with 0.5 it
        // reaches three quarters.
        if (walkCycleInShort)
        {
            stepEndPosition = Vector3.Lerp(stepStartPosition, targetTile.transform.position, stopStepSize);
            yield return anim.WaitForCurrentAnimToFinish(0);
        }

        stepStartPosition = transform.position;
        // The stop step always finishes on the tile's exact position.
        stepEndPosition = targetTile.transform.position;

        anim.SetTriggerInstant(DCHashes.StopWalking);

        yield return anim.WaitForCurrentAnimToFinish(0);

        drivenByAnimator = false;

        if (targetTile.effect != null && !phases)
        {
            if (targetTile.effect.StopsMovement)
            {
                controlledUnit.SetOnTile(targetTile);
                yield return YieldReturns.oneSecond;
                yield break;
            }
        }

        controlledUnit.SetOnTile(targetTile);

        // A tile with an effect adds a one-second pause after the unit lands.
        if (targetTile.effect)
            yield return YieldReturns.oneSecond;
    }

    private IEnumerator LongWalk(Tile targetTile, List<Tile> tiles)
    {
        pathStep = 0;
        if (tiles == null)
        {
            GridPath path = new GridPath();
            // The path arrives through the callback; the loop polls ProcessingPath each frame
            // until the pathfinder is done, then reads path.tiles.
            Pathfinder.GetMovePathThreaded(controlledUnit, targetTile, (returnedPath) => path = returnedPath);

            while (Pathfinder.ProcessingPath)
                yield return null;

            tiles = path.tiles;
        }

        // tiles must hold at least one entry; the start step heads toward tiles[0].
        Tile nextTile = tiles[0];

        stepStartPosition = transform.position;
        stepEndPosition = moveAtStart ? Vector3.Lerp(transform.position, nextTile.transform.position, startStepSize) : transform.position;

        controlledUnit.CurrentTile.unit = null;

        controlledUnit.LookAtTile(nextTile);

        // Routes of three or more tiles switch the animator to running; the flag is cleared when
        // the unit stops.
        if (tiles.Count >= 3)
            anim.SetBool(DCHashes.Running, true);

        anim.SetTriggerInstant(DCHashes.StartWalking);

        yield return anim.WaitForCurrentAnimToFinish(0);

        // Takes a full step to every tile except the last; targetTile takes the last one's place
        // below. For [A, B, T]: start step toward A, full steps to A and B, then walk-in and stop
        // on T.
        for (int i = 0; i < tiles.Count - 1; i++)
        {
            stepCurve = 0;
            stepStartPosition = transform.position;
            nextTile = tiles[i];
            stepEndPosition = nextTile.transform.position;
            anim.ReplayCurrentStateInstant(0);

            yield return anim.WaitForCurrentAnimToFinish(0);
            stepStartPosition = stepEndPosition = transform.position;
            // Records the tile just reached and turns toward the next one.
            controlledUnit.CurrentTile = nextTile;
            controlledUnit.LookAtTile(tiles[i + 1]);
            stepCurve = 0;

            // Unless the unit phases, an effect that stops movement ends the walk on this tile
            // without a stop animation; other effects start OnStepped, and the walk goes on
            // without waiting for it.
            if (nextTile.effect != null && !phases)
            {
                if (nextTile.effect.StopsMovement)
                {
                    anim.SetBool(DCHashes.Running, false);
                    controlledUnit.SetOnTile(nextTile);
                    yield break;
                }
                else
                    StartCoroutine(nextTile.effect.OnStepped(controlledUnit));
            }
        }

        stepCurve = 0;
        stepStartPosition = stepEndPosition = transform.position;
        controlledUnit.LookAtTile(targetTile);
        // Optional walk-in step covering stopStepSize of the distance to targetTile before the
        // stop animation.
        if (walksIntoStop)
        {
            stepEndPosition = Vector3.Lerp(transform.position, targetTile.transform.position, stopStepSize);
            anim.ReplayCurrentStateInstant(0);

            yield return anim.WaitForCurrentAnimToFinish(0);

        }
        stepCurve = 0;
        stepStartPosition = transform.position;
        stepEndPosition = targetTile.transform.position;

        anim.SetTriggerInstant(DCHashes.StopWalking);

        yield return anim.WaitForCurrentAnimToFinish(0);

        drivenByAnimator = false;

        stepStartPosition = stepEndPosition = transform.position;
        anim.SetBool(DCHashes.Running, false);
        controlledUnit.SetOnTile(targetTile);

        if (targetTile.effect)
            yield return YieldReturns.oneSecond;
    }

    /// <summary>
    /// Expects at least two coordinates, with the first as the unit's starting spot; exactly two
    /// makes one step, and more go through the long walk.
    /// </summary>
    public IEnumerator CinematicMoveThroughPath(List<Vector2> coordinates, bool fadeIn, bool fadeOut, MovementStyle startStyle, MovementStyle endStyle)
    {
        pathStep = 0;

        stepCurve = 0;
        stepStartPosition = transform.position;
        stepEndPosition = transform.position;

        drivenByAnimator = true;

        if (coordinates.Count == 2)
            yield return CinematicShortPathWalk(coordinates, fadeIn, fadeOut, startStyle, endStyle);
        else
            yield return CinematicLongPathWalk(coordinates, fadeIn, fadeOut, startStyle, endStyle);

        drivenByAnimator = false;
    }

    private IEnumerator CinematicShortPathWalk(List<Vector2> coordinates, bool fadeIn, bool fadeOut, MovementStyle startStyle, MovementStyle endStyle)
    {
        stepCurve = 0;
        // Teleports the unit to the first coordinate; the first step aims startStepSize of the way
        // toward the last one.
        stepStartPosition = coordinates.First().CoordinatesToWorldPosition();
        stepEndPosition = coordinates.Last().CoordinatesToWorldPosition();
        stepEndPosition = Vector3.Lerp(stepStartPosition, stepEndPosition, startStepSize);

        transform.position = stepStartPosition;

        controlledUnit.LookInDirection(coordinates.Last() - coordinates.First());

        if (fadeIn)
        {
            UpdateMovementStyle(startStyle);
            // The unit starts invisible and fades in alongside the SkipToWalkCycle animation, for
            // the current state's length.
            controlledUnit.SpriteRenderer.color = DCColors.invisible;

            if (anim.HasParameter(DCHashes.SkipToWalkCycle))
            {
                anim.SetTriggerInstant(DCHashes.SkipToWalkCycle);

                StartCoroutine(controlledUnit.FadeIn(anim.GetCurrentStateLength()));
            }
            else // Unit doesn't have the walk cycle animation loaded, manually do a fade in with movement
            {
                // Without that trigger, the walk becomes a one-second fade plus a one-second
                // MoveTo to the first step's end, and nothing after it runs.
                drivenByAnimator = false;

                StartCoroutine(controlledUnit.FadeIn(1f));
                yield return transform.MoveTo(stepEndPosition, 1f);
                yield break;
            }
        }
        else
        {
            UpdateMovementStyle(startStyle);

            if (anim.HasParameter(DCHashes.StartWalking))
            {
                anim.SetTriggerInstant(DCHashes.StartWalking);
                stepEndPosition = Vector3.Lerp(stepStartPosition, stepEndPosition, startStepSize); ;
                yield return anim.WaitForCurrentAnimToFinish(0);
            }
            else
            {
                drivenByAnimator = false;

                yield return transform.MoveTo(stepEndPosition, 1f);
                yield break;
            }
        }
        // Walk cycle
        if (walkCycleInShort)
        {
            // Go half as far if we're also going to walk out
            stepEndPosition = Vector3.Lerp(stepStartPosition, coordinates.Last().CoordinatesToWorldPosition(), fadeOut ? .5f : stopStepSize);
            yield return anim.WaitForCurrentAnimToFinish(0);
        }

        // End of walk cycle, stop if unit isn't fading away
        stepStartPosition = transform.position;
        stepEndPosition = coordinates.Last().CoordinatesToWorldPosition();

        if (fadeOut) // Play full of stop, start fade out
        {
            // Replays the walk state for the last step while the unit fades over that state's
            // length; endStyle is not applied on this path.
            anim.ReplayCurrentStateInstant(0);

            StartCoroutine(controlledUnit.FadeOut(anim.GetCurrentStateLength()));
        }
        else
        {
            UpdateMovementStyle(endStyle);

            anim.SetTriggerInstant(DCHashes.StopWalking);
        }

        // One final wait covers either the fading step or the stop animation.
        yield return anim.WaitForCurrentAnimToFinish(0);
    }

    private IEnumerator CinematicLongPathWalk(List<Vector2> coordinates, bool fadeIn, bool fadeOut, MovementStyle startStyle, MovementStyle endStyle)
    {
        pathStep = 0;

        stepCurve = 0;
        stepStartPosition = coordinates.First().CoordinatesToWorldPosition();
        // The first step heads toward coordinates[1].
        stepEndPosition = coordinates[pathStep + 1].CoordinatesToWorldPosition();

        transform.position = stepStartPosition;

        controlledUnit.LookInDirection(coordinates[pathStep + 1] - coordinates.First());

        if (fadeIn)
        {
            UpdateMovementStyle(startStyle);

            if (anim.HasParameter(DCHashes.SkipToWalkCycle))
            {
                anim.SetTriggerInstant(DCHashes.SkipToWalkCycle);

                StartCoroutine(controlledUnit.FadeIn(anim.GetCurrentStateLength()));
            }
            else// Unit doesn't have the walk cycle animation loaded, manually do a fade in with movement
            {
                drivenByAnimator = false;

                // Fallback without the walk trigger: a 0.1 s fade and a 0.5 s MoveTo to
                // coordinates[1], after which the method returns.
                StartCoroutine(controlledUnit.FadeIn(.1f));
                yield return transform.MoveTo(stepEndPosition, .5f);
                yield break;
            }
        }
        else
        {
            UpdateMovementStyle(startStyle);

            if (anim.HasParameter(DCHashes.StartWalking))
            {
                anim.SetTriggerInstant(DCHashes.StartWalking);
                stepEndPosition = Vector3.Lerp(stepStartPosition, stepEndPosition, startStepSize); ;
                yield return anim.WaitForCurrentAnimToFinish(0);
            }
            else
            {
                drivenByAnimator = false;

                yield return transform.MoveTo(stepEndPosition, .5f);
                yield break;
            }
        }

        // The pre-increment runs pathStep from 1 to Count - 2, one full step to each inner
        // coordinate; with four coordinates it walks to [1] and [2] and leaves [3] for the ending
        // below.
        while (++pathStep < coordinates.Count - 1)
        {
            stepCurve = 0;
            stepStartPosition = transform.position;
            stepEndPosition = coordinates[pathStep].CoordinatesToWorldPosition();

            controlledUnit.LookInDirection(coordinates[pathStep] - coordinates[pathStep - 1]);

            anim.ReplayCurrentStateInstant(0);

            yield return anim.WaitForCurrentAnimToFinish(0);
        }

        stepStartPosition = transform.position;
        stepEndPosition = transform.position;
        // Faces along the last segment before the final step.
        controlledUnit.LookInDirection(coordinates.Last() - coordinates[coordinates.Count - 2]);

        if (fadeOut)
        {
            // Fading out: the walk state is replayed for one full step onto the last coordinate.
            stepEndPosition = coordinates.Last().CoordinatesToWorldPosition();

            anim.ReplayCurrentStateInstant(0);

            StartCoroutine(controlledUnit.FadeOut(anim.GetCurrentStateLength()));
        }
        else
        {
            UpdateMovementStyle(endStyle);

            if (walksIntoStop)
            {
                stepStartPosition = transform.position;
                // Optional walk-in step covering stopStepSize of the way to the last coordinate;
                // the stop animation then finishes on it.
                stepEndPosition = Vector3.Lerp(transform.position, coordinates.Last().CoordinatesToWorldPosition(), stopStepSize);
                anim.ReplayCurrentStateInstant(0);

                yield return anim.WaitForCurrentAnimToFinish(0);
            }

            stepStartPosition = transform.position;
            stepEndPosition = coordinates.Last().CoordinatesToWorldPosition();
            anim.SetTriggerInstant(DCHashes.StopWalking);
        }

        yield return anim.WaitForCurrentAnimToFinish(0);
    }

    public void UpdateMovementStyle(MovementStyle movementStyle)
    {
        // Normal clears both bools; Casual and Run each set only their own bool and leave the
        // other unchanged, so Casual then Run leaves both true. Other values change nothing.
        switch (movementStyle)
        {
            case MovementStyle.Normal:
                anim.SetBool(DCHashes.Casual, false);
                anim.SetBool(DCHashes.Running, false);
                break;
            case MovementStyle.Casual:
                anim.SetBool(DCHashes.Casual, true);
                break;
            case MovementStyle.Run:
                anim.SetBool(DCHashes.Running, true);
                break;
            default:
                break;
        }
    }

    public void UpdateStandingStyle(MovementStyle movementStyle)
    {
        switch (movementStyle)
        {
            case MovementStyle.Normal:
                anim.SetBool(DCHashes.Casual, false);
                anim.SetBool(DCHashes.Running, false);
                break;
            case MovementStyle.Casual:
                anim.SetBool(DCHashes.Casual, true);
                break;
            case MovementStyle.Run:
                anim.SetBool(DCHashes.Running, true);
                break;
        }

        // Same bools as UpdateMovementStyle, plus SkipToPose, which this class only ever sets to
        // true.
        anim.SetBool(DCHashes.SkipToPose, true);
    }
}
