/*
 * Sets the default, cannon and carapace weapons and shield blocking to one serialized availability
 * on entry and succeeds at once. It takes no snapshot, so earlier per-weapon settings are
 * overwritten.
 */
using UnityEngine;

public class BaseTutorial_ToggleWeaponAndShielAvailability : PTTutorialStage
{
	// Attributes
	[SerializeField] private bool m_available = true;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, m_available);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, m_available);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, m_available);
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(m_available);
		if(!m_available)
		{
			PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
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
}
