using UnityEngine;

/// <summary>
/// The beahviour for a sub turret-node that is destroyable as an independent object
/// </summary>
public class BehaviourHandlerDestroyableSubTurret : BehaviourHandlerTurretAttack
{
	private bool m_isDestroyed;

	/// <summary>
	/// The attackable destructible body part. 
	/// </summary>
	[SerializeField]
	private AttackableDestructibleBodyPart m_destructibleBodyPart;

	public bool IsDestroyed
	{
		get
		{
			return m_isDestroyed;
		}
		set
		{
			m_isDestroyed = value;
		}
	}

	public override void Init()
	{
		base.Init();
		m_isDestroyed = false;
		m_destructibleBodyPart.Initialize();
	}

	/// <summary>
	/// While destroyed, the turret skips attacking but still pauses and takes commands. Init clears
	/// the flag.
	/// </summary>
	protected override void Update_Attacking ()
	{
		if(!m_isDestroyed)
		{
			base.Update_Attacking ();
		}
	}
}
