/*
 * Drives a model's legacy Animation component through a small loop: the idle and look clips take
 * turns, each starting when the other stops playing, and the celebrate clip returns to idle when
 * it ends. PlayAnimation sets the state and starts that state's clip at once. Update then watches
 * that clip and chains the next one.
 */
using UnityEngine;

public class QuestsNPC : MonoBehaviour
{
	public enum EAnimation
	{
		Idle,
		Look,
		Celebrate
	}
	[SerializeField] GameObject m_model;
	[SerializeField] string m_idleAnim;
	[SerializeField] string m_lookAnim;
	[SerializeField] string m_celebrateAnim;
	/// <summary>
	/// Defaults to Idle, so if the idle clip is not playing on the first frame, Update switches
	/// straight to Look.
	/// </summary>
	EAnimation m_animation;

	void Update()
	{
		switch (m_animation)
		{
			case EAnimation.Idle:
				if (!m_model.GetComponent<Animation>().IsPlaying(m_idleAnim))
				{
					m_model.GetComponent<Animation>().Play(m_lookAnim);
					m_animation = EAnimation.Look;
				}
				break;
			case EAnimation.Look:
				if (!m_model.GetComponent<Animation>().IsPlaying(m_lookAnim))
				{
					m_model.GetComponent<Animation>().Play(m_idleAnim);
					m_animation = EAnimation.Idle;
				}
				break;
			case EAnimation.Celebrate:
				if (!m_model.GetComponent<Animation>().IsPlaying(m_celebrateAnim))
				{
					m_model.GetComponent<Animation>().Play(m_idleAnim);
					m_animation = EAnimation.Idle;
				}
				break;
		}                                  
    }

	public void PlayAnimation(EAnimation animation)
	{
		m_animation = animation;
		// Stopping first makes the chosen clip restart from its beginning, because Play alone does
		// not rewind a clip that is already running.
		m_model.GetComponent<Animation>().Stop();
		switch (animation)
		{
			case EAnimation.Idle:
				m_model.GetComponent<Animation>().Play(m_idleAnim);
				break;
			case EAnimation.Look:
				m_model.GetComponent<Animation>().Play(m_lookAnim);
				break;
			case EAnimation.Celebrate:
				m_model.GetComponent<Animation>().Play(m_celebrateAnim);
				break;
		}
	}
}
