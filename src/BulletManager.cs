/*
 * Keeps every live Bullet in one list and runs it from this component's Update, computing the
 * camera frustum once per frame and passing it to each bullet, which reports when it should be
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : MonoBehaviour
{
	static BulletManager	s_Instance = null;
	
	public BulletDef		DefaultDef;

	private List<Bullet>	m_Bullets = new List<Bullet>();
	
	private void Awake()
	{
		s_Instance = this;
	}
	
	public static BulletManager GetInstance()
	{
		return s_Instance;
	}
	
	public void Launch( BulletDef def, UnityEngine.Vector3 vFrom, Vector3 vAt, AttackableObject parent, int iNPCAttackID, bool bApplyDamageModifier, FactionType sourceFaction )
	{
		if( def == null )
		{
			def = this.DefaultDef;
		}

		Bullet newBullet = new Bullet();

		m_Bullets.Add(newBullet);

		newBullet.Launch(this, def, vFrom, vAt, parent, sourceFaction, iNPCAttackID, bApplyDamageModifier);
	}
	
	void Update()
	{
		int iCount = m_Bullets.Count;
		
		if( m_Bullets.Count > 0 )
		{
			Plane[] camFrustum = GeometryUtility.CalculateFrustumPlanes( Game.GetInstance().GetCameraManager().GetMainCamera() );
			float fFring = Time.deltaTime;
			
			// Walking backwards stops RemoveAt from shifting entries not yet visited. A bullet is
			// removed one frame after it turns Dead, because Bullet.Update returns true only from
			// that state.
			for( int i=iCount-1; i>=0; i-- )
			{
				if( m_Bullets[i].Update( fFring, camFrustum ) == true )
				{
					m_Bullets.RemoveAt(i);
				}
			}
		}
	}
}
