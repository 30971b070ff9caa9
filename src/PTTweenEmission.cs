using UnityEngine;

/// <summary>
/// Drives the constant emission rate of the attached ParticleSystem with the tween curve,
/// scaled by the base emission rate.
/// </summary>

[RequireComponent(typeof(ParticleSystem))]
public class PTTweenEmission : PTTweenerWithCurve
{
    private ParticleSystem m_particles = null;

    [SerializeField]
    private float m_baseEmissionRate = 10.0f;

    protected override void Awake()
    {
        base.Awake();

        m_particles = GetComponent<ParticleSystem>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Applied immediately on enable so the emission rate matches the tween value before the
        // first Update.
        ApplyValue();
    }

    protected override void ApplyValue()
    {
        // The emission module is a view onto the particle system, and the curve is a copy that
        // must be assigned back for changes to take effect.
        ParticleSystem.EmissionModule emission = m_particles.emission;

        ParticleSystem.MinMaxCurve rateOverTime = emission.rateOverTime;

        // Forcing Constant mode with equal min and max keeps the rate exactly at curve value times
        // base rate; for example a curve value of 0.5 with base 10 gives 5 per second.
        rateOverTime.mode = ParticleSystemCurveMode.Constant;
        float emission_rate = GetTweenValue() * m_baseEmissionRate;
        rateOverTime.constantMax = emission_rate;
        rateOverTime.constantMin = emission_rate;

        emission.rateOverTime = rateOverTime;
    }
}
