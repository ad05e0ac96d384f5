/*
 * When enabled, spawns wisps at this object that fly to the named party unit, but only while that
 * unit is alive.
 */
using UnityEngine;

public class CogniFlame : MonoBehaviour
{
    public CogniWisp wispPrefab;
    public string identifier = "Aurora";
    
    private void OnEnable()
    {
        Unit unit = PartyManager.Instance.GetUnit(identifier);
        if (!unit.IsAlive) return;
        
        for (int i = 0; i < 6; i++)
        {
            CogniWisp wisp = Instantiate(wispPrefab, transform.position, transform.rotation);
            // onUnitSphere has length 1, so each wisp sets off at speed 5 in a random direction
            // before curving in.
            wisp.Init(unit.UnitCenter, Random.onUnitSphere * 5f);
        }
    }
}
