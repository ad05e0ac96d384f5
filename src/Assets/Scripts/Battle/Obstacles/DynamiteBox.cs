/*
 * Explodes like any explosive hazard and also leaves debris: the debris template is hidden at
 * Awake, and an active copy is spawned at the box's position when the box explodes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamiteBox : ExplosiveHazard
{
    [SerializeField]
    private GameObject debris;

    protected override void Awake()
    {
        if (debris)
        {
            debris.SetActive(false);
        }

        base.Awake();
    }

    protected override IEnumerator ExecuteHazard()
    {
        // The copy has to be activated here because the template was deactivated in Awake, and
        // Instantiate keeps that inactive state.
        var debrisInstance = Instantiate(debris, transform.position, transform.rotation);
        debrisInstance.SetActive(true);

        // This method has no yield, so its body runs when ExecuteHazard() is called in OnDeath.
        // The debris therefore appears as soon as the reaction is queued, before the base
        // explosion sequence starts.
        return base.ExecuteHazard();
    }
}
