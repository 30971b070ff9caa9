/*
 * Freezes the game and highlights the artillery projectile with a clickable circle and an info
 * dialog. It resumes once the player presses the weapon inside the large focus circle, or once the
 * timeout passes. OnEnter sets time scale to 0, limits default weapon input to the focus circle,
 * subscribes to the player's weapon-press event and draws the highlight, and OnExit undoes each of
 * these. Timing uses unscaled time because scaled time is stopped.
 */
using UnityEngine;

public class ArtilleryShellTutorial_ShowBlockInfo : PTTutorialStage
{
	// Attributes
	[SerializeField] private string m_infoStringID = string.Empty;
	/// <summary>
	/// Seconds of unscaled time after which the stage succeeds even without a press.
	/// </summary>
	[SerializeField] private float m_timeout = 4.5f;

	// Members
	TutorialHUD m_tutHud;
	bool m_bWeaponPressToResume;
	float m_startTime;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();

		Time.timeScale = 0f;
		m_bWeaponPressToResume = false;
		PlayerWeaponControl.GetInstance().m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = true;
		Game.GetInstance().GetPlayer().OnWeaponPress += OnWeaponPressed;
		SetupClickableHUDCircle();
		m_startTime= Time.unscaledTime;
	}

	public override bool Process(float fTimeStep)
	{
		// A zero target hole position means the highlight is not yet placed, so it is rebuilt
		// every frame until the screen manager holds a position.
		if (TutorialScreenManager.GetInstance().GetTargetHolePos() == Vector2.zero)
		{
			SetupClickableHUDCircle();
		}
		if (m_bWeaponPressToResume)
		{
			OnSucceeded();
		}
		// With the default 4.5 s timeout and a start at 10.0 s unscaled, the stage succeeds at
		// 14.5 s.
		if (Time.unscaledTime >= m_startTime + m_timeout)
		{
			OnSucceeded();
		}
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
		m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
		Game.GetInstance().GetPlayer().OnWeaponPress -= OnWeaponPressed;
		PlayerWeaponControl.GetInstance().m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = false;
		Time.timeScale= 1f;
	}

	public void OnWeaponPressed(bool insideLargeFocusCircle)
	{
		if (insideLargeFocusCircle)
		{
			m_bWeaponPressToResume = true;
		}
	}

	void SetupClickableHUDCircle()
	{
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		Vector3 weaponPos = (m_parentTutorial as ArtilleryShellTutorial).Projectile.transform.position;
		Vector2 posOnScreen = Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint(weaponPos);
					
		m_tutHud.ToggleBackgroundWithHole(true, posOnScreen, ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleInfoDialogOverTarget(true, posOnScreen, m_infoStringID);
		TutorialScreenManager.GetInstance().SetTargetHolePos(posOnScreen);
	}
}
