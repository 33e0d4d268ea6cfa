/*
 * Fades the ParticleSystem on the same GameObject by scaling its start color's alpha with the
 * alpha field. Awake caches the system, its original start color and a particle buffer. Each
 * LateUpdate recolors both future emissions and the particles already alive, but only when alpha
 * differs from the last applied value.
 */
using System;
using UnityEngine;

public class ParticlesAlpha : MonoBehaviour
{
    private ParticleSystem particle_system;
    private ParticleSystem.Particle[] particle_list;
    private Color startColor;
    /// <summary>
    /// Matches the default alpha, so nothing is applied until alpha changes.
    /// </summary>
    private float lastAlpha = 1.0f;

    [Range(0.0f, 1.0f)]
    public float alpha = 1.0f;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (particle_system == null) {
            particle_system = GetComponent<ParticleSystem>();
        }

        if (particle_system != null) {
            startColor = particle_system.startColor;

            // The buffer only grows, so GetParticles can always return up to maxParticles.
            if (particle_list == null || particle_list.Length < particle_system.maxParticles) {
                particle_list = new ParticleSystem.Particle[particle_system.maxParticles];
            }
        }
    }

    void LateUpdate()
    {
        ExecuteCommit();
    }

    void ExecuteCommit()
    {
        if (particle_system != null && lastAlpha != alpha) {
            var tempStartColor = startColor;
            // Scales the alpha cached in Awake, not the current one: 0.8 with alpha 0.5 gives 0.4,
            // and later changes do not compound.
            tempStartColor.a *= alpha;
            particle_system.startColor = tempStartColor;
            int count = particle_system.GetParticles(particle_list);
            for (int i = 0; i < count; i++) {
                particle_list[i].startColor = tempStartColor;
            }

            particle_system.SetParticles(particle_list, count);
            lastAlpha = alpha;
        }
    }
}
