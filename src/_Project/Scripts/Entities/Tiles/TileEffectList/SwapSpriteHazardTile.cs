/*
 * Hazard tile that, when stepped, shows its swap particle and swaps its sprite, runs the hazard
 * steps, waits half a second and then removes itself from its tile.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Serialization;

public class SwapSpriteHazardTile : HazardTile
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the earlier field names.
    /// </summary>
    [FormerlySerializedAs("closedSprite")]
    [SerializeField]
    private Sprite swapSprite;
    [FormerlySerializedAs("closeParticle")]
    [SerializeField]
    private GameObject swapParticle;

    private SpriteRenderer spriteRenderer;

    protected override void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public override IEnumerator OnStepped(Unit unit)
    {
        swapParticle.SetActive(true);
        spriteRenderer.sprite = swapSprite;
        yield return base.OnStepped(unit);
        yield return YieldReturns.halfSecond;
        ClearFromTile();
    }
}
