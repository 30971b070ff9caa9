using System;
using UnityEngine;

/// <summary>
/// Manages the spraying of currency icons to the currency bars in the main menu UI.
/// </summary>
public class UICurrencySpew : MonoBehaviour 
{
	#region default spew sizes

	// Default values
	private const int 	DEFAULT_SPEW_NUMBER = 12;

	#endregion
	
	#region inspector
	public UICurrencySpewInstance	m_template;
	public Transform				m_root;
	
	#endregion
	
	/// <summary>
	/// The last instance to wake becomes the singleton. The template is hidden and only pooled
	/// copies are shown.
	/// </summary>
	public void Awake()
	{
		s_instance = this;
		m_template.gameObject.SetActive(false);
	}

	public static UICurrencySpew GetInstance()
	{
		return s_instance;
	}

	/// <summary>
	/// Spew currency at the position of a child transform, with an optional local offset
	/// </summary>
	public void Spew( ECurrencyType type, Transform srcPos, Vector3 localOffset, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER )
	{
		// The offset is in the source's local space and is converted to world space before the
		// shared overload.
		Vector3 worldFrom = srcPos.TransformPoint( localOffset );
	
		Spew( type, worldFrom, instantaneous, numberToSpew );
	}
	
	/// <summary>
	/// Spew currency where the mouse currently is
	/// </summary>
	public void SpewAtMousePos( ECurrencyType type, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER )
	{
		// World coords (needed anyway to go through to Spew)
		Vector3 worldFrom	= PTUIScreenManager.GetMainCamera().ScreenToWorldPoint( new Vector3( PTMouse.Position.x, PTMouse.Position.y, 0f ) );

		Spew( type, worldFrom, instantaneous, numberToSpew);	
	}
	
	/// <summary>
	/// Spew currency at a world position.  Optional parameters for type of currency and number
	/// </summary>
	public void Spew( ECurrencyType type, Vector3 worldFrom, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER )
	{
		Vector3 dstPos 	= Vector3.zero;
		Vector3 vArc	= new Vector3( 600f, 600f, 0f );
		
		// UI coords
		dstPos = m_template.transform.parent.InverseTransformPoint( worldFrom );
		dstPos.z = 0f;
		Vector3 currDest = UICurrencyBar.GetInstance().GetCurrencySpewDestination( type );
		vArc = m_template.transform.parent.InverseTransformPoint( currDest );
		vArc.z = 0f;

		float fStartTime = 0f;
		float fEndtime = 1.0f;
		for( int i = 0; i < numberToSpew; ++i )
		{
			UICurrencySpewInstance template = PTPoolManager.AllocFromPool( m_template.gameObject ).GetComponent<UICurrencySpewInstance>();
			
			// Size and position of the currency spew in the UI panel
			template.transform.SetParent( m_template.transform.parent, false );
			
			// To sound or not to sound?  (Wind sound if needed)
			UICurrencySpewInstance.SpawnSound playSound;
			float			soundPitch = 1.0f;
			bool 			lastTemplate = (i == (numberToSpew-1));
			
			// Only the last coin plays the end sound. Instantaneous spews have no wind sound on
			// the other coins.
			if( instantaneous )
			{
				playSound 		= lastTemplate ? UICurrencySpewInstance.SpawnSound.Heavy3D : UICurrencySpewInstance.SpawnSound.None;
			}
			else
			{
				playSound		= lastTemplate ? UICurrencySpewInstance.SpawnSound.Heavy3D: UICurrencySpewInstance.SpawnSound.Regular2D;
				// Pitch rises with each coin. For example, the 12th coin, i=11, plays at about
				// 1.37.
				soundPitch		= (1.0f + (float)i / 30.0f);
			}

			template.Init( dstPos, vArc, type, fStartTime, fEndtime, playSound, soundPitch );
			template.gameObject.SetActive(true);

			// Stagger their sound and arrival to the currency bar			
			float rDelay = UnityEngine.Random.Range( 0.045f, 0.065f );
			
			// Staggered spews start each coin 45–65 ms apart with the same end time. Instantaneous
			// spews start together and spread out their end times instead.
			fStartTime += instantaneous ? 0.0f : rDelay; 
			fEndtime += instantaneous ? rDelay : 0.0f;
		}
	}
	
	/// <summary>
	/// Destroy any remaining Spewed icons so they don't linger past their animation lifetime
	/// </summary>
	public void Reset()
	{
		// Children are walked in reverse because Destroy is deferred and the loop reads children
		// by index. The template is kept for later spews.
		for( int i = m_root.childCount - 1; i >= 0; --i )
		{
			GameObject go = m_root.GetChild(i).gameObject;
			if( go != m_template.gameObject )
			{
				GameObject.Destroy( go );
			}
		}
	}

	private static UICurrencySpew s_instance = null;
	
	void Update () 
	{
	
	}
}
