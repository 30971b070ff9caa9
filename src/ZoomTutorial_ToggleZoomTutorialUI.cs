/*
 * Shows or hides the zoom tutorial HUD elements for pressure or keyboard input, together with a
 * giant background hole, then succeeds at once. Hide clears the hole and both element sets, so it
 * cleans up whichever mode was shown.
 */
using UnityEngine;

public class ZoomTutorial_ToggleZoomTutorialUI : PTTutorialStage
{
	// Inner
	public enum ZoomTutMode
	{
		PressureZoom,
		KeyboardZoom
	}

	// Attributes
	[SerializeField] private ZoomTutMode InputMode;
	[SerializeField] private bool ToggleOnOrOff = true;

	// Members
	TutorialHUD m_tutHud;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();

		m_tutHud = Game.GetInstance().GetTutorialHUD();

		if (ToggleOnOrOff == true)
		{
			if (InputMode == ZoomTutMode.PressureZoom)
			{
				m_tutHud.LoadZoomKnightImg();
				m_tutHud.TogglePressureZoomTutorialElements(true);
			}
			else if (InputMode == ZoomTutMode.KeyboardZoom)
			{
				m_tutHud.ToggleKeyboardZoomTutorialElements(true);
			}
			// The hole centre sits at 35% of the width and 80% of the height; on 1920x1080 that is
			// (672, 864).
			m_tutHud.ToggleBackgroundWithHole(true, new Vector3(Screen.width * 0.35f, Screen.height * 0.8f), ETutorialBackgroundHoleScale.Giant);
		}
		else
		{
			if (InputMode == ZoomTutMode.PressureZoom)
			{
				m_tutHud.LoadZoomKnightImg();
				m_tutHud.TogglePressureZoomTutorialElements(false);
			}
			else if (InputMode == ZoomTutMode.KeyboardZoom)
			{
				m_tutHud.ToggleKeyboardZoomTutorialElements(false);
			}
			m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero);
		}

		OnSucceeded();
	}

	public override bool Process(float fTimeStep)
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();
		// m_tutHud is only assigned in OnEnter, so Hide relies on OnEnter having run first.
		m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero);
		m_tutHud.TogglePressureZoomTutorialElements(false);
		m_tutHud.ToggleKeyboardZoomTutorialElements(false);
	}
}
