/*
 * Enables the object's collider at Start only if a FrontEnd instance exists, and disables it again
 * on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotoModeAR_VisibilityMarker : MonoBehaviour 
{
	private Collider m_collider;

	public List<Transform> m_transformsToMonitor = new List<Transform>();

	public void Start()
	{
		m_collider = this.GetComponent<Collider>();

		if(m_collider != null)
		{
			if(FrontEnd.GetInstance () != null)
			{
				m_collider.enabled = true;
			}
			else
			{
				m_collider.enabled = false;
			}
		}
	}

	public void OnDestroy()
	{
		if(m_collider != null)
		{
			m_collider.enabled = false;
		}
	}
}
