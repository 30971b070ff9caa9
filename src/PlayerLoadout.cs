/*
 * Declares resource paths for a default cannon, carapace weapon and small gun used in a player's
 * loadout.
 */
using UnityEngine;

public class PlayerLoadout
{
	private const string k_strDefaultCannon         = "Player/Cannons/BattleCannon_Standard";
	private const string k_strDefaultCarapace       = "Player/Carapace/Carapace_Rockets";
	private const string k_strDefaultSmallGun       = "Player/SmallGuns/SmallGun_Stubber";

	public PlayerLoadout (Player parent)
	{
	}

	public void EquipPlayer()
	{
	}

}
