/*
 * A player cannon built on PlayerCannon's init, aiming, firing and update hooks. Each fire spends
 * one cooldown charge and spreads a burst of pulse projectiles over the charge duration. FireShot
 * arms the burst, UpdateFiringInternal launches pulses as they fall due and calls CancelFiring
 * after the last one, and the cooldown recharges only between bursts. A light brightens with each
 * pulse and fades afterwards with a flicker. Audio moves through aim-start, aim-loop, fire and
 * dry-fire clips, which SwitchAudioState records and LightningAudio plays.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerLightningCannon : PlayerCannon
{
    [SerializeField]
    float m_targetConeAngle = 6.5f;
    [SerializeField]
    AttackDef m_attackDefinition;
    [SerializeField]
    AudioClip m_AimingLoop;
    [SerializeField]
    string m_FirePulseID;
    [SerializeField]
    GameObject m_ImpactEffectPrefab;
    [SerializeField]
    PTPointLight m_LightSource;

    [SerializeField]
    GameObject m_multiplayerProjectilePrefab;

    private PlayerShotRaycaster m_shotRaycaster = new PlayerShotRaycaster();
    private bool m_isFiring;
    private Matrix4x4 m_Matrix;
    private bool m_bValidHit;
    private RaycastHit m_ValidHit = new RaycastHit();

    const float TIME_PER_SHOT_IN_LOOPING_SOUND = 1.0f / 10.0f;
    private float m_fChargeDuration = 1.0f;
    private LightningCannonAudioState m_currentAudioState;
    private LightningCannonAudioState m_prevAudioState;
    private AudioSource m_audioSrc;
    private float m_audioPitch;

    private int m_currentShotCount = 0;
    private float m_pulsesRemaining;
    private float m_timePerPulse;
    private float m_timeToNextPulse;

    private float m_lightFlickerTimer = 0.0f;
    private float m_baseLightIntensity = 1.0f;
    private float m_lightIntensity = 0.0f;

    private List<ParticleSystem> m_ImpactEffectParticles = new List<ParticleSystem>();
    private GameObject m_ImpactEffectInstance = null;
    private bool m_isMultiplayer = false;

    /// <summary>
    /// Pulses per burst. GetPulseDamageScale returns its inverse, so the six pulses of one burst
    /// sum to a scale of 1.
    /// </summary>
    private static float s_pulsesPerCharge = 6.0f;

    public override bool AllowSingleTouch
    {
        get
        {
            return true;
        }
    }

    public static float GetPulseDamageScale()
    {
        return 1.0f / s_pulsesPerCharge;
    }

    protected override void Init(int capacity, float timePerShotReloaded)
    {
        base.Init(capacity, timePerShotReloaded);

        m_audioSrc = GetComponent<AudioSource>();
		m_prevAudioState = LightningCannonAudioState.Idle;
        m_currentAudioState = LightningCannonAudioState.Idle;

        AudioBankSetup audioBankSetup = GetComponent<AudioBankSetup>();
        if (audioBankSetup != null)
        {
            audioBankSetup.Initialize();
        }

        // 1 s spread over 6 pulses gives about 0.167 s between pulses.
        m_timePerPulse = m_fChargeDuration / s_pulsesPerCharge;
        m_pulsesRemaining = s_pulsesPerCharge;
        if( m_MuzzleFlash != null )
            m_MuzzleFlash.Init();

        // The light's configured intensity becomes the base that all later intensities scale from.
        m_baseLightIntensity = m_LightSource.LightData.fIntensity;

        // Read once here; it decides which projectile prefab every pulse uses.
        m_isMultiplayer = GameData.GetInstance().IsMultiplayerActive();
    }

    public override void BeginAiming()
    {
        // Aim audio starts only from Idle or DryFire, so repeated calls while aiming or firing do
        // not restart the clip.
        if (m_currentAudioState == LightningCannonAudioState.Idle || m_currentAudioState == LightningCannonAudioState.DryFire)
        {
            SwitchAudioState(LightningCannonAudioState.AimStart);

            LightningAudio();
        }
    }

    protected override void FireShot()
    {
        m_isFiring = true;
        // Resets the burst: six pulses, with the first due on the next update. Each burst costs a
        // single cooldown charge.
        m_pulsesRemaining = s_pulsesPerCharge;
        m_timeToNextPulse = 0.0f;
        m_CoolDown.ConsumeCharge();

        m_lightFlickerTimer = 0;

        if (m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.AimLoop || m_currentAudioState == LightningCannonAudioState.Fire)
        {
            SwitchAudioState(LightningCannonAudioState.Fire);
            LightningAudio();
        }

        if (m_Recoil)
        {
            m_Recoil.Trigger();
        }

        Haptics.Instance.StartDrumroll_MediumMedium();
    }

    protected override void LateUpdate_Internal(float timeStep)
    {
        if (!m_isFiring)
        {
            // The cooldown is processed only between bursts, so charges do not refill mid-burst.
            m_CoolDown.Process(timeStep, true, false);
        }
    }

    protected override void Update_Internal(float fTimeStep)
    {
        UpdateFiringInternal(fTimeStep);

        // When the aim-start clip is within 0.05 s of its end, it hands over to the aiming loop.
        if ((m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.DryFire) &&
            m_audioSrc.clip.length - m_audioSrc.time <= 0.05f)
        {
            if (m_currentAudioState == LightningCannonAudioState.AimStart)
            {
                SwitchAudioState(LightningCannonAudioState.AimLoop);
                LightningAudio();
            }
            else if (m_currentAudioState == LightningCannonAudioState.DryFire)
            {
                SwitchAudioState(LightningCannonAudioState.Idle);
            }
        }
    }

    void UpdateFiringInternal(float fTimeStep)
    {
        if (m_isFiring)
        {
            m_timeToNextPulse -= Time.deltaTime;
            m_lightFlickerTimer += Time.deltaTime;

            // A loop rather than a test, so a long frame fires every pulse that fell due, up to the
            // pulses left in the burst.
            while (m_timeToNextPulse <= 0.0f && m_pulsesRemaining > 0.0f)
            {
                // fire a pulse!
                if (m_HeatGlow != null)
                {
                    m_HeatGlow.Trigger();
                }

                // In multiplayer, the separate multiplayer prefab is pooled instead of the base
                // projectile.
                GameObject proj = PTPoolManager.AllocFromPool(m_isMultiplayer ? m_multiplayerProjectilePrefab : m_ProjectilePrefab, PTPoolManager.EObjectType.Projectile);
                Player player = Game.GetInstance().GetPlayer();
                Projectile projectile = proj.GetComponent<Projectile>();

                projectile.Launch(m_EndOfBarrel.transform.position, m_vNewPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel);
                projectile.SetLaunchTransform(m_EndOfBarrel.transform);

                // Adding the interval, rather than resetting the timer, keeps pulses on a 0.167 s
                // grid even when frames are uneven.
                m_timeToNextPulse += m_timePerPulse;
                m_pulsesRemaining--;
                PTAudio.GetInstance().Play(m_FirePulseID, transform.position, false);

                // Each pulse raises the light by 6 × frame time, capped at 1. Outside a burst, it
                // falls by 2 × frame time per frame until it reaches 0.
                m_lightIntensity = Mathf.Clamp01(m_lightIntensity + Time.deltaTime * 6.0f);
            }

            if (m_pulsesRemaining <= 0.0f)
            {
                CancelFiring();
            }
        }
        else
        {
            m_lightIntensity = Mathf.Clamp01(m_lightIntensity - Time.deltaTime * 2.0f);
        }

        // The sine and cosine term stays within ±0.08, so the flicker factor ranges from 0.62 to
        // 0.78. Its timer is reset in FireShot and does not advance between bursts.
        float flicker = 0.7f + Mathf.Sin(m_lightFlickerTimer * 19.0f) * 0.2f * (Mathf.Cos(m_lightFlickerTimer * 35.0f) * 0.4f);
        UpdateLightSource(m_baseLightIntensity * m_lightIntensity * flicker);
    }

    void UpdateLightSource(float intensity)
    {
        // The light object is toggled only when its active state changes, and zero intensity
        // switches it off. The stored intensity is the passed value times m_baseLightIntensity.
        bool active = intensity > 0.0f;
        if (m_LightSource)
        {
            if (m_LightSource.gameObject.activeSelf != active)
            {
                m_LightSource.gameObject.SetActive(active);
            }
            m_LightSource.LightData.fIntensity = intensity * m_baseLightIntensity;
        }
    }

    private void SwitchAudioState(LightningCannonAudioState newState)
    {
        if (m_prevAudioState != m_currentAudioState)
        {
            m_prevAudioState = m_currentAudioState;
        }

        m_currentAudioState = newState;
    }

    private void LightningAudio()
    {
        switch (m_currentAudioState)
        {
            case LightningCannonAudioState.AimStart:
                float percent = 0.0f;
                if(m_prevAudioState == LightningCannonAudioState.DryFire)
                {
                    // The dry-fire clip's position is read before the clip is swapped. If 30% of
                    // it has played, the aiming clip starts 70% of the way in.
                    percent = 1.0f - (m_audioSrc.time / m_audioSrc.clip.length);
                }

                m_audioSrc.clip = m_AimingSound;
                m_audioSrc.time = percent * m_audioSrc.clip.length;
                m_audioSrc.loop = false;
                break;
            case LightningCannonAudioState.AimLoop:
                m_audioSrc.clip = m_AimingLoop;
                m_audioSrc.loop = true;
                break;
            case LightningCannonAudioState.Fire:
                m_audioSrc.clip = m_FireSound;
                m_audioSrc.loop = false;

                // Fire switches to Idle before playing, so BeginAiming can start the aim audio
                // again right after a shot.
                SwitchAudioState(LightningCannonAudioState.Idle);
                break;
            case LightningCannonAudioState.DryFire:
                m_audioSrc.clip = m_DryFireSound;
                m_audioSrc.loop = false;

                SwitchAudioState(LightningCannonAudioState.Idle);
                break;
        }

        m_audioSrc.Play();
    }

    /// <summary>
    /// Plays the dry-fire clip only if aim audio was running, and always ends any burst in
    /// progress.
    /// </summary>
    public override void DryFire()
    {
        if (m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.AimLoop)
        {
            SwitchAudioState(LightningCannonAudioState.DryFire);
            LightningAudio();
        }

        CancelFiring();
    }

    /// <summary>
    /// Ends a burst early if called mid-burst. The remaining pulse count is left as it is, and
    /// FireShot resets it on the next fire.
    /// </summary>
    public override void CancelFiring()
    {
        m_isFiring = false;

        UpdateAiming( false, Vector3.zero );

        Haptics.Instance.StopDrumroll();
    }

    public override void SetCrosshairState(bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor = 0.0f, float zoomTimer = -1.0f)
    {
        // Shows the HUD's gatling-cannon crosshair type for this weapon.
        Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon, isActive, screenPos, colorLerp, overheatFactor, zoomTimer);
    }

    public override void OnEnterPause()
    {
        m_audioSrc.Pause();
    }

    public void OnDestroy()
    {
        // Stops the haptic drumroll, so a burst cut short by destruction does not leave it
        // running.
        Haptics.Instance.StopDrumroll();
    }
}
