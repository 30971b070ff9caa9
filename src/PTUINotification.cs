using UnityEngine;

/// <summary>
/// A notice shown by PTUINotificationManager. It stays up for m_duration seconds of real time,
/// counted in m_timer, then calls OnExpiry and hides.
/// </summary>
public class PTUINotification : MonoBehaviour
{
	public float m_duration = 3.0f;

	protected float m_timer = 0.0f;

	/// <summary>
	/// Called when the notice's time is up, before the next one shows.
	/// </summary>
	public virtual void OnExpiry()
	{
	}

	public void Show()
	{
		m_timer = 0.0f;
		gameObject.SetActive(true);
	}

	void Update()
	{
		m_timer += RealTime.deltaTime;
		if (m_timer >= m_duration)
		{
			gameObject.SetActive(false);
			OnExpiry();
			PTUINotificationManager.OnNotificationExpired(this);
		}
	}
}
