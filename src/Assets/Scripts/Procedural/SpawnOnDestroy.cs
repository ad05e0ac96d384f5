/*
 * When this object is destroyed, instantiates the assigned object at this object's position, using
 * the prefab's own rotation.
 */
using UnityEngine;

public class SpawnOnDestroy : MonoBehaviour
{
    public GameObject obj;

    private void OnDestroy()
    {
        if(!obj)
        {
            return;
        }

        Instantiate(obj, transform.position, obj.transform.rotation);
    }
}
