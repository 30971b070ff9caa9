using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles its image through a list of sprites at a fixed rate in real time, while enabled.
/// </summary>
public class PTAnimatingSprite : MonoBehaviour
{
	[SerializeField]
	private Image m_image;

	[SerializeField]
	private Sprite[] m_frames = new Sprite[0];

	[SerializeField]
	private float m_framesPerSecond = 12.0f;

	private float m_time = 0.0f;

	void Update()
	{
		if (m_frames.Length == 0)
		{
			return;
		}
		m_time += RealTime.deltaTime;
		int frame = (int)(m_time * m_framesPerSecond) % m_frames.Length;
		m_image.sprite = m_frames[frame];
	}
}
