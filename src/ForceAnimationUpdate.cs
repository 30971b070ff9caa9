/*
 * Steps the named clip by unscaled time each frame and samples it, so it plays on while game time
 * is paused or slowed.
 */
using UnityEngine;

public class ForceAnimationUpdate : MonoBehaviour {
    [SerializeField]
    private Animation m_Anim = null;
    [SerializeField]
    private string m_AnimName;
	
	// Update is called once per frame
	void Update () 
    {
        if (m_Anim != null)
        {
            m_Anim[m_AnimName].time += Time.unscaledDeltaTime;
            m_Anim[m_AnimName].enabled = true;
            m_Anim.Sample();
            m_Anim[m_AnimName].enabled = false;
        }
	}
}
