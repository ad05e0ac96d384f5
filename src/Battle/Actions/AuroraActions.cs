/*
 * When the component is disabled, switches off emission on every assigned particle system so that
 * no new particles spawn.
 */
using UnityEngine;

public class AuroraActions : UnitActions {
    [SerializeField]
    private ParticleSystem[] particles;

    private void OnDisable() {
        for ( int i = 0; i < particles.Length; i++ ) {
            var emission = particles[i].emission;
            emission.enabled = false;
        }
    }
}
