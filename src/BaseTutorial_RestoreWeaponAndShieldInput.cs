/*
 * Restores weapon availability from the snapshot the parent tutorial stored when input was
 * disabled, and turns shield blocking back on. Only the weapon flags are read back; shield
 * blocking is enabled whatever its earlier state. Process succeeds on its first call.
 */
using UnityEngine;

public class BaseTutorial_RestoreWeaponAndShieldInput : PTTutorialStage
{
	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		GameFeaturesData availBeforeTut = (m_parentTutorial as FB_BaseTutorial).GameFeaturesAvailableBeforeTutorial;
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, availBeforeTut.BasicWeapon);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, availBeforeTut.CannonWeapon);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, availBeforeTut.CarapaceWeapon);
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(true);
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
