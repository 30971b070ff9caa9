using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton that controls haptic feedback automatically based on events that happen that we want to 
/// play haptics for.
/// </summary>
public class Haptics : MonoBehaviour
{
    public enum ImpactTypes
    {
        Light,
        Medium,
        Heavy
    }

    public enum SelectionTypes
    {
        SelectionChanged
        // No other types via our API at this time.
    }

    public enum NotificationTypes
    {
        Success,
        Error,
        Warning
    }

    // Catch-all entry for more complex haptic patterns
    private class PatternBeat
    {
        public ImpactTypes ImpactType;
        public float Duration;

        public PatternBeat(ImpactTypes impactType, float duration)
        {
            ImpactType = impactType;
            Duration = duration;
        }
    }

    #region Public Static Methods
    // Single retained instance of this manager, pre-existing in the scene
    public static Haptics Instance
    {
        get { return s_instance; }
    }

    // Call this method to trigger haptic impact for level/weight of user interactions
    public void TriggerImpact(ImpactTypes type)
    {
        // Values outside the enum fall through and play nothing.
        switch (type)
        {
            
            case ImpactTypes.Light:
                _Haptic_TriggerImpact_Light();
                break;
            case ImpactTypes.Medium:
                _Haptic_TriggerImpact_Medium();
                break;
            case ImpactTypes.Heavy:
                _Haptic_TriggerImpact_Heavy();
                break;
        }
    }

    // Call this method to trigger haptic impact in a belt pattern (shudder etc)
    public void TriggerImpactPattern_DotDotDash()
    {
        // Beats are played front to back. Each Duration is the wait after its impact before the
        // next one: light, 120 ms later light, 80 ms later heavy, so the whole pattern spans about
        // 0.2 s.
        StartPattern(new List<PatternBeat>
        {
            new PatternBeat(ImpactTypes.Light, 120f/1000f),
            new PatternBeat(ImpactTypes.Light, 80f/1000f),
            new PatternBeat(ImpactTypes.Heavy, 0f)
        });
    }

    public void StartDrumroll_LightFast()
    {
        // Light impact every 120 ms, about 8 per second, for at most 5 s.
        StartImpactDrumroll(new PatternBeat(ImpactTypes.Light, 120f/1000f));
    }
    public void StartDrumroll_MediumMedium()
    {
        // Medium impact every 220 ms, about 4.5 per second, for at most 5 s.
        StartImpactDrumroll(new PatternBeat(ImpactTypes.Medium, 220f/1000f));
    }
    public void StopDrumroll()
    {
        StopActiveDrumroll();
    }

    // Call this method to trigger haptic impact for list movement / element focus change
    public void TriggerSelection(SelectionTypes type)
    {
        switch (type)
        {
            case SelectionTypes.SelectionChanged:
                _Haptic_TriggerSelectionChange();
                break;
        }
    }

    // Call this method to trigger haptic notifications for Success/Error etc
    public void TriggerNotification(NotificationTypes type)
    {
        switch (type)
        {
            case NotificationTypes.Success:
                _Haptic_TriggerSNotification_Success();
                break;
            case NotificationTypes.Error:
                _Haptic_TriggerSNotification_Error();
                break;
            case NotificationTypes.Warning:
                _Haptic_TriggerSNotification_Warning();
                break;
        }
    }

    // Run any of these calls to prime app memory with the taptic generators for certain types
    // Note, this is only needed if user will not be interacting OFTEN (like a new screen/part of app)
    // For typically used screens or interaction modes, there is no point to add these calls
    public void Prewarm_ImpactGenerators()
    {
        _Haptic_PrepareGenerator_ImpactLight();
        _Haptic_PrepareGenerator_ImpactMedium();
        _Haptic_PrepareGenerator_ImpactHeavy();
    }
    public void Prewarm_SelectionGenerator()
    {
        _Haptic_PrepareGenerator_Selection();
    }
    public void Prewarm_NotifGenerator()
    {
        _Haptic_PrepareGenerator_Notification();
    }

    #region Debug Dev Hooks
    // Development helpers
    public void DEV_TriggerImpact_Light()
    {
        s_instance.TriggerImpact(ImpactTypes.Light);
    }
    public void DEV_TriggerImpact_Medium()
    {
        s_instance.TriggerImpact(ImpactTypes.Medium);
    }
    public void DEV_TriggerImpact_Heavy()
    {
        s_instance.TriggerImpact(ImpactTypes.Heavy);
    }
    public void DEV_TriggerImpact_Pattern1()
    {
        s_instance.TriggerImpactPattern_DotDotDash();
    }

    // Development helpers
    public void DEV_TriggerSelect_SelChanget()
    {
        s_instance.TriggerSelection(SelectionTypes.SelectionChanged);
    }

    // Development helpers
    public void DEV_TriggerNotif_Success()
    {
        s_instance.TriggerNotification(NotificationTypes.Success);
    }
    public void DEV_TriggerNotif_Error()
    {
        s_instance.TriggerNotification(NotificationTypes.Error);
    }
    public void DEV_TriggerNotif_Warning()
    {
        s_instance.TriggerNotification(NotificationTypes.Warning);
    }
    #endregion
    #endregion

    #region IPhone5 Fallback noHaptics
    /// <summary>
    /// Every platform call in this region is an empty body, so the public triggers and prewarm
    /// calls have no tactile effect in this build while the timing logic still runs.
    /// </summary>
    private static void _Haptic_Init() { }

    private static void _Haptic_PrepareGenerator_ImpactLight() { }
    private static void _Haptic_PrepareGenerator_ImpactMedium() { }
    private static void _Haptic_PrepareGenerator_ImpactHeavy() { }

    private static void _Haptic_TriggerImpact_Light() { }
    private static void _Haptic_TriggerImpact_Medium() { }
    private static void _Haptic_TriggerImpact_Heavy() { }

    private static void _Haptic_PrepareGenerator_Selection()
    { }

    private static void _Haptic_TriggerSelectionChange() { }

    private static void _Haptic_PrepareGenerator_Notification() { }

    private static void _Haptic_TriggerSNotification_Success() { }
    private static void _Haptic_TriggerSNotification_Error() { }
    private static void _Haptic_TriggerSNotification_Warning() { }
    #endregion

    #region Lifecycle
    private static Haptics s_instance = null;

    /// <summary>
    /// The most recently awakened component replaces any earlier one as Instance; earlier ones stay
    /// alive and still run their own Update.
    /// </summary>
    private void Awake()
    {
        // Register base instance of haptics as most-recently-created in chain
        s_instance = this;

        // Prewarm X-Code Objective-C / Swift to watch for haptic trips to play...
        _Haptic_Init();
    }
    private void Update()
    {        
        // Beat-check the pattern to trigger the platform for tries
        if (m_patternIsPlaying && Time.unscaledTime >= m_timeOfNextPatternBeat)
        {
            TriggerNextPatternBeat();
        }

        // Beat-check the drumroll to trigger the platform for tries
        if (m_drumrollIsPlaying)
        {
            // Safety check in case client delegated or we lost the call somehow
            if (Time.unscaledTime >= m_drumrollSafetyStopTime)
            {
                StopActiveDrumroll();
            }
            // Beat-turnover for normal handling
            else if (Time.unscaledTime >= m_timeOfNextDrumrollBeat)
            {
                TriggerNextDrumrollBeat();
            }
        }

    }

    private void OnApplicationPause(bool pauseStatus)
    {
    }
    #endregion

    #region Patterns
    private Queue<PatternBeat> m_patternQueue = new Queue<PatternBeat>();
    private bool m_patternIsPlaying;
    private float m_timeOfNextPatternBeat;

    /// <summary>
    /// Starting a pattern stops any drumroll and discards any beats still queued, so only one
    /// sequence ever plays at a time. An empty list plays nothing and leaves the pattern flag
    /// unchanged.
    /// </summary>
    private void StartPattern(List<PatternBeat> pattern)
    {
        // Kill any ongoing playback of other queued types since we have a fresher/new signal
        if (m_drumrollIsPlaying)
        {
            StopActiveDrumroll();
        }

        // Clear the current active pattern 
        m_patternQueue.Clear();

        // Sets up the next pattern
        foreach (var patternBeat in pattern)
        {
            m_patternQueue.Enqueue(patternBeat);
        }

        // Play the first bit of content
        TriggerNextPatternBeat();
    }
    private void StopPattern()
    {
        m_patternQueue.Clear();
        m_patternIsPlaying = false;
        m_timeOfNextPatternBeat = 0f;
    }
    /// <summary>
    /// Plays one queued beat and schedules the next one Duration seconds later on unscaled time, so
    /// a paused or slowed timeScale does not stretch the rhythm.
    /// </summary>
    private void TriggerNextPatternBeat()
    {
        // No content to play...we messed up
        if (m_patternQueue.Count == 0)
        {
            return;
        }

        // Trigger the current "next beat"
        PatternBeat currentBeat = m_patternQueue.Dequeue();
        // Logs at warning level on every pattern beat, which includes the dot-dot-dash call.
        Debug.LogWarning(currentBeat.ImpactType + ", " + currentBeat.Duration + " @ " + Time.unscaledTime);
        TriggerImpact(currentBeat.ImpactType);

        // Calculate the next soonest time to play the impact
        m_timeOfNextPatternBeat = Time.unscaledTime + currentBeat.Duration;

        // Clean-up flags to mark pattern not-playing, waiting for future patterns
        if (m_patternQueue.Count == 0)
        {
            StopPattern();
        }
        // Looks like we still have some playback remaining (content point at end of play :) )
        else
        {
            m_patternIsPlaying = true;
        }
    }
    #endregion

    #region Drumrolls
    private PatternBeat m_drumrollBeat;        // the drum beat to play
    private bool m_drumrollIsPlaying;          // whether the drumroll is engaged
    private float m_timeOfNextDrumrollBeat;    // next time to loop 
    /// <summary>
    /// Seconds of unscaled time after a drumroll starts before Update forces it off.
    /// </summary>
    private const float c_drumrollSafetyTimer = 5f; // notionally long amount to wait before forcing a close on drumroll
    private float m_drumrollSafetyStopTime;    // when must it happen

    /// <summary>
    /// A drumroll replaces any pattern and repeats its beat until StopDrumroll or the 5 s safety
    /// stop. Calling it again restarts the 5 s window and plays a beat right away.
    /// </summary>
    private void StartImpactDrumroll(PatternBeat loopingBeat)
    {
        // Kill any ongoing pattern playback since we have a fresher/new signal
        if (m_patternIsPlaying)
        {
            StopPattern();
        }

        m_drumrollBeat = loopingBeat;
        m_drumrollIsPlaying = true;
        m_drumrollSafetyStopTime = Time.unscaledTime + c_drumrollSafetyTimer;
        TriggerNextDrumrollBeat();
    } 
    /// <summary>
    /// A null beat means the drumroll was stopped; returning here keeps a stale call from firing.
    /// </summary>
    private void TriggerNextDrumrollBeat()
    {
        // No content to play...we messed up
        if (m_drumrollBeat == null)
        {
            return;
        }

        TriggerImpact(m_drumrollBeat.ImpactType);
        
        // Increment to play again at some point
        m_timeOfNextDrumrollBeat = Time.unscaledTime + m_drumrollBeat.Duration;
    }
    private void StopActiveDrumroll()
    {
        m_drumrollIsPlaying = false;
        m_drumrollBeat = null;
    }
    #endregion
}
