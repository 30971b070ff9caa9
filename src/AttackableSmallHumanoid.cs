using UnityEngine;

/// <summary>
/// Infantry unit on a spawner path. One spawned into a vehicle rides in its seat, not moving off,
/// until the vehicle lets it go.
/// </summary>
public class AttackableSmallHumanoid : AttackableWaypointNPC
{
	public GameObject ExplosionPrefab;
	public NPCWeapon SecondaryWeapon;

	private bool m_bAllowedToStartMovingFromSpawn = true;
	private CustomSpawnLocationData m_SpawnLocation = null;
	private int m_iSpawnLocationIndex = 0;
	private float m_fSpawnLocationZOffset = 0.0f;

	public override AttackableLockType BaseType
	{
		get { return AttackableLockType.GroundTroop; }
	}

	protected override void HandleQuestEvent()
	{
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.SmallHumanoid, null );
	}

	protected override void Init(bool forceReinitMaterials = false)
	{
		base.Init(forceReinitMaterials);

		m_SpawnLocation = null;
		SetAllowedToStartMovingFromSpawn(true);
	}

	/// <summary>
	/// Seats the unit at spawn location iIndex of the vehicle, fZOffset along z, until released.
	/// </summary>
	public void SetUnitToWaitAtSpawn(CustomSpawnLocationData spawnLocation, int iIndex, float fZOffset)
	{
		m_SpawnLocation = spawnLocation;
		m_iSpawnLocationIndex = iIndex % spawnLocation.iSpawnPoints;
		m_fSpawnLocationZOffset = fZOffset;
		SetAllowedToStartMovingFromSpawn(false);
	}

	public void SetAllowedToStartMovingFromSpawn(bool bAllowed)
	{
		m_bAllowedToStartMovingFromSpawn = bAllowed;
		foreach (BehaviourHandlerWaypointMovement movement in GetComponents<BehaviourHandlerWaypointMovement>())
		{
			movement.EnableMovement = bAllowed;
		}
	}

	public bool GetAllowedToStartMovingFromSpawn()
	{
		return m_bAllowedToStartMovingFromSpawn;
	}

	protected override void Update()
	{
		base.Update();

		// A seated unit moves with its vehicle.
		if (!m_bAllowedToStartMovingFromSpawn && m_SpawnLocation != null && !IsDead())
		{
			transform.position = m_SpawnLocation.GetWorldPositionOfSpawnLocation(m_iSpawnLocationIndex) + new Vector3(0.0f, 0.0f, m_fSpawnLocationZOffset);
		}
	}

	public override void OnKilled(AttackInfo atk)
	{
		base.OnKilled(atk);

		SetAllowedToStartMovingFromSpawn(false);
		m_SpawnLocation = null;

		if (ExplosionPrefab != null)
		{
			GameObject explosion = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
			explosion.transform.position = transform.position;
		}

		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Dead");
		}

		MarkForDespawn();
	}
}
