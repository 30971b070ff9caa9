/*
 * Controls a detachable part of a larger attackable. Init shows or hides it according to
 * m_destroyOnSpawn and sets whether it takes damage. OnKilled marks the linked sub-turret or
 * weapon destroyed, hides the part and spawns a pooled explosion. Hiding means zero scale when
 * m_scaleToZeroWhenDestroyed is set, and deactivating the object otherwise. OnKilled clears the
 * initialized flag, so a later Initialize call runs Init again.
 */
using UnityEngine;

public class AttackableDestructibleBodyPart : AttackableObject 
{
	[SerializeField] private BehaviourHandlerDestroyableSubTurret m_destructibleSubTurret = null;
	[SerializeField] private BehaviourHandlerDestructibleWeapon m_destructibleGenericWeapon = null;
	[SerializeField] private GameObject 						m_explosion 				= null;
	
	[SerializeField] private bool 	m_scaleToZeroWhenDestroyed 	= false;
	[SerializeField] private bool 	m_initialTakeDammageValue 	= false;
	[SerializeField] private bool 	m_destroyOnSpawn 			= false;

	private 				bool 	m_isDestroyed 				= false;
	private 				bool 	isInitialized 				= false;

	#region Init
	public void Initialize()
	{
		if ( !isInitialized )
		{
			Init();
			isInitialized = true;
		}
	}
	
	protected override void Init( bool forceReinitMaterials = false )
	{
		base.Init( false );

		if ( m_destroyOnSpawn )
		{
			if ( m_scaleToZeroWhenDestroyed )
				transform.localScale 		= Vector3.zero;
			else
				gameObject.SetActive( false );

			m_isDestroyed = true;
		}
		else
		{
			if ( m_scaleToZeroWhenDestroyed )
				transform.localScale 		= Vector3.one;
			else
				gameObject.SetActive( true );

			m_isDestroyed = false;
		}

		EnableDamage( m_initialTakeDammageValue );
	}
	#endregion

	public override void OnKilled ( AttackInfo atk )
	{
		base.OnKilled( atk );

		// The sub-turret takes precedence; the weapon is flagged only when no sub-turret is
		// assigned.
		if ( null != m_destructibleSubTurret )
		{
			m_destructibleSubTurret.IsDestroyed = true;
		}
		else if ( null != m_destructibleGenericWeapon )
		{
			m_destructibleGenericWeapon.FlagAsDestroyed();
		}

		if ( m_scaleToZeroWhenDestroyed )
			transform.localScale 		= Vector3.zero;
		else
			gameObject.SetActive( false );
		
		GameObject explosion = PTPoolManager.AllocFromPool( m_explosion, PTPoolManager.EObjectType.FX );
		explosion.transform.position 	= transform.position;
		isInitialized 					= false;
		m_isDestroyed	 				= true;
	}

	public override void LateUpdate()
	{
		base.LateUpdate();

		if ( m_isDestroyed )
		{
			// This runs after the base LateUpdate each frame, keeping a destroyed part collapsed
			// even if its scale was changed earlier in the frame.
			if ( m_scaleToZeroWhenDestroyed == true )
				transform.localScale = Vector3.zero;
		}
	}
}
