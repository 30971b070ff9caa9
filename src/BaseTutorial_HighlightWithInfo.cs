/*
 * Shows a dialog and can darken the screen with a hole around a named enemy or a fixed screen
 * point. The stage ends on a tap handled by the base class, or after three seconds of unscaled
 * time. OnEnter places the hole and the dialog, and Hide, called from OnExit, removes both.
 */
using UnityEngine;

public class BaseTutorial_HighlightWithInfo : BaseTutorial_WaitForTap
{
	//Attributes
	[Header("Text Settings:")][SerializeField] private UIType m_uiType;

	[Header("Highlight Settings:")]
	[SerializeField] bool m_showCircleMask = true;
	[SerializeField] bool m_useEnemyToPosition = true;
	[SerializeField] string m_enemyObjectName = string.Empty;
	/// <summary>
	/// Normalised screen position used when not positioning on an enemy; (0.5, 0.5) on a 1920x1080
	/// screen gives pixel (960, 540).
	/// </summary>
	[SerializeField] Vector2 m_screenPosHighlight = new Vector2(0.5f, 0.5f);
	[SerializeField] ETutorialBackgroundHoleScale m_highlightSize = ETutorialBackgroundHoleScale.Big;

	[SerializeField] string m_displayString = "# NO STRING #";

	// Members
	float m_timeout = 3f;
	TutorialHUD m_tutHud;
	float m_startTime;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();

		m_tutHud = Game.GetInstance().GetTutorialHUD();

		if (m_showCircleMask)
		{
			// Stays at zero when the named object is missing or has no AttackableObject, which
			// puts the hole at the screen's bottom-left corner.
			Vector2 posOnScreen = Vector2.zero;

			if (m_useEnemyToPosition)
			{
				if (m_enemyObjectName != string.Empty)
				{
					AttackableObject attackableTarget = null;
					GameObject enemyObj = GameObject.Find(m_enemyObjectName);
					if (enemyObj != null)
					{
						attackableTarget = enemyObj.GetComponent<AttackableObject>();
					}
					if (attackableTarget != null)
					{
						Vector3 enemyPos = attackableTarget.GetWorldTargetingCenterPos(0.5f);
						posOnScreen = Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint(enemyPos);
					}
				}
			}
			else
			{
				posOnScreen = Vector2.Scale(new Vector2(Screen.width, Screen.height), m_screenPosHighlight);
			}
			m_tutHud.ToggleBackgroundWithHole(true, posOnScreen, m_highlightSize);
		}

		switch (m_uiType)
		{
			case UIType.Central:
				{
					m_tutHud.ToggleLargeCentralDialog(true, m_displayString);
				}
				break;
			case UIType.MultilineBelowCentre:
				{
					m_tutHud.ToggleMultilineBelowCentreDialog(true, m_displayString);
				}
				break;
		}

		m_startTime = Time.unscaledTime;
	}

	public override bool Process(float fTimeStep)
	{
		if (Time.unscaledTime >= m_startTime + m_timeout)
		{
			OnSucceeded();
		}
		// The base Process succeeds on a tap after its minimum display time and reports
		// completion, so either path ends the stage.
		return base.Process(fTimeStep);
	}

	public override void OnExit()
	{
		Hide();
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();

		m_tutHud.ToggleBackgroundWithHole(false, m_screenPosHighlight, m_highlightSize);

		switch (m_uiType)
		{
			case UIType.Central:
				{
					m_tutHud.ToggleLargeCentralDialog(false, string.Empty);
				}
				break;
			case UIType.MultilineBelowCentre:
				{
					m_tutHud.ToggleMultilineBelowCentreDialog(false, string.Empty);
				}
				break;
		}
	}

	public enum UIType
	{
		Central,
		MultilineBelowCentre,
	}
}
