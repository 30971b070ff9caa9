/// <summary>
/// How many times each in-mission tutorial and hint has been shown, kept in the save.
/// </summary>
public class GameDataTutorials
{
	public int MeleeTutorial_BaseHitShowCount = 0;
	public int MeleeTutorial_SecondBaseHitShowCount = 0;
	public int MeleeTutorial_EnemyInitiatedShowCount = 0;
	public int MeleeTutorial_MeleeBarInteractionHintShowCount = 0;
	public int ShieldTutorial_RS02ShowCount = 0;
	public int MultiplayerTutorial_FirstBattleCount = 0;
	public int WeaponTutorial_MeltaGunHintShowCount = 0;
	public int WeaponTutorial_ThermalCannonHintShowCount = 0;
	public int WeaponTutorial_GatlingCannonHintShowCount = 0;
	public int WeaponTutorial_StubberTutorialShowCount = 0;
	public int WeaponTutorial_BattleCannonTutorialShowCount = 0;
	public int WeaponTutorial_CarapaceTutorialShowCount = 0;

	/// <summary>
	/// The multiplayer tutorial is the first battle, so it is done once that has been counted.
	/// </summary>
	public bool PlayerHasCompletedMultiplayerTutorial
	{
		get { return MultiplayerTutorial_FirstBattleCount > 0; }
	}

	public GameDataTutorials()
	{
		// Registering in the constructor ties these counts into GameData's save and load, so
		// GameData's instance must already exist when this object is built.
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	public void Load(RenleRen kvs)
	{
		// Each key falls back to 0 when the save lacks it, so a hint the save has no entry for
		// starts as never shown. The key strings must match those in Save exactly, or the count is
		// silently reset on the next load.
		MeleeTutorial_BaseHitShowCount = kvs.GetInt("Tutorials.MeleeBaseHit", 0);
		MeleeTutorial_SecondBaseHitShowCount = kvs.GetInt("Tutorials.MeleeSecondBaseHit", 0);
		MeleeTutorial_EnemyInitiatedShowCount = kvs.GetInt("Tutorials.MeleeEnemyInitiated", 0);
		MeleeTutorial_MeleeBarInteractionHintShowCount = kvs.GetInt("Tutorials.MeleeBarInteractionHint", 0);
		ShieldTutorial_RS02ShowCount = kvs.GetInt("Tutorials.ShieldRS02", 0);
		// Any stored value above 0 makes PlayerHasCompletedMultiplayerTutorial true, so restoring
		// this one count decides whether the multiplayer tutorial is treated as done.
		MultiplayerTutorial_FirstBattleCount = kvs.GetInt("Tutorials.MultiplayerFirstBattle", 0);
		WeaponTutorial_MeltaGunHintShowCount = kvs.GetInt("Tutorials.MeltaGunHint", 0);
		WeaponTutorial_ThermalCannonHintShowCount = kvs.GetInt("Tutorials.ThermalCannonHint", 0);
		WeaponTutorial_GatlingCannonHintShowCount = kvs.GetInt("Tutorials.GatlingCannonHint", 0);
		WeaponTutorial_StubberTutorialShowCount = kvs.GetInt("Tutorials.Stubber", 0);
		WeaponTutorial_BattleCannonTutorialShowCount = kvs.GetInt("Tutorials.BattleCannon", 0);
		WeaponTutorial_CarapaceTutorialShowCount = kvs.GetInt("Tutorials.Carapace", 0);
	}

	public void Save(RenleRen kvs)
	{
		// Each field is written under the same key Load reads. A field added to the class needs a
		// line here and in Load, or its count is not kept in the save.
		kvs.SetInt("Tutorials.MeleeBaseHit", MeleeTutorial_BaseHitShowCount);
		kvs.SetInt("Tutorials.MeleeSecondBaseHit", MeleeTutorial_SecondBaseHitShowCount);
		kvs.SetInt("Tutorials.MeleeEnemyInitiated", MeleeTutorial_EnemyInitiatedShowCount);
		kvs.SetInt("Tutorials.MeleeBarInteractionHint", MeleeTutorial_MeleeBarInteractionHintShowCount);
		kvs.SetInt("Tutorials.ShieldRS02", ShieldTutorial_RS02ShowCount);
		kvs.SetInt("Tutorials.MultiplayerFirstBattle", MultiplayerTutorial_FirstBattleCount);
		kvs.SetInt("Tutorials.MeltaGunHint", WeaponTutorial_MeltaGunHintShowCount);
		kvs.SetInt("Tutorials.ThermalCannonHint", WeaponTutorial_ThermalCannonHintShowCount);
		kvs.SetInt("Tutorials.GatlingCannonHint", WeaponTutorial_GatlingCannonHintShowCount);
		kvs.SetInt("Tutorials.Stubber", WeaponTutorial_StubberTutorialShowCount);
		kvs.SetInt("Tutorials.BattleCannon", WeaponTutorial_BattleCannonTutorialShowCount);
		kvs.SetInt("Tutorials.Carapace", WeaponTutorial_CarapaceTutorialShowCount);
	}
}
