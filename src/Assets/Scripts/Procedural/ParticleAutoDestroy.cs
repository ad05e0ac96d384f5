/*
 * Destroys its game object once no particle system in its hierarchy is still alive, including
 * systems that were inactive in Awake; the check runs once per second, starting from Start.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour
{
    public ParticleSystem[] systems;
    void Awake()
    {
        systems = GetComponentsInChildren<ParticleSystem>(true);
    }

    void Start()
    {
        InvokeRepeating("CheckDestroy", 0, 1);
    }

    void CheckDestroy()
    {
        for (int i = 0; i < systems.Length; i++)
        {
            // IsAlive(false) checks each system on its own, because every child system is already
            // in the array.
            if (systems[i].IsAlive(false))
            {
                return;
            }
        }

        Destroy(gameObject);
    }
}
