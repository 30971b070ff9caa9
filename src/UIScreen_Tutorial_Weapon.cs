/*
 * Runs an overlay for a weapon tutorial: a finger or mouse hint animation, a crosshair, numbered
 * info texts, an image loaded from Resources and an optional blurred background with a hole over a
 * target point. Enter, a later RefreshScreen call and resuming the app each run SetupScreen, which
 * picks one of three asset sets: the tvOS remote set, the 3D Touch pressure set or the default
 * set. The choice follows the three input properties, which are read again at each call. Process
 * advances the default animation and the ripple particles by hand with unscaled time, so they keep
 * playing when Time.timeScale is zero. The tutorial flow moves the hole, crosshair and texts
 * through the public methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;



/// <summary>
/// Simple screen script.
/// </summary>
public class UIScreen_Tutorial_Weapon : UIScreen
{ 
	[SerializeField]
	private Transform TutorialNodeHandTransform = null;
	[SerializeField]
	private Transform TutorialNodeTextTransform = null;
	[SerializeField]
	private string m_AnimName = string.Empty;
	[SerializeField]
	private bool m_AnimationActive=false;
	[SerializeField]
	private Animation m_Anim= null;
	[SerializeField]
	private AnimationClip m_AnimClip;
    [SerializeField]
    private bool m_ShowFingersOnEnable = true;

	[SerializeField]
    private GameObject m_fingers;

    [SerializeField]
    private ParticleSystem[] m_RippleAnims;

    [SerializeField]
	private bool m_useBlurredBackground = true;

    [SerializeField]
	private GameObject[] m_infoTexts;
    [SerializeField]
    private GameObject m_infoTextsFrame;

    [SerializeField]
    private RectTransform m_CrosshairRectTransform;
    [SerializeField]
    private Image[] m_aCrossHairImageBits;

    [SerializeField]
    private Color m_CrosshairOriginalColor = Color.red;
	
	[SerializeField]
	private RawImage m_WeaponKnightImage;
	[SerializeField]
	private string m_weaponKnightImagePath;

	[SerializeField]
	bool							m_use3DTouchAlternatives;
	[SerializeField]
	ForceTouchBits					m_3DTouchBits = new ForceTouchBits();
	/// <summary>
	/// Editor-set alternatives used when m_use3DTouchAlternatives is on and pressure input is
	/// active: a separate animation and finger object, plus string IDs that ShowInfoText swaps into
	/// the main instruction text.
	/// </summary>
	[System.Serializable]
	public class ForceTouchBits
	{
		[SerializeField]
		public DrateLinStringID		m_mainInstructionalString;
		[SerializeField]
		public Animation			m_Anim_3DTouch;
		[SerializeField]
		public GameObject			m_fingers_3DTouch;
		[FormerlySerializedAs("m_stringIDForTwoFingers")]
		[SerializeField]
		public string				m_stringIDForOther		= "NO_ID";
		[SerializeField]
		public string				m_stringIDFor3DTouch	= "NO_ID";
	};

	[SerializeField]
	bool							m_useTvosRemoteAlternative;
	[SerializeField]
	TvosRemoteAssetContainer		m_tvosAssets = new TvosRemoteAssetContainer();
	/// <summary>
	/// Assets for the tvOS remote. SetupScreen applies them in place of the touch assets, and
	/// ShowInfoText applies the text overrides.
	/// </summary>
	[System.Serializable]
	public class TvosRemoteAssetContainer
	{
		[SerializeField]
		public				UnityEngine.Events.UnityEvent		OnActivate = new UnityEngine.Events.UnityEvent();
		[SerializeField]
		public List<TvosStringOverrides>						m_locOverrides = new List<TvosStringOverrides>();
		[SerializeField]
		public List<GameObject>									m_itemsToEnable = new List<GameObject>();
		[SerializeField]
		public List<GameObject>									m_itemsToDisable = new List<GameObject>();

		/// <summary>
		/// Disabling runs before enabling, so an object found in both lists ends up active. Null
		/// entries are skipped, and OnActivate fires after both lists are done.
		/// </summary>
		public void SetupAssests()
		{
			for (int i = 0; i < m_itemsToDisable.Count; i++)
			{
				if (m_itemsToDisable[i] != null)
				{
					m_itemsToDisable[i].SetActive(false);
				}
			}

			for (int i = 0; i < m_itemsToEnable.Count; i++)
			{
				if (m_itemsToEnable[i] != null)
				{
					m_itemsToEnable[i].SetActive(true);
				}
			}

			OnActivate.Invoke();
		}

		/// <summary>
		/// An override is applied only when it has a target text and a non-empty ID. Each applied
		/// entry changes the string ID and then redraws that text.
		/// </summary>
		public void SetupTextOverride()
		{
			if (m_locOverrides != null)
			{
				for (int i = 0; i < m_locOverrides.Count; i++)
				{
					TvosStringOverrides locOverride = m_locOverrides[i];
					if (locOverride != null && locOverride.m_localisationRef != null && string.IsNullOrEmpty(locOverride.m_locOverrideID) == false)
					{
						locOverride.m_localisationRef.StringID = locOverride.m_locOverrideID;
						locOverride.m_localisationRef.RefreshTextFromStringID();
					}
				}
			}
		}
	};
	[System.Serializable]
	public class TvosStringOverrides
	{
		[SerializeField]
		public DrateLinStringID	m_localisationRef;
		[SerializeField]
		public string			m_locOverrideID	= "NO_ID";
	};

	bool UseMouseAnims				{ get { return PT.ControlsManager.State.MouseInUse(); } }
	/// <summary>
	/// True only on iOS or its emulation, with force touch active and no mouse in use, so using a
	/// mouse always falls back to the finger hints.
	/// </summary>
	bool UsePressureGridAnims		{ get { return PT.ControlsManager.OnOrEmulatingIOS() && ForceTouchProcessor.ForceTouchActive && !UseMouseAnims; } }
	bool UseTvosRemoteSetup			{ get { return (m_useTvosRemoteAlternative && PT.ControlsManager.OnOrEmulatingTVOS()); } }
	
    /// <summary>
    /// Cleared by HideFingers and set again by ShowFingers; while it is false, Process stops
    /// stepping the hint animation.
    /// </summary>
    private bool m_animCurrentlyActive = true;

    public override void Enter()
    {
        base.Enter();

		SetupScreen();
    }

    public override void InternalBeginExit( PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen )
    {
        base.InternalBeginExit(eScreenActivate, nextScreen);

        // This mirrors the FadeIn in SetupScreen, so the shared background only fades when this
        // screen turned it on.
        if (m_useBlurredBackground)
        {
            TutorialBackgroundWithHole.GetInstance().FadeOut();
        }
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        // The default animation is stepped only when it is enabled in the editor, the fingers are
        // showing, no tvOS remote setup applies, and the 3D Touch set is not in use.
        if (m_AnimationActive == true && m_animCurrentlyActive == true && UseTvosRemoteSetup == false)
		{
			if (m_use3DTouchAlternatives == false || UsePressureGridAnims == false)
			{
				if( m_Anim != null )
				{
					// The clip's time is moved forward by hand, and the state is enabled only for
					// Sample and then disabled again. The pose is then set once per Process call
					// from unscaled time, and the Animation component does not move it forward on
					// its own.
					m_Anim[m_AnimName].time += Time.unscaledDeltaTime;
					m_Anim[m_AnimName].enabled = true;
					m_Anim.Sample();
					m_Anim[m_AnimName].enabled = false;
				}
			}
		}

        foreach( ParticleSystem rippleAnim in m_RippleAnims )
        {
            // Simulate with restart set to false moves each ripple forward from where it is; the
            // true flag includes child systems.
            rippleAnim.Simulate( Time.unscaledDeltaTime, true, false );
        }
    }

    // Takes screen coords (in pixels), e.g. would take a finger's actual screen position to center on.
    public void SetTargetScreenPos( Vector2 screenPos, ETutorialBackgroundHoleScale eHoleScale, bool ForceUseBlurredBackground = false)
    {
        // canvas coords
        Vector2 screenPosInCanvasUnits = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(screenPos);

        // screen coords
        if( m_useBlurredBackground || ForceUseBlurredBackground )
        {
            // The hole takes positions from 0 to 1, not pixels. A touch at (540, 960) on a
            // 1080×1920 screen becomes (0.5, 0.5).
            Vector2 holePos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);
            TutorialBackgroundWithHole.GetInstance().SetHolePos(holePos, eHoleScale);
        }

        // UI canvas
        if(TutorialNodeHandTransform != null && TutorialNodeTextTransform != null)
        {
            // The hand is placed directly at the canvas point. The text goes through
            // PTUIKeepOnScreen, which is given the same point as its desired position.
            TutorialNodeHandTransform.GetComponent<RectTransform>().anchoredPosition = screenPosInCanvasUnits;
            TutorialNodeTextTransform.GetComponent<PTUIKeepOnScreen>().SetDesiredPosition(screenPosInCanvasUnits);
        }
    }

    public void HideFingers()
    {
        m_fingers.SetActive(false);
		if(m_use3DTouchAlternatives)
		{
			m_3DTouchBits.m_fingers_3DTouch.SetActive(false);
		}
        m_animCurrentlyActive = false;
    }

    public void ShowFingers()
    {
		const bool animFlag = true;
		// With a mouse in use, UsePressureGridAnims is false, so show3DTouch is false and the
		// default fingers show. The default fingers hide only when the 3D Touch set is chosen and
		// no mouse is in use.
		bool showMouse		= (UseMouseAnims == animFlag);
		bool show3DTouch	= (m_use3DTouchAlternatives && UsePressureGridAnims == animFlag);
		bool showDefault	= !show3DTouch;

        m_fingers.SetActive(showDefault || showMouse);
        if (m_3DTouchBits.m_fingers_3DTouch != null)
		{
            m_3DTouchBits.m_fingers_3DTouch.SetActive(show3DTouch);
		}
        m_animCurrentlyActive = true;
    }

	// Weapon knight image

	public void ShowWeaponKnightImage()
	{
		m_WeaponKnightImage.enabled = true;
		if (null == m_WeaponKnightImage.texture)
		{
			// The texture is loaded from Resources only the first time; later calls reuse the one
			// already assigned.
			m_WeaponKnightImage.texture = Resources.Load<Texture2D>(m_weaponKnightImagePath);
		}
	}

	public void HideWeaponKnightImage()
	{
		m_WeaponKnightImage.enabled = false;
	}
	// Info text

	public void ShowInfoText(int index)
	{
		bool showFrame = false;

		// Only the entry at the given index is turned on. If the index is out of range or points
		// at a null entry, showFrame stays false and the frame is hidden along with all the texts.
		for(int i = 0; i < m_infoTexts.Length; i++)
		{
			if(m_infoTexts[i] != null)
			{
				m_infoTexts[i].SetActive(i == index);
				if (i == index)
				{
					showFrame = true;
				}
			}
		}

		if(UseTvosRemoteSetup)
		{
			m_tvosAssets.SetupTextOverride();
		}
		else if(m_use3DTouchAlternatives && null != m_3DTouchBits.m_mainInstructionalString && string.IsNullOrEmpty(m_3DTouchBits.m_stringIDFor3DTouch) == false && string.IsNullOrEmpty(m_3DTouchBits.m_stringIDForOther) == false)
		{
			// The pressure variant turns input-method variants off; any other input gets the other
			// ID with variants turned on.
			m_3DTouchBits.m_mainInstructionalString.StringID					= UsePressureGridAnims ? m_3DTouchBits.m_stringIDFor3DTouch : m_3DTouchBits.m_stringIDForOther;
			m_3DTouchBits.m_mainInstructionalString.UseInputMethodVariants		= (UsePressureGridAnims ? false : true);
			m_3DTouchBits.m_mainInstructionalString.RefreshTextFromStringID();
		}

        m_infoTextsFrame.SetActive(showFrame);
	}

	// Garpod crosshair stuff

    public void SetCrossHairPosition(Vector2 m_CrossHairPosition)
    {
        if (!m_CrosshairRectTransform.gameObject.activeSelf)
            m_CrosshairRectTransform.gameObject.SetActive(true);

        // The crosshair's local position is set to the target point minus the hand node's anchored
        // position. This reads the hand node, so TutorialNodeHandTransform must be assigned.
        m_CrosshairRectTransform.localPosition = (Vector3)m_CrossHairPosition - (Vector3)TutorialNodeHandTransform.GetComponent<RectTransform>().anchoredPosition;
    }

    public void ResetCrosshairPosition()
    {
        SetCrossHairColor(ECrossHairColor.Original);
        m_CrosshairRectTransform.localPosition = Vector3.zero;

		// With the pressure set active, the crosshair is hidden after being reset. This matches
		// SetupDefaultOrForceTouchAssets, which hides it on that path.
		if(m_use3DTouchAlternatives && UsePressureGridAnims)
		{
			m_CrosshairRectTransform.gameObject.SetActive(false);
		}
    }

    public void SetCrossHairColor(ECrossHairColor color)
    {
        foreach (var image in m_aCrossHairImageBits)
            image.color = color == ECrossHairColor.Original ? m_CrosshairOriginalColor : Color.gray;
    }

	// General screen stuff

	public void RefreshScreen()
	{
		SetupScreen();
	}
	
	void SetupScreen()
	{
		// Fingers are shown before the asset set is chosen. SetupDefaultOrForceTouchAssets can
		// then switch the default fingers off again when the pressure set applies.
		if (m_ShowFingersOnEnable)
		{
			ShowFingers();
		}
		
		ShowInfoText(0);
		ShowWeaponKnightImage();

		if(UseTvosRemoteSetup)
		{
			m_tvosAssets.SetupAssests();
		}
		else
		{
			SetupDefaultOrForceTouchAssets();
		}
		
		if (m_useBlurredBackground)
		{
			TutorialBackgroundWithHole.GetInstance().FadeIn();
		}
	}
	
	void SetupDefaultOrForceTouchAssets()
	{
		bool defaultAssets = true;		
		if (m_use3DTouchAlternatives)
		{
			// The 3D Touch choice is made again on every setup. Choosing it switches off the
			// default fingers, the crosshair and the default animation, and turns on the 3D Touch
			// animation object.
			defaultAssets = !UsePressureGridAnims;
			
			m_fingers.SetActive(defaultAssets);
			m_CrosshairRectTransform.gameObject.SetActive(defaultAssets);
			
			bool show3DTouch = !defaultAssets;
			if (show3DTouch)
			{
				m_Anim.enabled = false;
			}
			m_3DTouchBits.m_Anim_3DTouch.gameObject.SetActive(show3DTouch);
		}
		// The default animation starts only when the tvOS remote set is not in use, even if the
		// pressure check chose the default set.
		if (defaultAssets && (UseTvosRemoteSetup == false))
		{
			m_Anim.enabled = m_AnimationActive;
			
			if( m_AnimationActive )
			{
				// The clip is added under m_AnimName, the same name Process uses to index the
				// state it steps.
				m_Anim.AddClip( m_AnimClip, m_AnimName );
				m_Anim.Play();
			}
		}
	}
	
	void OnApplicationPause (bool isPaused)
	{
		if (isPaused == false)
		{
			// On resume the whole Enter runs again, base.Enter included, so every asset choice is
			// made again for the current input state.
			Enter();
		}
	}
}
