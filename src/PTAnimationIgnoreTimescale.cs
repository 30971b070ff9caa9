/*
 * Keeps legacy Animation clips moving on real time while the time scale is below 1. Each frame it
 * advances every enabled clip state by the real-time delta. It then marks the listed UI images
 * dirty so they redraw with the animated values.
 */
using UnityEngine;
        
/// <summary> 
/// Animates the object at realtime, ignoring any timeScale modifications
/// </summary> 
public class PTAnimationIgnoreTimescale : MonoBehaviour 
{
	//-----------------------------------------------
	protected Animation m_anim;
	protected float time = 0.0f;

	protected int state = 0;

	[SerializeField]
	protected UnityEngine.UI.Image[] m_animatedImages;
	
	[SerializeField]
	protected bool m_loop;
	
	[SerializeField]
	protected float m_loopToTime;
	//-----------------------------------------------
	void Awake()
	{
		m_anim = GetComponent<Animation>();
	}
	//-----------------------------------------------
	void Update () 
	{
		if (Time.timeScale < 1.0f)
		{
			if (m_anim != null)
			{
				foreach (AnimationState ani in m_anim)
				{
					if (ani.enabled)
					{
						float t = ani.time + RealTime.deltaTime;
						
						// Looping jumps back to m_loopToTime once the clip end is passed. For
						// example, with length 2 and time 1.95, adding 0.1 gives 2.05, so time
						// becomes m_loopToTime.
						if (m_loop && t > ani.length)
						{
							t = m_loopToTime;
						}
						
						ani.time = t;
					}
				}
				
				if (m_animatedImages != null)
				{
					for (int i = 0; i < m_animatedImages.Length; i++)
					{
						m_animatedImages[i].SetAllDirty();
					}
				}
			}
		}
	}
	//-----------------------------------------------
}
