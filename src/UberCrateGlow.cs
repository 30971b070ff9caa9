using UnityEngine;

public class UberCrateGlow : MonoBehaviour
{
	public Renderer[] m_glowObjects;
	private Animation m_Animation;
	public AnimationCurve m_alphaCurve = new AnimationCurve();

	void Awake()
	{
		m_Animation = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		// update the colors of each glowobject, if asigned. 
		// due to a referencing error with the internal animation system we 
		// derive alpha values from the normalised animation instead of the exposed keyframe colors. 
		if(m_Animation != null)
		{
			float currentAnimTime = 0.0f;
			
			// find the point in the timeline for the active animation 
			if(m_Animation.isPlaying)
			{
				// If several states are enabled, the last one enumerated sets the time.
				foreach ( AnimationState state in m_Animation )
				{
				    if ( state.enabled )
				    {
				        currentAnimTime = state.normalizedTime;
				    }
				}
			}
			
			float alpha = 0.0f;
			
			// clamp to animation bounds and apply scale to the alpha value 
			if(currentAnimTime > 0f && currentAnimTime < 1f)
			{
				alpha = m_alphaCurve.Evaluate(currentAnimTime);
				alpha = Mathf.Clamp01(alpha);
			}
			
			// This runs every frame while an Animation exists, so the glow is written to 0 even
			// when idle.
			for(int i = 0; i < m_glowObjects.Length; ++i)
			{
				Color myColor = Color.white;
				myColor.a = alpha;
				m_glowObjects[i].material.SetColor("_Color",myColor);
			}
		}
	}
}
