/*
 * Tracks a fury level between 0 and 1 and shows it on a fill bar every frame. IncreaseFury adds
 * fury and restarts a countdown, and once that countdown reaches zero the level drains at a fixed
 * rate per second. Damage taken subtracts fury straight away. SetConstraints can link another
 * meter, and each Update then clamps this level against the linked one. Start replaces the field
 * defaults with values from CoreValues, except the gain multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFuryMeter : MonoBehaviour
{
    [SerializeField] private Image m_furyFillBar;

    [SerializeField] private DrateLinMeshPro m_knightNameField;

    private float m_furyLossRatePerSec = 0.1f; // lose 100% every X seconds once passive loss started
    private float m_dammageFuryDecreaseMultiplier = 0.01f; // a percentage of dealth dammage that is removed from fury received of that value
    private float m_timeBeforeStartFuryLoss = 2.0f; // Seconds before fury starts being lost
    private float m_furyMeterGainMultiplier = 1.0f;

    private float m_furyDamageMultiplier = 2;

    private float m_furyPercentage = 0;

    private float m_timerUntilStartFuryLoss = 0;

    public enum ConstraintMode
    {
        Unconstrained,
        KeepLessThan,
        KeepMoreThan
    };

    private float m_contraintFraction = 1.0f;

    private ConstraintMode m_constraintMode = ConstraintMode.Unconstrained;

    private HUDFuryMeter m_linkedFuryMeter = null;
    private float m_constraintDelta = 0;
    // Use this for initialization
    void Start()
    {
        m_timeBeforeStartFuryLoss = CoreValues.Get().MultiplayerValues.TimeBeforeFuryMeterLoss;
        m_furyLossRatePerSec = CoreValues.Get().MultiplayerValues.FuryLossPerSeconds;
        m_dammageFuryDecreaseMultiplier = CoreValues.Get().MultiplayerValues.DammageFuryDecreaseMultiplier;
        m_furyDamageMultiplier = CoreValues.Get().MultiplayerValues.FuryDamageMultiplier;
    }

    // Update is called once per frame
    void Update()
    {
        // Clamping at 0 makes the exact equality test below reliable, because Mathf.Max returns
        // the literal 0 once the countdown has run out.
        m_timerUntilStartFuryLoss = Mathf.Max(0, m_timerUntilStartFuryLoss - Time.deltaTime);
        if (m_timerUntilStartFuryLoss == 0)
        {
            // With a rate of 0.1, a full meter empties in 10 seconds of passive loss.
            m_furyPercentage = Mathf.Max(0, m_furyPercentage - m_furyLossRatePerSec * Time.deltaTime);
        }

        // The clamp runs after passive loss, so it sets the final value shown this frame. Either
        // constrained mode implies a linked meter, because SetConstraints sets the mode only
        // together with a non-null target.
        switch (m_constraintMode)
        {
            case ConstraintMode.KeepLessThan:
                {
                    // With fraction 0.5 and delta 0.1 and the linked meter at 0.8, this meter is
                    // held at or below 0.3. It is clamped to 0 when the linked meter is low.
                    m_furyPercentage = Mathf.Max(0, Mathf.Min(1, Mathf.Min(m_furyPercentage, m_linkedFuryMeter.GetFuryPercentage() * m_contraintFraction - m_constraintDelta)));
                    break;
                }
            case ConstraintMode.KeepMoreThan:
                {
                    // With fraction 0.5 and delta 0.1 and the linked meter at 0.4, this meter is
                    // held at or above 0.3.
                    m_furyPercentage = Mathf.Min(1, Mathf.Max(m_furyPercentage, m_linkedFuryMeter.GetFuryPercentage() * m_contraintFraction + m_constraintDelta));
                    break;
                }
        }


        m_furyFillBar.fillAmount = m_furyPercentage;
    }

    public void IncreaseFury(float percentage)
    {
        // The gain is scaled and capped at full. For example, 0.2 with a multiplier of 1.5 adds
        // 0.3. Any gain restarts the countdown and pauses the drain.
        m_furyPercentage = Mathf.Min(1, m_furyPercentage + m_furyMeterGainMultiplier * percentage);

        // wait a bit before fury starts lossing
        m_timerUntilStartFuryLoss = m_timeBeforeStartFuryLoss;
    }

    public float GetFuryPercentage()
    {
        return m_furyPercentage;
    }

    public void ApplyDamageTakeFury(float dammage)
    {
        // Damage of 20 with a multiplier of 0.01 removes 0.2. This does not restart the loss
        // countdown.
        m_furyPercentage = Mathf.Max(0, m_furyPercentage - (dammage * m_dammageFuryDecreaseMultiplier));
    }

    public float GetFuryDamageMultiplier()
    {
        const float minMultiplier = 1.0f;
        // Interpolates linearly from 1 up to the configured maximum. With a maximum of 2 and fury
        // at 0.5 this gives 1.5, and an empty meter gives 1.
        float furyMultiplier = minMultiplier + ((m_furyDamageMultiplier - minMultiplier) * m_furyPercentage);
        return furyMultiplier;
    }

    public void SetKnightName(string name)
    {
        m_knightNameField.text = name;
    }

    public void SetFuryMeterGainMultiplier(float furyMeterGainMultiplier)
    {
        m_furyMeterGainMultiplier = furyMeterGainMultiplier;
    }

    public void SetConstraints(ConstraintMode constraint, HUDFuryMeter target, float fraction, float delta)
    {
        // A null target leaves any earlier constraint in place.
        if (target == null)
        {
            return;
        }

        m_linkedFuryMeter = target;
        m_constraintMode = constraint;
        m_contraintFraction = fraction;
        m_constraintDelta = delta;
    }

}
