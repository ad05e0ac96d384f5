/*
 * Holds the Unit list in a lazily loaded Resources asset, with static access to the list and
 * lookup by identifier. It derives from ScriptableObject directly and defines no reset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Collections/Units", fileName = "UnitCollection")]
public class UnitCollection : ScriptableObject
{
    private static UnitCollection m_Instance;

    public static UnitCollection Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = Resources.Load<UnitCollection>("Collections/UnitCollection");
            }
            return m_Instance;
        }
    }

    public static List<Unit> Units
    {
        get
        {
            return Instance.units;
        }
        set
        {
            Instance.units = value;
        }
    }

    public List<Unit> units = new List<Unit>();

    public static Unit GetUnit(string identifier)
    {
        // Returns the first unit whose identifier equals the argument, or null when none matches.
        return Units.Find(u => u.identifier == identifier);
    }
}
