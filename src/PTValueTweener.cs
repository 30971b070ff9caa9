/*
 * Moves a value between 0 and 1 at rate units per second while Update is called each frame. Start,
 * Forward and Backward set the direction, and reaching either end clamps the value and passes
 * control to BounceLoopStop. For example, rate 2 at 0.1 s per frame reaches 1 after five updates.
 */
using UnityEngine;

public class PTValueTweener
{
	private float m_value;
	private float m_change;
	private float m_rate;

	private bool m_loop;
	private bool m_bounce;

	public	PTValueTweener (float rate, bool loop = false, bool bounce = false) {
		m_rate = rate;
		m_loop = loop;
		m_bounce = bounce;

		Reset ();
	}
	public void Reset ()
	{
		m_value = 0;
		m_change = 0;
	}
	
	public void Start()
	{
		m_value = 0;
		m_change = m_rate;
	}

	public void Reverse()
	{
		m_change = -m_change;
	}

	public void Forward () {

		if(m_change <= 0)
			m_change = m_rate;

	}

	public void Backward()
	{
		if(m_change >= 0)
			m_change = -m_rate;
	
	}

	
	public void Stop()
	{
		m_value = 0;
		m_change = 0;
	}
	
	public void Update(bool realTime = false)
	{
		if(m_change != 0)
		{
			if(realTime)
			{
				m_value += m_change * RealTime.deltaTime;
			}
			else
			{
				m_value += m_change * Time.deltaTime;
			}
			
			
			if(m_value >= 1f)
			{
				m_value = 1f;
				BounceLoopStop();
			}
			else if(m_value <= 0)
			{
				m_value = 0;
				BounceLoopStop ();
			}
		}
	}

	void BounceLoopStop()
	{
		// With bounce, the direction always reverses at 1, but at 0 it reverses only when looping.
		// Without bounce, looping wraps the value to 0 and keeps the direction.
		if(m_bounce)
		{
			if(m_loop || m_value != 0)
				m_change = -m_change;
			else
				m_change = 0;
			
		}
		else  
		{
			if(m_loop)
				m_value = 0;
			else
				m_change = 0;
		}
	}
	
	public bool IsActive()
	{
		return m_change != 0;
	}

	public float GetValue()
	{
		return m_value;
	}
	
	public float GetChange()
	{
		return m_change;
	}
}
