/*
 * Obstacle with spikes pointing in configured directions. It gives those directions corrected for
 * its facing, fills [VALUE] with spikeDamage, shows the directions on hover and spawns a spark
 * effect on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikedHazard : Obstacle
{
    public int spikeDamage = 5;
    [SerializeField]
    protected List<LookDirection> spikeDirections = new List<LookDirection>();
    [SerializeField]
    private GameObject sparkEffect;

    /// <summary>
    /// When looking left or up, it returns a new list with each direction mirrored. Otherwise it
    /// returns the serialized list itself, so callers must not modify the result.
    /// </summary>
    public List<LookDirection> GetSpikeDirections()
    {
        if (LookingLeft || LookingUp)
        {
            var directions = new List<LookDirection>(spikeDirections.Count);

            foreach (var direction in spikeDirections)
            {
                directions.Add(direction.Mirrorred());
            }

            return directions;
        }

        return spikeDirections;
    }

    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[VALUE]", DCString.Colorize(spikeDamage, DCColors.mightColorTag));
        }
    }

    public override void OnHoverStart()
    {
        foreach (var direction in spikeDirections)
        {
            // Each configured direction is drawn on the obstacle's own tile, mirrored unless it
            // looks right.
            GridHighlighter.Instance.ShowMoveDirection(CurrentTile, LookingRight ? direction : direction.Mirrorred());
        }
    }

    public override void OnHoverEnd()
    {
        GridHighlighter.Instance.HideMoveDirections();
    }

    /// <summary>
    /// The spark effect is optional; nothing is spawned if none is assigned.
    /// </summary>
    public void PlaySparkParticle()
    {
        if (sparkEffect)
        {
            Instantiate(sparkEffect, UnitCenter, sparkEffect.transform.rotation);
        }
    }
}
