/*
 * When enabled, stores the parent's reference, plays the named keyframe clip if it is found and
 * shows the renderer. Update hides the renderer once, on the first frame the valid parent reports
 * itself dead.
 */
using UnityEngine;

public class VehicleCrew : MonoBehaviour
{
	public AttackableObject ParentObject = null;
	public PTKeyframeAnim KeyframeAnimator = null;
	public string AnimID = null;
	
    private AttackableObjectReference m_ParentRef;
	private bool m_bAlive;
    	
	// Use this for initialization
	void Start()
	{
		
	}
	
	void OnEnable()
	{
	    m_ParentRef = ParentObject.Ref;

		m_bAlive = true;
		int id = KeyframeAnimator.FindClip(AnimID, true);
		if (id >= 0)
		{
			KeyframeAnimator.Play(id, false);
		}
			
		GetComponent<Renderer>().enabled = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_bAlive && m_ParentRef.IsValid() && m_ParentRef.Attackable.IsDead())
	    {
			GetComponent<Renderer>().enabled = false;
			m_bAlive = false;
	    }
	}
}
