/*
 * Unit variant whose Damage and MinorDamage do nothing, whose LookDirection overload always faces
 * left, and whose facing arrow is hidden on Start.
 */
using UnityEngine;

public class Warmachine : Unit
{
    public override int ActionPoints
    {
        get { return actionPoints; }
        set { actionPoints = value; }
    }

    private void Start()
    {
        FacingArrow.gameObject.SetActive(false);
    }

    public override void Damage(int damage)
    {
    }

    public override void MinorDamage(int damage, bool isThorns = false)
    {
    }

    public override void LookInDirection(LookDirection direction)
    {
        lookDirection = LookDirection.Left;
    }
}
