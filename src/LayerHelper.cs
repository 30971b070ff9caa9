using UnityEngine;

/// <summary>
/// The physics layers the game puts objects on, and the masks its raycasts and projectiles test
/// against. Unity's built-in layers are looked up by name; the project's own layers are numbered
/// here, in one place, and every mask is built from these numbers.
/// </summary>
public static class LayerHelper
{
	// Project layers (Unity leaves 8 to 31 for the project).
	private const int k_playerLayer = 8;
	private const int k_shieldLayer = 9;
	private const int k_enemyHitboxLayer = 10;
	private const int k_friendlyHitboxLayer = 11;
	private const int k_vehicleHitboxLayer = 12;
	private const int k_friendlyVehicleHitboxLayer = 13;
	private const int k_sceneryLayer = 14;
	private const int k_corpseLayer = 15;
	private const int k_terrainLayer = 16;
	private const int k_staticEnvLayer = 17;
	private const int k_weaponSelectLayer = 18;
	private const int k_hudLayer = 19;

	public static int GetDefaultLayer()
	{
		return LayerMask.NameToLayer("Default");
	}

	public static int GetIgnoreRaycastLayer()
	{
		return LayerMask.NameToLayer("Ignore Raycast");
	}

	public static int GetPlayerLayer()
	{
		return k_playerLayer;
	}

	public static int GetShieldLayer()
	{
		return k_shieldLayer;
	}

	public static int GetSceneryLayer()
	{
		return k_sceneryLayer;
	}

	public static int GetCorpseLayer()
	{
		return k_corpseLayer;
	}

	public static int GetWeaponSelectLayer()
	{
		return k_weaponSelectLayer;
	}

	public static int HUDLayerMask()
	{
		return 1 << k_hudLayer;
	}

	/// <summary>
	/// The ground that units and crates align to.
	/// </summary>
	public static int StaticEnvLayerMask()
	{
		return (1 << k_staticEnvLayer) | (1 << k_terrainLayer);
	}

	public static int TerrainAlignmentLayerMask()
	{
		return StaticEnvLayerMask() | (1 << GetDefaultLayer());
	}

	/// <summary>
	/// What blocks a shot or a line of sight: the level geometry and scenery.
	/// </summary>
	public static int GetLayerMaskForEnemyShotLOSTest()
	{
		return TerrainAlignmentLayerMask() | (1 << k_sceneryLayer);
	}

	/// <summary>
	/// The surfaces decals are projected onto.
	/// </summary>
	public static int DecalLayerMask()
	{
		return GetLayerMaskForEnemyShotLOSTest();
	}

	/// <summary>
	/// What a shot at the enemy side can hit: enemy hitboxes, their vehicles and the level.
	/// </summary>
	public static int EnemyShotLayerMask()
	{
		return (1 << k_enemyHitboxLayer) | (1 << k_vehicleHitboxLayer) | GetLayerMaskForEnemyShotLOSTest();
	}

	/// <summary>
	/// What the player's aim and shots can hit.
	/// </summary>
	public static int PlayerShotLayerMask()
	{
		return EnemyShotLayerMask();
	}

	/// <summary>
	/// What a shot at the player's side can hit: the player, the shield, friendly units and the
	/// level.
	/// </summary>
	private static int PlayerSideShotLayerMask()
	{
		return (1 << k_playerLayer) | (1 << k_shieldLayer) | (1 << k_friendlyHitboxLayer) | (1 << k_friendlyVehicleHitboxLayer) | GetLayerMaskForEnemyShotLOSTest();
	}

	/// <summary>
	/// Both sides and the level, for shots that hit whatever they meet.
	/// </summary>
	public static int FriendlyAndEnemyShotMask()
	{
		return EnemyShotLayerMask() | PlayerSideShotLayerMask();
	}

	/// <summary>
	/// The player's shots hit the enemy side; the opposing knight and spore bombs hit the player's
	/// side; any other friendly source hits the enemy side.
	/// </summary>
	public static int GetLayerMaskForAttack(AttackSource source)
	{
		switch (source)
		{
			case AttackSource.Player:
				return PlayerShotLayerMask();

			case AttackSource.NPCKnight:
			case AttackSource.NPCSporebomb:
				return PlayerSideShotLayerMask();

			default:
				return EnemyShotLayerMask();
		}
	}
}
