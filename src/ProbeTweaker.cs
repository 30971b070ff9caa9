using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Light Probe tweaker.
/// This class permits the tweaking of *baked* light probes in two ways:
///  1) A colour tint can be applied to the probe colour, so that you can change the feel of your scene after baking light probes.
///  2) The ambient lighting of lightprobes may be adjusted via sky and ground colours.
/// 
/// Attach this component to an entity and hit Snapshot to record the baked source probes.
/// </summary>
public class ProbeTweaker: MonoBehaviour
{
    const int k_coeffsPerComponent = 9;
    /// <summary>
    /// 3 colour channels times 9 coefficients per channel gives 27 floats per probe, stored flat as
    /// probe*27 + channel*9 + coefficient.
    /// </summary>
    const int k_coeffsPerProbe = 27;
    #pragma warning disable 414
    /// <summary>
    /// The snapshot is serialized so the untouched baked values survive. Tweaks are always computed
    /// from these, so applying them again never compounds.
    /// </summary>
    [SerializeField, HideInInspector] float[] m_sourceProbeSnapshot = null;
    #pragma warning restore 414

    [SerializeField, Range(0, 4)]
    float m_intensity = 1.0f;

    [SerializeField]
    Color m_tint = Color.white;

    [SerializeField]
    Color m_sky = Color.black;

    [SerializeField]
    Color m_ground = Color.black;

    /// <summary>
    /// Apply tweaks if needed.
    /// </summary>
    public void Awake()
    {
        ApplyTweaks();
    }

    /// <summary>
    /// Update the Baked Light Probe Snapshot.
    /// </summary>
    public void SnapshotSourceProbes()
    {
        if(LightmapSettings.lightProbes != null && LightmapSettings.lightProbes.bakedProbes != null)
        {
            int nProbes = LightmapSettings.lightProbes.bakedProbes.Length;
            m_sourceProbeSnapshot = new float[nProbes * k_coeffsPerProbe];
            for(int i = 0; i < nProbes; ++i)
            {
                SphericalHarmonicsL2 p = LightmapSettings.lightProbes.bakedProbes[i];
                for(int l = 0; l < 3; ++l)
                {
                    for(int c = 0; c < k_coeffsPerComponent; ++c)
                    {
                        m_sourceProbeSnapshot[i * k_coeffsPerProbe + l * k_coeffsPerComponent + c] = p[l, c];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests to see if the snapshot looks sensible.
    /// </summary>
    public bool HasSourceProbes()
    {
        // Rejects the snapshot when the number of baked probes has changed, for example after a
        // rebake without a new snapshot. Dividing 27n floats by 27 gives n.
        return LightmapSettings.lightProbes != null
            && LightmapSettings.lightProbes.bakedProbes != null
            && m_sourceProbeSnapshot != null
            && m_sourceProbeSnapshot.Length / k_coeffsPerProbe == LightmapSettings.lightProbes.bakedProbes.Length;
    }

    /// <summary>
    /// Applies tint, intensity and sky / ground ambient adjustments to the baked light probes.
    /// </summary>
    public void ApplyTweaks()
    {
        if(HasSourceProbes())
        {
            int nProbes = LightmapSettings.lightProbes.bakedProbes.Length;
            SphericalHarmonicsL2[] tweakedProbes = new SphericalHarmonicsL2[nProbes];

            for(int i = 0; i < nProbes; ++i)
            {
                SphericalHarmonicsL2 p = new SphericalHarmonicsL2();

                for(int l = 0; l < 3; ++l)
                {
                    float tint = 0.0f;

                    if(l == 0) tint = m_tint.r;
                    if(l == 1) tint = m_tint.g;
                    if(l == 2) tint = m_tint.b;

                    for(int c = 0; c < k_coeffsPerComponent; ++c)
                    {
                        // With a white tint and intensity 1, each coefficient keeps its baked
                        // value; a tint of (1, 0.5, 0) halves green and removes red from nothing
                        // but blue.
                        p[l, c] = m_sourceProbeSnapshot[i * k_coeffsPerProbe + l * k_coeffsPerComponent + c] * tint * m_intensity;
                    }

                    float sky = 0.0f;
                    float ground = 0.0f;

                    if(l == 0)
                    {
                        sky = m_sky.r;
                        ground = m_ground.r;
                    }

                    if(l == 1)
                    {
                        sky = m_sky.g;
                        ground = m_ground.g;
                    }

                    if(l == 2)
                    {
                        sky = m_sky.b;
                        ground = m_ground.b;
                    }

                    // Only the first two coefficients per channel are offset, so sky and ground
                    // add a constant term plus a vertical gradient. A sky of 1 with a ground of 0
                    // adds 0.25 to both.
                    p[l, 0] += (sky + ground) * 0.25f;
                    p[l, 1] += (sky - ground) * 0.25f;
                }

                tweakedProbes[i] = p;
            }

            // Replaces the scene's baked probes with a new array; if the snapshot check fails, the
            // probes are left untouched.
            LightmapSettings.lightProbes.bakedProbes = tweakedProbes;
        }
    }
}
