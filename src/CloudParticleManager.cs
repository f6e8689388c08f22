/*
 * Each frame after other updates, this fades cloud particles out where the parent world reports
 * their position as open, and fades them back in elsewhere. It works by editing each live
 * particle's start color alpha, then writes the particles back.
 */
using UnityEngine;

[AddComponentMenu("Particle System/CloudParticleManager")]
public class CloudParticleManager : MonoBehaviour {

    private Color32 alphaColor = new Color32(255, 255, 255, 255);

    private ParticleSystem m_System;
    private ParticleSystem.Particle[] m_Particles;

    private byte alphaFadeStep = 18;
    private byte tempAlpha;

    private WorldBase _world;

    private void Awake() {
        m_System = GetComponent<ParticleSystem>();
        _world = transform.parent.GetComponent<WorldBase>();
    }

    void LateUpdate() {
        InitializeIfNeeded();

        int numParticlesAlive = m_System.GetParticles(m_Particles);

        for (int i = 0; i < numParticlesAlive; i++) {
            alphaColor = m_Particles[i].startColor;
            // Particle positions are turned into world space before the parent world is queried.
            if (_world.IsOpen(transform.TransformPoint(m_Particles[i].position))) {
                // Fades out by 18 per frame. Below zero the byte cast wraps to a larger value,
                // which the check clamps to 0: 10 - 18 wraps to 248, which exceeds 10, so alpha
                // becomes 0.
                tempAlpha = (byte)(alphaColor.a - alphaFadeStep);
                if (tempAlpha < 0 || tempAlpha > alphaColor.a) { // byte value rollover
                    alphaColor.a = 0;
                } else {
                    alphaColor.a = tempAlpha;
                }
            } else {
                // Fades in by 5 per frame. Past 255 the cast wraps to a smaller value, so 253 + 5
                // gives 2, which is less than 253, and alpha is clamped to 255.
                tempAlpha = (byte)(alphaColor.a + 5);
                if (tempAlpha > 255 || tempAlpha < alphaColor.a) { // byte value rollover
                    alphaColor.a = 255;
                } else {
                    alphaColor.a = tempAlpha;
                }
            }

            m_Particles[i].startColor = alphaColor;
        }

        m_System.SetParticles(m_Particles, numParticlesAlive);
    }

    void InitializeIfNeeded() {
        // Reallocates only when the buffer is missing or shorter than maxParticles, so
        // GetParticles can copy every live particle.
        if (m_Particles == null || m_Particles.Length < m_System.maxParticles)
            m_Particles = new ParticleSystem.Particle[m_System.maxParticles];
    }
}
