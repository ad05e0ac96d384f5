using System.Collections;
using UnityEngine;

/// <summary>
/// Extension methods for units.
/// </summary>
public static class UnitExtensionMethods
{
    /// <summary>
    /// True when one unit is on the player's team and the other on the enemy's (neutral units oppose nobody).
    /// </summary>
    public static bool IsOppositeTeam(this Unit unit, Unit other)
    {
        return unit.team != other.team && unit.team != Team.Neutral && other.team != Team.Neutral;
    }

    /// <summary> Fades the unit's sprite to the color over the time given </summary>
    public static IEnumerator FadeToColor(this Unit unit, Color color, float time)
    {
        yield return unit.SpriteRenderer.FadeColor(color, time);
    }

    /// <summary> Fades the unit's sprite in to full white </summary>
    public static IEnumerator FadeIn(this Unit unit, float time = 0.25f)
    {
        yield return unit.FadeToColor(Color.white, time);
    }

    /// <summary> Fades the unit's sprite out until it is invisible </summary>
    public static IEnumerator FadeOut(this Unit unit, float time = 0.25f)
    {
        yield return unit.FadeToColor(DCColors.invisible, time);
    }
}
