/*
 * Pooled HUD objective entry that shows a neutral icon when activated and switches to a success or
 * failure icon when deactivated. After a 2 second delay and its tween out, it returns itself to
 * the pool. Subclasses add labels and counters on top of this lifecycle.
 */
using UnityEngine;
using TMPro;

public class HUDObjective : PTPoolable
{
	public EHUDObjectiveLayout Layout;
	
	public PTTweener 			Tweener;
	public UnityEngine.UI.Image	Icon;
	
	public Sprite  ObjectiveIconImage;
	public Sprite  SuccessIconImage;
	public Sprite  FailureIconImage;
	
	public Color                IconColorNeutral;
	public Color                IconColorSuccess;
	public Color                IconColorFailure;
	
	private float m_fDeactivateTimer = 0.0f;
	private bool m_bDeactivate = false;
	
	private const  float c_fDeactivateTime = 2.0f;
	
	public virtual void Activate()
	{
		// Resetting the timer and flag lets an entry taken from the pool run its lifecycle again.
		m_fDeactivateTimer = 0.0f;
		m_bDeactivate = false;
		
		Icon.sprite = ObjectiveIconImage;
		Icon.color  = IconColorNeutral;
    
		Tweener.Play( true );
		gameObject.SetActive( true );
	}
	
	public void SetIcon(Sprite icon)
	{
		if(icon == null)
		{
			Icon.sprite = ObjectiveIconImage;
		}
		else
		{
			Icon.sprite = icon;
		}
	}
	
	/// <summary>
	/// Only marks the entry; Update runs the delay and the tween out, so the result icon stays
	/// visible for 2 s.
	/// </summary>
	public virtual void Deactivate( bool bSuccess )
	{
		if ( bSuccess )
		{
			Icon.sprite = SuccessIconImage;
			Icon.color  = IconColorSuccess;
		}
		else
		{
			Icon.sprite = FailureIconImage;
			Icon.color  = IconColorFailure;
		}
		
		m_bDeactivate = true;
	}
	
	public virtual void Update()
	{
		if ( m_bDeactivate )
		{			
			if ( m_fDeactivateTimer < c_fDeactivateTime )
			{
				m_fDeactivateTimer += Time.deltaTime;
				// The tween out starts on the same frame the delay is crossed.
				if ( m_fDeactivateTimer >= c_fDeactivateTime )
				{
					Tweener.Play( false );
				}
			}
			else
			{
				// Wait for tween to finish if it's still playing.
				if ( !Tweener.IsTweening() && Tweener.GetTweenValue() <= 0.0f )
				{
					PTPoolManager.ReturnToPool( gameObject );
				}
			}
		}
	}
}
