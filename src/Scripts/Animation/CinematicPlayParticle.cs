/*
 * Spawns a particle prefab at a grid coordinate plus offset, using the prefab's own rotation, then
 * holds the track. With yieldForAnimator it waits for the current state length of the spawned
 * Animator. Otherwise it visits each child ParticleSystem in turn and waits one frame for each one
 * still alive when reached. It then waits waitTimeAfter seconds.
 */
using System.Collections;
using UnityEngine;

[Name("Effects/Play Particle")]
public class CinematicPlayParticle : CinematicAction
{
    [SerializeField] public GameObject particlePrefab = null;

    [SerializeField] public Vector2 coordinates = Vector2.zero;
    [SerializeField] public Vector3 offset;

    [SerializeField] public bool yieldForParticles = false;
    [SerializeField] public bool yieldForAnimator = true;
    [SerializeField] public float waitTimeAfter = 0f;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        // The spawned object is not destroyed by this action.
        GameObject spawnedParticle = Instantiate(particlePrefab, coordinates.CoordinatesToWorldPosition() + offset, particlePrefab.transform.rotation);

        if (yieldForAnimator)
        {
            // The spawned prefab needs an Animator on its root for this branch.
            yield return new WaitForSeconds(spawnedParticle.GetComponent<Animator>().GetCurrentStateLength());
        }
        else
        {
            ParticleSystem[] particleSystems = spawnedParticle.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].IsAlive())
                    yield return null;
            }
        }

        // Zero or negative values skip the extra pause.
        if (waitTimeAfter > 0f)
        {
            yield return new WaitForSeconds(waitTimeAfter);
        }

        yield break;

    }
}
