/*
 * Keeps a pool of unit snapshot widgets under a container and binds each requested unit to one of
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleSnapshots : MonoBehaviour
{
    public Transform container;
    public UnitSnapshot snapshotPrefab;
    private List<UnitSnapshot> snapshots = new List<UnitSnapshot>();

    public void CreateSnapshotForUnit(Unit unit)
    {
        var snapshot = GetValidSnapshot();
        snapshot.SetUnit(unit);
    }

    UnitSnapshot GetValidSnapshot()
    {
        // The first snapshot whose Unit is null is reused. A new one is instantiated only when
        // none is free.
        for (int i = 0; i < snapshots.Count; i++)
        {
            if (snapshots[i].Unit == null)
            {
                return snapshots[i];
            }
        }
        var newSnapshot = Instantiate(snapshotPrefab, container);
        snapshots.Add(newSnapshot);
        return newSnapshot;
    }

}
