/*
 * Shows and hides the tutorial's parts on request. Text boxes get their text from GameText as they
 * are shown, and the other parts are plain objects switched on or off. The darkened background is
 * a shared instance driven through its own fades. LateInit shows the screen, and Reset hides each
 * element it lists; the background and the zoom knight image are left as they are. The
 * demonstration melee bar needs UpdateMeleeBarInteractionAnim each frame, and the knight images
 * need their Load call before they show a texture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-mission tutorial overlay: text boxes, pointers, knight images and control reminders that
/// the tutorial stages turn on and off. Everything starts hidden.
/// </summary>
public class TutorialHUD : PTUIScreen
{
	/// <summary>
	/// Each text box is a pair: the object that is switched on and off, and the text that is set
	/// just before it shows.
	/// </summary>
	[SerializeField] private GameObject m_largeCentralDialog;
	[SerializeField] private TextMeshProUGUI m_largeCentralDialogText;
	[SerializeField] private GameObject m_largeTopDialog;
	[SerializeField] private TextMeshProUGUI m_largeTopDialogText;
	[SerializeField] private GameObject m_multilineBelowCentreDialog;
	[SerializeField] private TextMeshProUGUI m_multilineBelowCentreDialogText;
	[SerializeField] private GameObject m_infoDialogOverTarget;
	[SerializeField] private TextMeshProUGUI m_infoDialogOverTargetText;
	[SerializeField] private GameObject m_furyMeterTextBox;
	[SerializeField] private TextMeshProUGUI m_furyMeterTextBoxText;
	[SerializeField] private GameObject m_fullScreenVignette;
	[SerializeField] private TextMeshProUGUI m_fullScreenVignetteText;

	[SerializeField] private GameObject m_tapOnMeleeIndicator;
	[SerializeField] private GameObject m_animatedMeleeIndicatorAnim;
	[SerializeField] private GameObject m_meleeBarInteraction;
	[SerializeField] private HUDMeleeTimingIndicator m_meleeBarInteractionIndicator;
	/// <summary>
	/// Seconds for one close-in of the demonstration bar's chevrons; it must be above zero.
	/// </summary>
	[SerializeField] private float m_meleeBarInteractionPeriod = 1.5f;
	[SerializeField] private GameObject m_demoText;

	[SerializeField] private RawImage m_meleeKnightImg;
	[SerializeField] private string m_meleeKnightImgPath;
	[SerializeField] private RawImage m_zoomKnightImg;
	[SerializeField] private string m_zoomKnightImgPath;
	[SerializeField] private GameObject m_pressureZoomTutorialElements;
	[SerializeField] private GameObject m_keyboardZoomTutorialElements;

	[SerializeField] private GameObject m_pencilVersusFingerPopup;
	[SerializeField] private GameObject m_mouseVersusFingerPopup;
	[SerializeField] private GameObject m_pencilControlsReminder;
	[SerializeField] private GameObject m_basicTouchControlsReminder;

	/// <summary>
	/// Seconds the demonstration bar has run since it was last toggled.
	/// </summary>
	private float m_meleeBarInteractionTime = 0.0f;

	/// <summary>
	/// Shows the overlay for a mission, with everything on it hidden.
	/// </summary>
	public void LateInit()
	{
		gameObject.SetActive(true);
		Reset();
	}

	public void Reset()
	{
		// The empty string IDs are never looked up, since ToggleTextBox reads the ID only when
		// showing.
		ToggleLargeCentralDialog(false, string.Empty);
		ToggleLargeTopDialog(false, string.Empty);
		ToggleMultilineBelowCentreDialog(false, string.Empty);
		ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
		ToggleFuryMeterTextBox(false, string.Empty);
		ToggleFullScreenVignette(false, string.Empty);
		ToggleTapOnMeleeIndicator(false);
		ToggleAnimatedMeleeIndicatorAnim(false);
		ToggleMeleeBarInteraction(false);
		ToggleDemoText(false);
		ToggleMeleeKnightImg(false);
		TogglePressureZoomTutorialElements(false);
		ToggleKeyboardZoomTutorialElements(false);
		TogglePencilVersusFingerPopup(false);
		ToggleMouseVersusFingerPopup(false);
		TogglePencilControlsReminder(false);
		ToggleBasicTouchControlsReminder(false);
	}

	/// <summary>
	/// Darkens the screen except a hole around vScreenPos (pixels).
	/// </summary>
	public void ToggleBackgroundWithHole(bool bShow, Vector2 vScreenPos, ETutorialBackgroundHoleScale eHoleScale = ETutorialBackgroundHoleScale.Big)
	{
		TutorialBackgroundWithHole background = TutorialBackgroundWithHole.GetInstance();
		if (bShow)
		{
			background.FadeIn();
			// Pixels become fractions of the screen: (540, 960) on a 1080 by 1920 screen gives
			// (0.5, 0.5).
			background.SetHolePos(new Vector2(vScreenPos.x / Screen.width, vScreenPos.y / Screen.height), eHoleScale);
		}
		else
		{
			background.FadeOut();
		}
	}

	/// <summary>
	/// With a count of 0 or more, the text's {0} shows the count.
	/// </summary>
	public void ToggleLargeCentralDialog(bool bShow, string strStringID, int iCount = -1)
	{
		ToggleTextBox(m_largeCentralDialog, m_largeCentralDialogText, bShow, strStringID, iCount);
	}

	public void ToggleLargeTopDialog(bool bShow, string strStringID, int iCount = -1)
	{
		ToggleTextBox(m_largeTopDialog, m_largeTopDialogText, bShow, strStringID, iCount);
	}

	public void ToggleMultilineBelowCentreDialog(bool bShow, string strStringID)
	{
		ToggleTextBox(m_multilineBelowCentreDialog, m_multilineBelowCentreDialogText, bShow, strStringID, -1);
	}

	/// <summary>
	/// Shows the text box over vScreenPos (pixels).
	/// </summary>
	public void ToggleInfoDialogOverTarget(bool bShow, Vector2 vScreenPos, string strStringID)
	{
		ToggleTextBox(m_infoDialogOverTarget, m_infoDialogOverTargetText, bShow, strStringID, -1);
		if (bShow)
		{
			// The box is placed after it is shown, with screen pixels converted to canvas
			// coordinates through the game HUD; hiding keeps the last position.
			m_infoDialogOverTarget.GetComponent<RectTransform>().anchoredPosition = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(vScreenPos);
		}
	}

	public void ToggleFuryMeterTextBox(bool bShow, string strStringID)
	{
		ToggleTextBox(m_furyMeterTextBox, m_furyMeterTextBoxText, bShow, strStringID, -1);
	}

	public void ToggleFullScreenVignette(bool bShow, string strStringID)
	{
		ToggleTextBox(m_fullScreenVignette, m_fullScreenVignetteText, bShow, strStringID, -1);
	}

	public void ToggleTapOnMeleeIndicator(bool bShow)
	{
		m_tapOnMeleeIndicator.SetActive(bShow);
	}

	public void SetLocalPositionTapOnMeleeIndicator(Vector2 vPosition)
	{
		// The 2D position widens to a 3D one with z set to 0.
		m_tapOnMeleeIndicator.transform.localPosition = vPosition;
	}

	public void ToggleAnimatedMeleeIndicatorAnim(bool bShow)
	{
		m_animatedMeleeIndicatorAnim.SetActive(bShow);
	}

	public void ToggleMeleeBarInteraction(bool bShow)
	{
		m_meleeBarInteraction.SetActive(bShow);
		// Restarting the clock makes each showing, or hiding, begin the cycle again at state 1.
		m_meleeBarInteractionTime = 0.0f;
	}

	/// <summary>
	/// Steps the demonstration melee bar, whose chevrons close in once every period; called each
	/// frame while it is shown.
	/// </summary>
	public void UpdateMeleeBarInteractionAnim(float fTimeStep)
	{
		m_meleeBarInteractionTime += fTimeStep;
		// Example: with the 1.5 s period and 2.25 s run, 2.25 % 1.5 is 0.75, normalised to 0.5, so
		// the state is 0.5; it falls from 1 toward 0 through each period and then jumps back to 1.
		float fNormalisedTime = (m_meleeBarInteractionTime % m_meleeBarInteractionPeriod) / m_meleeBarInteractionPeriod;
		m_meleeBarInteractionIndicator.SetState(1.0f - fNormalisedTime);
	}

	public void ToggleDemoText(bool bShow)
	{
		m_demoText.SetActive(bShow);
	}

	public void LoadMeleeKnightImg()
	{
		LoadImage(m_meleeKnightImg, m_meleeKnightImgPath);
	}

	public void ToggleMeleeKnightImg(bool bShow)
	{
		// This only shows or hides the image; the texture comes from LoadMeleeKnightImg.
		m_meleeKnightImg.gameObject.SetActive(bShow);
	}

	public void LoadZoomKnightImg()
	{
		LoadImage(m_zoomKnightImg, m_zoomKnightImgPath);
	}

	public void TogglePressureZoomTutorialElements(bool bShow)
	{
		m_pressureZoomTutorialElements.SetActive(bShow);
	}

	public void ToggleKeyboardZoomTutorialElements(bool bShow)
	{
		m_keyboardZoomTutorialElements.SetActive(bShow);
	}

	public void TogglePencilVersusFingerPopup(bool bShow)
	{
		m_pencilVersusFingerPopup.SetActive(bShow);
	}

	public void ToggleMouseVersusFingerPopup(bool bShow)
	{
		m_mouseVersusFingerPopup.SetActive(bShow);
	}

	public void TogglePencilControlsReminder(bool bShow)
	{
		m_pencilControlsReminder.SetActive(bShow);
	}

	public void ToggleBasicTouchControlsReminder(bool bShow)
	{
		m_basicTouchControlsReminder.SetActive(bShow);
	}

	private void ToggleTextBox(GameObject box, TextMeshProUGUI text, bool bShow, string strStringID, int iCount)
	{
		if (bShow)
		{
			string str = GameText.Get(strStringID);
			// With iCount 3, a text reading "Kill {0}" becomes "Kill 3"; the default -1 leaves the
			// text unformatted, so any braces in it show as written.
			text.text = (iCount >= 0) ? string.Format(str, iCount) : str;
		}
		// Hiding leaves the last text in place.
		box.SetActive(bShow);
	}

	/// <summary>
	/// The texture is loaded from Resources on the first load only.
	/// </summary>
	private void LoadImage(RawImage image, string strPath)
	{
		// A path that finds no texture leaves it null, so the next call tries again; a texture
		// already set, from the prefab or an earlier load, is kept.
		if (image.texture == null)
		{
			image.texture = Resources.Load<Texture2D>(strPath);
		}
	}
}
