/*
 * Fades a text mesh's alpha in once the screen has gone untouched for a wait time, and fades it
 * out again on a touch or while a dialog or the named tutorial callout is showing. Each Update
 * runs the context check, then the idle timer, then the fade step. BeginFade records a direction
 * and start time, UpdateFading turns these into a 0–1 fraction, and UpdateVisuals maps that
 * fraction through the curve onto the alpha range. m_targetVisibleOrFadingIn keeps a fade from
 * being restarted every frame.
 */
using UnityEngine;
using TMPro;

public class UIIdleTextFader : MonoBehaviour
{
	[SerializeField] private DrateLinMeshPro m_textMesh;
	
	[SerializeField] private float m_waitTime = 1f;
	
	[SerializeField] private float m_fullAlpha = 1f;
	[SerializeField] private float m_fadedAlpha;
	
	[SerializeField] private float m_fadeInTime = 1.5f;
	[SerializeField] private float m_fadeOutTime = 0.35f;
	[SerializeField] private AnimationCurve m_fadeCurve = AnimationCurve.Linear(0f,0f,1f,1f);

	[SerializeField] private UserInteractionFlags m_hidesWhen = new UserInteractionFlags();
	[System.Serializable] public class UserInteractionFlags
	{
		public bool ScreenIsTouched = true;
	}
	
	[SerializeField] private UIContextFlags m_blockedWhen = new UIContextFlags();
	[System.Serializable] public class UIContextFlags
	{
		public bool ADialogIsVisible = true;
		
		public string ThisCalloutIsVisible = "UJ00_FutureMultiplayerCalloutName";
	}
	
	
	
	
	/// <summary>
	/// Starts at float.MinValue so the first idle check sees a huge elapsed time and can fade in
	/// straight away.
	/// </summary>
	private float m_idleSinceTime = float.MinValue;
	
	private bool m_targetVisibleOrFadingIn = false;
	
	private float m_fadeDir = 1f;
	private bool m_fading = false;
	private float m_fadeStartTime = float.MinValue;
	/// <summary>
	/// Last 0–1 progress toward fully visible, read by BeginFade when a fade reverses midway.
	/// </summary>
	private float m_currentCurveFraction;
	private float m_currentFadeDuration;


	private bool Fading { get { return m_fading; } }
	private bool FadingIn { get { return m_fading && m_fadeDir == 1f; } }
	private bool FadingOut { get { return m_fading && m_fadeDir == -1f; } }

	
	
	private void Awake()
	{
	}
	
	private void OnEnable()
	{
		SetToBeginning();
		
		FadeIn();
	}

	
	private void Update()
	{
		// A blocked context fades out text that is visible or fading in, and EnterIdle cannot
		// bring it back while blocked because UpdateIdleState also requires a clear context.
		if( !CheckContextIsClear() && m_targetVisibleOrFadingIn )
			FadeOut();
		
		UpdateIdleState();
		UpdateFading();
	}


	/// <summary>
	/// Returns false when the dialog flag is on and a dialog is active, or when the callout name is
	/// non-empty and matches the displayed callout.
	/// </summary>
	private bool CheckContextIsClear()
	{
		bool prerequisitesAreMet = false;

		if( m_blockedWhen.ADialogIsVisible )
		{
			if( PTUIDialogManager.IsDialogActive() )
				prerequisitesAreMet = true;
		}

		if( !(m_blockedWhen.ThisCalloutIsVisible == string.Empty) )
		{
			if( TutorialCallOut.CurrentlyDisplayedCalloutID != string.Empty 
			    && TutorialCallOut.CurrentlyDisplayedCalloutID == m_blockedWhen.ThisCalloutIsVisible )
				prerequisitesAreMet = true;
		}
		

		if( prerequisitesAreMet )
			return false;

		return true;
	}

	private void UpdateIdleState()
	{
		if( m_hidesWhen.ScreenIsTouched )
		{
			bool userHasInteracted = false;
			
			userHasInteracted = Input.touchCount > 0;
			
			if( userHasInteracted )
				BreakIdle();
		}


		// A touch resets m_idleSinceTime on every frame it is held, so idle begins only after
		// m_waitTime seconds with no touch.
		float timeSinceIdleStarted = Time.time - m_idleSinceTime;

		if( timeSinceIdleStarted > m_waitTime && CheckContextIsClear() )
			EnterIdle();
	}

	private void UpdateFading()
	{
		if( !m_fading )
			return;
		
		float fractionaCompleteness = Mathf.InverseLerp( m_fadeStartTime, m_fadeStartTime + m_currentFadeDuration, Time.time );

		// FadingIn and FadingOut are read before StopFading clears m_fading, because afterwards
		// both return false.
		if( fractionaCompleteness >= 1f ) {
			if( FadingIn )
				SetToEnd();
			else if( FadingOut )
				SetToBeginning();
			
			StopFading();
		} else {
			m_currentCurveFraction = FadingIn ? fractionaCompleteness : 1f - fractionaCompleteness;
			UpdateVisuals( m_currentCurveFraction );
		}
	}

	
	private void EnterIdle()
	{
		if( !m_targetVisibleOrFadingIn )
			FadeIn();
	}
	
	private void BreakIdle()
	{
		m_idleSinceTime = Time.time;

		if( m_targetVisibleOrFadingIn && !FadingOut )
			FadeOut();

		m_targetVisibleOrFadingIn = false;
	}
	
	private void FadeIn()
	{
		BeginFade( forwards: true );
	}

	private void FadeOut()
	{
		BeginFade( forwards: false );
	}

	private void BeginFade( bool forwards )
	{
		m_targetVisibleOrFadingIn = forwards;

		m_currentFadeDuration = forwards ? m_fadeInTime : m_fadeOutTime;
		
		// If we were partially faded, use that as part of our time-to-completeness calculation...
		float additionalElapsedTime = 0f;
		// Reversing mid-fade backdates the start so that visibility carries on from where it was.
		// For example, if a fade-out is at fraction 0.4 and a 1.5 s fade-in begins, the start
		// moves back 0.6 s and the fade-in opens at 0.4.
		if( forwards && FadingOut )
			additionalElapsedTime = m_currentFadeDuration * m_currentCurveFraction;
		else if( !forwards && FadingIn )
			additionalElapsedTime = m_currentFadeDuration * (1f - m_currentCurveFraction);



		m_fadeStartTime = Time.time - additionalElapsedTime;
		
		m_fadeDir = forwards ? +1f : -1f;

		m_fading = true;
	}

	private void StopFading()
	{
		m_fading = false;
	}

	
	private void SetToBeginning()
	{
		m_targetVisibleOrFadingIn = false;
		
		UpdateVisuals( 0f );
	}

	private void SetToEnd()
	{
		m_targetVisibleOrFadingIn = true;
		
		UpdateVisuals( 1f );
	}


	
	/// <summary>
	/// With the linear default curve, faded alpha 0 and full alpha 1, a fraction of 0.5 gives alpha
	/// 0.5. The RGB channels are left unchanged.
	/// </summary>
	private void UpdateVisuals( float fadeFraction )
	{
		float curveFraction = m_fadeCurve.Evaluate( fadeFraction );
		
		float visualAlpha = Mathf.Lerp( m_fadedAlpha, m_fullAlpha, curveFraction );


		Color col = m_textMesh.color;
		
		col.a = visualAlpha;
		
		m_textMesh.color = col;
	}

}
