/*
 * Shows an animated warning reticle over a highlighted transform while a moving transform closes
 * on an end point. Init must run first: it gathers line images, caches the HUD and camera, anchors
 * to the lower-left corner and hides the UI. ShowAndAnimate records the target and its starting
 * distance and sets the waiting state. LateUpdate then positions the reticle each frame. Once the
 * mover has covered the start-padding fraction of the distance, LateUpdate shows the UI and drives
 * every curve from a progress of 0 to 1. UpdateColor builds a key colour from the two fury values,
 * and EndAndHide turns the reticle off and hides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//	UI for the new multi-player melee warning effect
[ExecuteInEditMode]
public class HUDMPMeleeWarning : MonoBehaviour
{
	//	Helper
	enum AnimState
	{
		Off,
		WaitingForPadding,
		InProgress,
		EndPadding
	}

	//	Inspector vars
	[SerializeField]
	private GameObject m_visibleRoot = null;
	[SerializeField]
	private RectTransform[] m_lines = null;
	[SerializeField]
	private RectTransform[] m_secondaryLines = null;
	[SerializeField]
	private CanvasGroup m_secondaryLinesCanvas = null;
	[SerializeField]
	private Transform m_rotationRoot = null;
	[SerializeField]
	private CanvasGroup m_alphaRoot = null;
	[SerializeField]
	private Transform m_centerIcon = null;
	[SerializeField]
	private Image m_centerGlow = null;
	
	/// <summary>
	/// Progress reaches 1 when the mover is still this fraction of the initial distance from its
	/// end point.
	/// </summary>
	[SerializeField, Tooltip( "Distance from the moving target to his destination, at which our animations will end at." )]
	private float m_fractionPaddingEnd = 0.015f;
	/// <summary>
	/// The UI stays hidden until the mover has covered this fraction of the initial distance.
	/// </summary>
	[SerializeField]
	private float m_fractionPaddingStart = 0.4f;

	[SerializeField, Header( "Animation Setup:" )]
	private AnimationCurve m_lineLengthCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_lineWidthCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_lineAlphaCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_xPivotCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_rotationSpeedCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_iconScale = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_lineColorCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_secondaryLinesLength = AnimationCurve.Linear( 0, 0, 1, 1 );
	[SerializeField]
	private AnimationCurve m_secondaryLinesAlpha = AnimationCurve.Linear( 0, 0, 1, 1 );
	[Tooltip( "Control the purple amount as the player-to-opponent fury ratio changes." )]
	[SerializeField]
	private AnimationCurve m_keyColorBlendCurve = AnimationCurve.Linear( 0, 0, 1, 1 );
	private Color m_playerColor = new Color( 0.08f, 0.47f, 0.74f );
	private Color m_enemyColor = new Color( 0.94f, 0.16f, 0.16f );
	private const float m_blendWhiteFactor = 0.4f; // The brighter we want en general
	private const float m_subLinesColorIntensity = 0.7f;
	private const float m_iconGlowColorIntensity = 0.7f;

	[SerializeField, Range( 0f, 100f )]
	private float m_DEBUG_enemyFury;
	[Range( 0f, 100f )]
	[SerializeField]
	private float m_DEBUG_playerFury;
	[SerializeField, Header( "DEV TESTING:" )]
	private float m_testDuration = 3f;

	private float m_DEV_savedWidth;
	private float m_DEV_savedHeight;
	private float m_DEV_savedXPivot;

	//	Member vars
	private Image[] m_lineImages;
	private Image[] m_secondaryImages;
	private RectTransform m_myRectTrans;
	private Image m_centreIconImage;
	private Transform m_highlightTransform;
	private Transform m_targetRootTransform;
	/// <summary>
	/// Distance from mover to end point when ShowAndAnimate ran; progress is measured against it,
	/// and it is 0 without a target.
	/// </summary>
	private float m_initialSeparation;
	private Vector3 m_targetEndPoint = Vector3.zero;
	private HUD m_HUD;
	private Camera m_Cam;

	private bool m_initialised;
	private bool m_hasTarget;
	private AnimState m_animState;
	/// <summary>
	/// Tint used by every UpdateAnims colour; white until UpdateColor runs.
	/// </summary>
	private Color m_keyColor = Color.white;

	public bool IsVisible()
	{
		return m_visibleRoot.activeInHierarchy;
	}

	public void Init()
	{
		m_lineImages = new Image[ m_lines.Length ];
		m_secondaryImages = new Image[ m_secondaryLines.Length ];
		for( int i = 0; i < m_lines.Length; ++i )
			m_lineImages[i] = m_lines[i].GetComponent<Image>();
		for( int i = 0; i < m_secondaryLines.Length; ++i )
			m_secondaryImages[i] = m_secondaryLines[i].GetComponent<Image>();

		m_HUD = Game.GetInstance().GetHUD();
		m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
		m_myRectTrans = GetComponent<RectTransform>();
		// Both anchors at the lower-left corner, so the anchoredPosition set in LateUpdate is
		// measured from that corner.
		m_myRectTrans.anchorMin = Vector2.zero;
		m_myRectTrans.anchorMax = Vector2.zero;
		// Replaces the inspector value with the visible root's own CanvasGroup, so the alpha curve
		// fades that root.
		m_alphaRoot = m_visibleRoot.GetComponent<CanvasGroup>();
		m_centreIconImage = m_centerIcon.GetComponent<Image>();

		HideUI();

		m_initialised = true;
	}

	//	Public (outside from this class) interfaces:
	//	Show the UI, if not already shown, and begin the animation
	public void ShowAndAnimate( Transform highlightTransform, Transform movingTransform, Vector3 worldPosOfTargetEndPoint )
	{
		m_targetRootTransform = movingTransform;
		m_hasTarget = ( m_targetRootTransform != null );
		m_highlightTransform = highlightTransform;
		m_targetEndPoint = worldPosOfTargetEndPoint;
		m_initialSeparation = m_hasTarget ? Vector3.Distance( m_targetEndPoint, m_targetRootTransform.position ) : 0f;

		// Only sets the waiting state; the UI stays hidden until LateUpdate sees enough progress.
		BeginAnimation();

		gameObject.SetActive( true );

		// Hack
		if( Game.GetInstance().GetPlayer().Ref.IsValid() )
			PTAudio.GetInstance().Play( "Player_DmgImminent", Game.GetInstance().GetPlayer().Ref.Attackable.transform.position, false );
	}

	public void UpdateColor( float enemyFury, float playerFury )
	{
		// The player's share of total fury, e.g. enemy 30 and player 10 gives 0.25; with both at
		// zero it stays even at 0.5.
		float fury = 0.5f;
		if( enemyFury > 0.0f || playerFury > 0.0f )
			fury = playerFury / ( playerFury + enemyFury );

		Color mainColor = Color.Lerp( m_enemyColor, m_playerColor, m_keyColorBlendCurve.Evaluate( fury ) );
		// Whiteness peaks at an even split and is zero at either extreme, scaled to at most 40%: a
		// ratio of 0.25 gives 0.5 × 0.4 = 0.2.
		float blendWhiteAmount = 1.0f - ( Mathf.Abs( fury - 0.5f ) * 2.0f ); // Very basic, faster than something from an animcurve.
		m_keyColor = Color.Lerp( mainColor, Color.white, blendWhiteAmount * m_blendWhiteFactor );
	}

	// End the animation (stop timed animating) and hide the UI
	public void EndAndHide()
	{
		EndAndHideHUD();
	}

	private void BeginAnimation()
	{
		m_animState = AnimState.WaitingForPadding;

		if( null == m_lineImages ) return; // hasn't been inited yet.
		if( null == m_visibleRoot ) return; // hasn't been allocated from the pool
	}

	private void EndAndHideHUD()
	{
		m_animState = AnimState.Off;

		// HideUI reads m_lineImages, so it must not run before Init has built it.
		if( null == m_lineImages ) return; // hasn't been inited yet.
		if( null == m_visibleRoot ) return; // hasn't been allocated from the pool

		// Hide, if needed.
		HideUI();
	}

	private void LateUpdate()
	{
		// A destroyed mover compares equal to null here, which stops all further updates.
		if( m_targetRootTransform == null )
			m_hasTarget = false;

		if( !m_initialised || !m_hasTarget ) 
			return; // Not initialised
		if( AnimState.Off == m_animState ) 
			return; // No attack locked / timer inactive (could be in fade, but doesn't matter)

		Vector3 targetScreenPos = GetTargetScreenPos();
		Vector2 targetCanvasPos = m_HUD.ScreenCoordsToCanvasCoords( new Vector2( targetScreenPos.x, targetScreenPos.y ) );

		// A non-positive depth means the point is behind the camera, so the reticle is pushed far
		// off screen rather than mirrored.
		if( targetScreenPos.z <= 0 )
			targetCanvasPos.y = 5000; // Force offscreen

		m_myRectTrans.anchoredPosition = targetCanvasPos;

		switch( m_animState )
		{
			case AnimState.Off:
				break;

			case AnimState.WaitingForPadding:
				float progress = GetProgressFraction();
				if( progress >= 0.0f )
				{
					ShowUI();

					m_animState = AnimState.InProgress;

					// Animating on the same frame that shows the UI means its first visible frame
					// is already posed by the curves.
					UpdateAnims( progress, Time.deltaTime );
				}
				break;

			case AnimState.InProgress:
				float progress2 = GetProgressFraction();
				UpdateAnims( progress2, Time.deltaTime );
				break;

			case AnimState.EndPadding:
				break;

			default:
				break;
		}
	}

	private void ShowUI()
	{
		// Show
		m_visibleRoot.SetActive( true );
		for( int i = 0; i < m_lineImages.Length; ++i )
			m_lineImages[i].enabled = true;
	}

	private void HideUI()
	{
		m_visibleRoot.SetActive( false );
		for( int i = 0; i < m_lineImages.Length; ++i )
			m_lineImages[i].enabled = false;
	}

	private void UpdateAnims( float progress, float deltaTime )
	{
		//	Lines
		float length = m_lineLengthCurve.Evaluate( progress );
		float width = m_lineWidthCurve.Evaluate( progress );
		float xPivot = m_xPivotCurve.Evaluate( progress );
		float rotationSpeed = m_rotationSpeedCurve.Evaluate( progress );
		for( int i = 0; i < m_lines.Length; ++i )
		{
			m_lines[i].pivot = new Vector2( xPivot, m_lines[i].pivot.y );
			m_lines[i].sizeDelta = new Vector2( length, width );
			Color tmpCol = Color.Lerp( Color.white, m_keyColor, m_lineColorCurve.Evaluate( progress ) );
			m_lineImages[i].color = tmpCol;
		}
		// Rotation accumulates, with the curve value treated as degrees per second.
		m_rotationRoot.Rotate( 0.0f, 0.0f, rotationSpeed * deltaTime );

		//	Secondary screen-spanning lines
		float secondaryLength = m_secondaryLinesLength.Evaluate( progress );
		float secondaryAlpha = m_secondaryLinesAlpha.Evaluate( progress );
		for( int i = 0; i < m_secondaryLines.Length; ++i )
		{
			m_secondaryLines[ i ].sizeDelta = new Vector2( secondaryLength, m_secondaryLines[i].sizeDelta.y );
			// Secondary lines sit at a fixed 70% of the way from white to the key colour.
			m_secondaryImages[ i ].color = Color.Lerp( Color.white, m_keyColor, m_subLinesColorIntensity );
		}
		m_secondaryLinesCanvas.alpha = secondaryAlpha;

		//	Root group, icon
		float alpha = m_lineAlphaCurve.Evaluate( progress );
		float iconScale = m_iconScale.Evaluate( progress );
		m_alphaRoot.alpha = alpha;
		m_centerIcon.localScale = new Vector3( iconScale, iconScale, 1 );
		m_centreIconImage.color = m_keyColor;
		m_centerGlow.color = Color.Lerp( Color.white, m_keyColor, m_iconGlowColorIntensity );
	}

	//	Progress is 0 - 1, starting at the start-padding, and ending at the end-padding
	private float GetProgressFraction()
	{
		float currSeparation = Vector3.Distance( m_targetEndPoint, m_targetRootTransform.position );
		// For example, an initial distance of 10 and a current distance of 5 give 0.5; with the
		// default paddings this maps to (0.5 − 0.4) / 0.585 ≈ 0.17. With an initial distance of 0
		// the fraction is 0, so a positive start padding keeps the UI hidden.
		float targetFraction = Mathf.InverseLerp( m_initialSeparation, 0f, currSeparation );

		if( targetFraction < m_fractionPaddingStart )
			return -1.0f;

		return Mathf.InverseLerp( m_fractionPaddingStart, 1f - m_fractionPaddingEnd, targetFraction );
	}

	private Vector3 GetTargetScreenPos()
	{
		// The returned z is depth, which LateUpdate uses to detect a point behind the camera.
		return m_Cam.WorldToScreenPoint( m_highlightTransform.position );
	}
}
