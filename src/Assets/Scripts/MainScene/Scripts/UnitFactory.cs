/*
 * Prepares battle units by registering a snapshot and a facing arrow for each one. For enemies in
 * story mode, it also halves maximum health and lowers Might, Finesse and Armor by tiered amounts.
 * CreateUnit first instantiates the prefab at 1000 on every axis; PrepareUnit applies the same
 * steps to a unit that already exists. Both return the unit they changed.
 */
using UnityEngine;

public class UnitFactory : MonoBehaviour
{
    public static Unit CreateUnit(Unit unitPrefab)
    {
        var newUnit = Instantiate(unitPrefab, Vector3.one * 1000, DCVariables.RightRotation);
        
        BattleScreen.Instance.snapshots.CreateSnapshotForUnit(newUnit);
        FacingArrowsManager.CreateArrowForUnit(newUnit);

        if (newUnit.team == Team.Enemy)
        {
            if (GameManager.IsStoryMode)
            {
                // Health is set to the new maximum, so the unit starts at full health; e.g. 25
                // becomes RoundToInt(12.5) = 12, because halves round to the even number.
                newUnit.Health = newUnit.MaxHealth = Mathf.RoundToInt(newUnit.MaxHealth * 0.5f);
                // Only the first matching tier applies: Might 16 becomes 9, 12 becomes 8, 8
                // becomes 6, 6 becomes 5, and values below 6 are unchanged.
                if (newUnit.Might >= 16)
                {
                    newUnit.Might -= 7;
                } else if (newUnit.Might >= 12)
                {
                    newUnit.Might -= 4;
                }
                else if (newUnit.Might >= 8)
                {
                    newUnit.Might -= 2;
                }
                else if (newUnit.Might >= 6)
                {
                    newUnit.Might -= 1;
                }
                // Finesse 12 becomes 8, 8 becomes 6, 6 becomes 5, and values below 6 are
                // unchanged.
                if (newUnit.Finesse >= 12)
                {
                    newUnit.Finesse -= 4;
                }
                else if (newUnit.Finesse >= 8)
                {
                    newUnit.Finesse -= 2;
                }
                else if (newUnit.Finesse >= 6)
                {
                    newUnit.Finesse -= 1;
                }
                // Armor 5 becomes 3, 3 becomes 2, and values below 3 are unchanged.
                if (newUnit.Armor >= 5)
                {
                    newUnit.Armor -= 2;
                }
                else if (newUnit.Armor >= 3)
                {
                    newUnit.Armor -= 1;
                }
            }
        }
        
        return newUnit;
    }

    /// <summary>
    /// Applies the same registration and story-mode scaling as CreateUnit to an existing unit;
    /// calling it twice on one unit halves and reduces the stats twice.
    /// </summary>
    public static Unit PrepareUnit(Unit newUnit)
    {
        BattleScreen.Instance.snapshots.CreateSnapshotForUnit(newUnit);
        FacingArrowsManager.CreateArrowForUnit(newUnit);
        
        if (newUnit.team == Team.Enemy)
        {
            if (GameManager.IsStoryMode)
            {
                newUnit.Health = newUnit.MaxHealth = Mathf.RoundToInt(newUnit.MaxHealth * 0.5f);
                if (newUnit.Might >= 16)
                {
                    newUnit.Might -= 7;
                } else if (newUnit.Might >= 12)
                {
                    newUnit.Might -= 4;
                }
                else if (newUnit.Might >= 8)
                {
                    newUnit.Might -= 2;
                }
                else if (newUnit.Might >= 6)
                {
                    newUnit.Might -= 1;
                }
                if (newUnit.Finesse >= 12)
                {
                    newUnit.Finesse -= 4;
                }
                else if (newUnit.Finesse >= 8)
                {
                    newUnit.Finesse -= 2;
                }
                else if (newUnit.Finesse >= 6)
                {
                    newUnit.Finesse -= 1;
                }
                if (newUnit.Armor >= 5)
                {
                    newUnit.Armor -= 2;
                }
                else if (newUnit.Armor >= 3)
                {
                    newUnit.Armor -= 1;
                }
            }
        }
        
        return newUnit;
    }
}
