/*
 * Animates a group of trail objects. Trigger gives each trail a random start delay and resets it
 * to the minimum scale. Update counts down each delay, then over m_animationTime scales the trail
 * between the minimum and maximum by the scale curve and sends the alpha and progress to the
 * material. The effect is turned off while a trail waits or after it finishes. isPlaying becomes
 * false once every trail has finished its animation.
 */
using UnityEngine;

public class VolumeTrails : MonoBehaviour
{
	public bool isPlaying;
	/// <summary>
	/// These per-trail arrays are allocated in Trigger, and Update reads them only while isPlaying
	/// is true.
	/// </summary>
	private float[] m_trailExpandTimers;
	private float[] m_trailDelayTimers;
	private float[] m_delayTimes;
	
	// inspector variables 
	[SerializeField] private GameObject[] m_trails;
	[SerializeField] private AnimationCurve m_scale;
	[SerializeField] private AnimationCurve m_alpha;
	[SerializeField] private float m_animationTime;
	[SerializeField] private Vector3 m_maxScale;
	[SerializeField] private Vector3 m_minScale;

	[SerializeField] private float m_minStartDelay;
	[SerializeField] private float m_maxStartDelay;
	
	// Use this for initialization

	void Start()
	{
		for(int i = 0; i < m_trails.Length; ++i)
		{
			m_trails[i].GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(0,1,0,0));
			m_trails[i].GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
		}
	}
	
	public void Trigger()
	{
		isPlaying = true;

		m_trailExpandTimers = new float[m_trails.Length];
		m_trailDelayTimers = new float[m_trails.Length];
		m_delayTimes = new float[m_trails.Length];
		
		for(int i = 0; i < m_trails.Length; ++i)
		{
			m_trailExpandTimers[i] = 0.0f;
			m_trailDelayTimers[i] = 0.0f;
			m_delayTimes[i] = Random.Range(m_minStartDelay, m_maxStartDelay);
			
			m_trails[i].transform.localScale = m_minScale;
		}
	}
	
	void Update()
	{
		if (this.isPlaying)
		{
			bool anyRunning = false;
			for(int i = 0; i < m_trails.Length; ++i)
			{	
				// The delay check uses a strict greater-than, so even a zero delay waits one frame
				// before the trail animates.
				if(m_trailDelayTimers[i] > m_delayTimes[i]
				   && m_trailExpandTimers[i] < m_animationTime)
				{
					float curT = m_trailExpandTimers[i]/m_animationTime;
					float lerpScale = Mathf.Clamp(m_scale.Evaluate(curT), 0.0f,1.0f);
					
					Vector3 newScale = Vector3.Lerp(m_minScale, m_maxScale, lerpScale);
					
					m_trails[i].transform.localScale = newScale;
					
					// set the cutoff and alternate frame blend for the next draw
					float lerpAlpha = Mathf.Clamp(m_alpha.Evaluate(curT), 0.0f,1.0f);
					m_trails[i].GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(lerpAlpha,curT,0,0));
					m_trails[i].GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
					
					//update the timers
					m_trailExpandTimers[i] += Time.deltaTime;
				
					// Measured after the timer advances, so the frame that reaches m_animationTime
					// no longer counts as running.
					anyRunning |= (m_trailExpandTimers[i] < m_animationTime) ? true : false;
				}
				else
				{
					// turn the effect off
					m_trails[i].GetComponent<Renderer>().material.SetVector("_EffectParams", new Vector4(0,1,0,0));
					m_trails[i].GetComponent<Renderer>().material.SetVector("_CentrePos", this.transform.position );
					
					m_trailDelayTimers[i] += Time.deltaTime;
					// A trail that is still waiting has an expand timer of 0, which keeps
					// isPlaying true while any delay is pending.
					anyRunning |= (m_trailExpandTimers[i] < m_animationTime) ? true : false;
				}
			}
			isPlaying = anyRunning;
		}
	}
}
