/*
 * Base class for static battle units. Focus is pinned at zero, [MIGHT] in the description is
 * filled with DeltaMight, and death adds an optional pieces effect and sound on top of the normal
 * unit death.
 */
using System.Collections.Generic;
using UnityEngine;

public class Obstacle : Unit
{
    public GameObject piecesPrefab;
    public AudioClip deathAudioClip;
    public List<ItemDrop> itemDrops = new List<ItemDrop>();

    public override string LocalizedDescription
    {
        get
        {
            return base.LocalizedDescription.Replace("[MIGHT]", DCString.Colorize(DeltaMight, DCColors.mightColorTag));
        }
    }

    /// <summary>
    /// Reads always return 0, and any write resets the backing field to 0, so obstacles never hold
    /// focus.
    /// </summary>
    public override int Focus
    {
        get
        {
            return 0;
        }

        set
        {
            focus = 0;
        }
    }

    protected override void OnDeath()
    {
        // The unit death logic runs first, and the visual and sound effects follow it.
        base.OnDeath();

        if (piecesPrefab)
        {
            Instantiate(piecesPrefab, UnitCenter, piecesPrefab.transform.rotation);
        }

        if (deathAudioClip)
        {
            AudioManager.PlayClip(deathAudioClip);
        }
    }
}
