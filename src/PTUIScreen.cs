using UnityEngine;

/// <summary>
/// Base of every screen. PTUIScreenManager registers the screens found under a loaded
/// PTUIScreenGroup, finds them by ScreenName and drives their state: InternalEnter fades the screen
/// in until it is Active, InternalBeginExit fades it out, InternalExit hides it. The fade value
/// runs from 0 (hidden) to 1 (shown) in real time and sets the alpha of the screen's CanvasGroup.
/// </summary>
public class PTUIScreen : MonoBehaviour
{
	/// <summary>
	/// The name the manager activates this screen by.
	/// </summary>
	public string ScreenName = string.Empty;

	[SerializeField]
	private float m_fFadeTime = 0.25f;

	protected PTUIScreenState m_eScreenState = PTUIScreenState.Inactive;

	private float m_fFadeValue = 0.0f;
	private CanvasGroup m_CanvasGroup = null;

	/// <summary>
	/// Called once when the screen's group has loaded; the screen starts hidden.
	/// </summary>
	public virtual void InternalInit()
	{
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_fFadeValue = 0.0f;
		ApplyFade();
		SetState(PTUIScreenState.Inactive);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Called while the previous screen starts its exit, before this screen enters.
	/// </summary>
	public virtual void BeginEnter()
	{
	}

	public virtual void InternalEnter(PTUIScreenActivate eScreenActivate)
	{
		gameObject.SetActive(true);
		// A skipped fade starts full; the state still becomes Active on the next process, after
		// the manager has handled the screen's entry.
		m_fFadeValue = (eScreenActivate == PTUIScreenActivate.SkipFadeIn) ? 1.0f : 0.0f;
		ApplyFade();
		SetState(PTUIScreenState.FadingIn);
		Enter();
	}

	public virtual void Enter()
	{
	}

	public void InternalProcess(float fTimeStep)
	{
		if (m_eScreenState == PTUIScreenState.FadingIn)
		{
			m_fFadeValue = Mathf.Min(1.0f, m_fFadeValue + GetFadeStep(fTimeStep));
			if (m_fFadeValue >= 1.0f)
			{
				SetState(PTUIScreenState.Active);
				PTInterventionSystem.CheckTriggers(ScreenName, PTUIInterventionTriggerPoint.ScreenEntered);
				PTInterventionSystem.CheckCompletion(ScreenName, PTUIInterventionTriggerPoint.ScreenEntered, string.Empty);
			}
			ApplyFade();
		}
		else if (m_eScreenState == PTUIScreenState.FadingOut)
		{
			m_fFadeValue = Mathf.Max(0.0f, m_fFadeValue - GetFadeStep(fTimeStep));
			ApplyFade();
		}

		Process(fTimeStep);
	}

	public virtual void Process(float fTimeStep)
	{
	}

	public virtual void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
	{
		BeginExit(eScreenActivate);
		if (eScreenActivate == PTUIScreenActivate.SkipFadeOut)
		{
			m_fFadeValue = 0.0f;
			ApplyFade();
		}
		SetState(PTUIScreenState.FadingOut);
	}

	public virtual void BeginExit(PTUIScreenActivate eScreenActivate)
	{
	}

	public void InternalExit(PTUIScreenActivate eScreenActivate)
	{
		Exit();
		m_fFadeValue = 0.0f;
		ApplyFade();
		SetState(PTUIScreenState.Inactive);
		gameObject.SetActive(false);
	}

	public virtual void Exit()
	{
	}

	/// <summary>
	/// Called before the screen's group is unloaded.
	/// </summary>
	public void Deinit()
	{
		SetState(PTUIScreenState.Inactive);
	}

	/// <summary>
	/// True while the screen is coming in, or going out and not yet hidden.
	/// </summary>
	public bool IsFading()
	{
		return m_eScreenState == PTUIScreenState.FadingIn ||
			(m_eScreenState == PTUIScreenState.FadingOut && m_fFadeValue > 0.0f);
	}

	public float GetFadeValue()
	{
		return m_fFadeValue;
	}

	public PTUIScreenState GetState()
	{
		return m_eScreenState;
	}

	public void SetState(PTUIScreenState eState)
	{
		m_eScreenState = eState;
	}

	public string GetName()
	{
		return ScreenName;
	}

	private float GetFadeStep(float fTimeStep)
	{
		return (m_fFadeTime > 0.0f) ? fTimeStep / m_fFadeTime : 1.0f;
	}

	private void ApplyFade()
	{
		if (m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = m_fFadeValue;
		}
	}
}
