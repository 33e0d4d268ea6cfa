/*
 * Resizes the particles of the ParticleSystem on the same GameObject by multiplying the start size
 * cached in Awake by particleScale. Whenever the scale changes, LateUpdate rewrites both the
 * system's start size and the size of every live particle, then records the applied value so that
 * unchanged frames skip the work.
 */
using UnityEngine;

public class ParticlesScale : MonoBehaviour
{
    private ParticleSystem particle_system;
    private ParticleSystem.Particle[] particle_list;
    private float startSize;
    private float lastScale = 1.0f;

    [Range(0.0f, 10.0f)]
    public float particleScale = 1.0f;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (particle_system == null) {
            particle_system = GetComponent<ParticleSystem>();
        }

        startSize = particle_system.startSize;

        if (particle_list == null || particle_list.Length < particle_system.maxParticles) {
            particle_list = new ParticleSystem.Particle[particle_system.maxParticles];
        }
    }

    void LateUpdate()
    {
        ExecuteCommit();
    }

    void ExecuteCommit()
    {
        if (lastScale != particleScale) {
            // Built from the cached size so changes never compound: a start size of 2 at scale 1.5
            // gives 3.
            float tempStartSize = startSize * particleScale;
            particle_system.startSize = tempStartSize;
            int count = particle_system.GetParticles(particle_list);
            for (int i = 0; i < count; i++) {
                particle_list[i].startSize = tempStartSize;
            }

            particle_system.SetParticles(particle_list, count);
            lastScale = particleScale;
        }
    }
}
