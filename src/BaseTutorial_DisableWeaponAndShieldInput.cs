/*
 * Stores a snapshot of the current game feature data on the parent tutorial, then disables the
 * default, cannon and carapace weapons, shield blocking and the crosshairs. The restore stage
 * reads this snapshot back, so this stage must run before it. Process succeeds on its first call.
 */
using UnityEngine;

public class BaseTutorial_DisableWeaponAndShieldInput : PTTutorialStage
{
	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		(m_parentTutorial as FB_BaseTutorial).GameFeaturesAvailableBeforeTutorial = GameFeatures.GetInstance().GetGameFeaturesData();
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, false);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, false);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, false);
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(false);
        PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
    }

	public override bool Process(float fTimeStep)
	{
		OnSucceeded();		
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
}
