/*
 * Gravestone obstacle whose glow sprite and particles start hidden and are switched on by Glow.
 * BlowUp destroys the gravestone without any item drops.
 */
using UnityEngine;

public class ElvenGravestone : Obstacle
{
    private Color color;
    private Color fadedColor;
    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private SpriteRenderer glowRenderer;

    protected override void Awake()
    {
        // The colour set in the inspector is kept as the target that Glow fades to, and the
        // renderer starts fully transparent.
        color = glowRenderer.color;
        fadedColor = color;
        fadedColor.a = 0;
        glowRenderer.color = fadedColor;
        // The emission module is a struct, but Unity passes writes on it through to the particle
        // system, so disabling it on this local copy works.
        var emission = particles.emission;
        emission.enabled = false;

        base.Awake();
    }

    public void BlowUp()
    {
        // The drops are cleared before OnDeath runs, so blowing the gravestone up yields nothing.
        itemDrops.Clear();
        OnDeath();
    }

    public void Glow()
    {
        StartCoroutine(glowRenderer.FadeColor(color, 1));
        var emission = particles.emission;
        emission.enabled = true;
    }
}
