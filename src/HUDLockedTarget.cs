/*
 * Pooled screen marker that follows a locked-on target. Init binds the target and resets fade and
 * pulse. LateUpdate fades the marker in, adds any pulse, and projects the target's centre through
 * the main camera into HUD canvas space.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDLockedTarget : PTPoolable
{
	public Transform		ScaleNode;
	public CanvasGroup		Group;
	public TextMeshProUGUI	LockCounter;

	AttackableObjectReference m_AtkRef;

	float	m_fFade;
	float	m_fPulse;
	HUD		m_HUD;
	Camera	m_Cam;

	/// <summary>
	/// Caches the HUD and camera that LateUpdate relies on.
	/// </summary>
	public override void OnAllocFromPool()
	{
		m_HUD = Game.GetInstance().GetHUD();
		m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
	}

	public override void OnReturnToPool()
	{
	}

	public void Init( AttackableObjectReference r )
	{
		m_AtkRef = r;
		m_fFade = 0f;
		m_fPulse = 0f;
		LockCounter.enabled = false;
	}

	public void Release()
	{
		PTPoolManager.ReturnToPool( gameObject );
	}

	//	Pulses the marker and displays the number of locks (usually as a tutorial)
	public void Pulse( int iNumLocks )
	{
		m_fPulse = 1f;

		LockCounter.text = iNumLocks.ToString();
		LockCounter.enabled = true;
	}

	public void LateUpdate()
	{
	//	Fade in, scale from 2 down to 1 over a quarter of a second
		m_fFade = Mathf.Min( 1f, m_fFade + ( RealTime.deltaTime * 4f ) );
		m_fPulse = Mathf.Max( 0f, m_fPulse - ( RealTime.deltaTime * 4f ) );
		// Scale is 1 plus the remaining fade plus the pulse. It starts near 2 and settles to 1,
		// and a pulse adds up to 1 more that decays over a quarter second.
		float fScale = 1f + ( 1f - m_fFade ) + m_fPulse;
		ScaleNode.localScale = new Vector3( fScale, fScale, fScale );

		Group.alpha = m_fFade;

		// When the reference is no longer valid, the marker keeps its last position.
		if( m_AtkRef.IsValid() )
		{
			Vector3 worldPos = m_AtkRef.Attackable.GetWorldTargetingCenterPos();
			Vector3 screenPos = m_Cam.WorldToScreenPoint( worldPos );

			Vector2 canvasPos = m_HUD.ScreenCoordsToCanvasCoords( new Vector2( screenPos.x, screenPos.y ) );
			transform.localPosition = canvasPos;
		}
	}
}
