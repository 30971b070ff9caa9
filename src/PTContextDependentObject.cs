/*
 * Base component for objects that adapt to the current input method. Awake, Start and OnEnable
 * each call Init while m_initialised is false, then refresh if m_refreshWhen names that point. A
 * refresh reads ControlsManager into a ContextFlags and hands it to the subclass's Refresh.
 */
using UnityEngine;
using PT;

public abstract class PTContextDependentObject : MonoBehaviour
{
    [SerializeField] RefreshPoints m_refreshWhen = RefreshPoints.OnEnable;

    public enum RefreshPoints
    {
        Awake,
        Start,
        OnEnable,
        /// <summary>
        /// With Manual, no lifecycle method refreshes, so something must call
        /// CheckContextAndRefresh.
        /// </summary>
        Manual
    }

    protected class ContextFlags
    {
        public bool iPadProPencilInUse;
        public bool Mouse;
        public bool FingerTouch;
        public bool TVOSRemote;
    }

    protected bool m_initialised = false;

    protected abstract void Init();
    protected abstract void Refresh(ContextFlags contextFlags);  //Detect current context, and refresh accordingly 

    public void CheckContextAndRefresh()
    {
        // A new flag set is built on every call, with each flag computed separately.
        ContextFlags context = new ContextFlags();
        //Note that iPad Pro and Pencil should be mutually exclusive
        context.iPadProPencilInUse = ControlsManager.OnOrEmulatingIOS() && ControlsManager.State.StylusInUse();
        context.Mouse = ControlsManager.State.MouseInUse();
        context.FingerTouch = ControlsManager.State.TouchInUse();
        context.TVOSRemote = ControlsManager.OnOrEmulatingTVOS();

        Refresh(context);
    }

    void Awake()
    {
        if (!m_initialised)
            Init();
        if(m_refreshWhen == RefreshPoints.Awake)
            CheckContextAndRefresh();

    }

    void Start()
    {
        if (!m_initialised)
            Init();

        if(m_refreshWhen == RefreshPoints.Start)
            CheckContextAndRefresh();
    }

    /// <summary>
    /// Unity runs OnEnable on every enable, so the default OnEnable setting refreshes each time the
    /// object is re-enabled, not only once.
    /// </summary>
    void OnEnable()
    {
        if (!m_initialised)
            Init();

        if(m_refreshWhen == RefreshPoints.OnEnable)
            CheckContextAndRefresh();
    }
}
