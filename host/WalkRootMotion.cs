// Stands in for the knight's walk and run animations (art that is not here): the root motion that carries the body forward.
using UnityEngine;

/// <summary>
/// Moves its object forward each frame, after Update, as the walk blend of the knight's Animator does through root
/// motion: in proportion to the "WalkSpeed" parameter that PlayerMovement sets (0.5 walking, 1 running, negative
/// backwards) and to the Animator's playback speed, k_fMetresPerSecond for both at 1. A disabled Animator gives no
/// motion, and neither does a stopped clock.
/// </summary>
public class WalkRootMotion : MonoBehaviour
{
	private const float k_fMetresPerSecond = 6.0f;

	private Animator m_Animator;

	void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	void LateUpdate()
	{
		if (m_Animator.enabled)
		{
			float fSpeed = m_Animator.GetFloat("WalkSpeed") * m_Animator.speed * k_fMetresPerSecond;
			transform.position += transform.forward * (fSpeed * Time.deltaTime);
		}
	}
}
