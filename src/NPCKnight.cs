using UnityEngine;

/// <summary>
/// The opponent knight of a multiplayer match: a large enemy whose weapons come from its wargear
/// and whose stats come from the opponent's knight state.
/// </summary>
public class NPCKnight : AttackableLargeEnemy
{
	/// <summary>
	/// Hands a wargear weapon to the knight's attack behaviours of that weapon type, with the barrel
	/// effects that go with it.
	/// </summary>
	public void SetNPCWeapon(NPCWeapon weapon, EBHWeaponType weaponType, GunBarrelRecoil recoil, GunBarrelHeatGlow heatGlow, ShellEjector shellEjector, GameObject impactPrefab)
	{
		foreach (BehaviourHandlerNPCKnightWeaponBase handler in GetComponents<BehaviourHandlerNPCKnightWeaponBase>())
		{
			if (handler.WeaponType != weaponType)
			{
				continue;
			}

			handler.SetNPCWeapon(weapon);

			BehaviourHandlerNPCKnightCannon cannon = handler as BehaviourHandlerNPCKnightCannon;
			if (cannon != null)
			{
				cannon.Setup(cannon.CannonType, recoil, heatGlow, shellEjector);
			}

			BehaviourHandlerNPCKnightGun gun = handler as BehaviourHandlerNPCKnightGun;
			if (gun != null)
			{
				gun.Setup(gun.GunType, heatGlow, impactPrefab);
			}
		}
	}

	public float GetFuryPercentage()
	{
		return (m_npcKnightFuryMeter != null) ? m_npcKnightFuryMeter.GetFuryPercentage() : 0f;
	}

	public float GetMultiplayerWargearStatOpponentDmgMultiplier()
	{
		KnightState knight = GetOpponentKnightState();
		if (knight != null)
		{
			return knight.CalcTotalMultiplayerOpponentDmgMultiplier();
		}
		return 1f;
	}

	public float GetMultiplayerWargearStatFuryBuildupMultiplier()
	{
		KnightState knight = GetOpponentKnightState();
		if (knight != null)
		{
			return knight.CalcTotalMultiplayerFuryMeterBuildupMultiplier();
		}
		return 1f;
	}

	public float GetMultiplayerWargearStatFuryBuildupResistance()
	{
		KnightState knight = GetOpponentKnightState();
		if (knight != null)
		{
			return knight.CalcTotalMultiplayerFuryMeterBuildupResistance();
		}
		return 1f;
	}

	private KnightState GetOpponentKnightState()
	{
		GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();
		if (multiplayerData == null || multiplayerData.GetCurrentOpponent() == null)
		{
			return null;
		}
		return multiplayerData.GetCurrentOpponent().GetOpponentKnightState();
	}
}
