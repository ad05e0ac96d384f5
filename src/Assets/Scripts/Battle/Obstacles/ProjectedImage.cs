/*
 * Projected image obstacle that switches to the neutral team before the normal obstacle death
 * runs.
 */
using UnityEngine;

public class ProjectedImage : Obstacle
{
    protected override void OnDeath()
    {
        team = Team.Neutral;
        base.OnDeath();
    }
}
