// Stands in for the Unity engine: AudioSource, playback settings and a play position in real time; no sound is made.
namespace UnityEngine
{
	public class AudioSource : AudioBehaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		private float m_Time;
		private float m_LastTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		/// <summary>True from Play until a clip that does not loop has run its length (at once for a blank clip).</summary>
		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing && !m_Paused;
			}
		}

		/// <summary>The play position in seconds.</summary>
		public float time
		{
			get
			{
				Advance();
				return m_Time;
			}
			set
			{
				Advance();
				m_Time = value;
			}
		}

		public void Play()
		{
			Advance();
			if (!m_Paused)
			{
				m_Time = 0f;
			}
			m_Playing = true;
			m_Paused = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Pause()
		{
			Advance();
			m_Paused = m_Playing;
		}

		public void UnPause()
		{
			Advance();
			m_Paused = false;
		}

		private void Advance()
		{
			float now = Time.unscaledTime;
			if (m_Playing && !m_Paused)
			{
				m_Time += (now - m_LastTime) * pitch;
				float length = clip != null ? clip.length : 0f;
				if (m_Time >= length)
				{
					if (loop)
					{
						m_Time = length > 0f ? m_Time % length : 0f;
					}
					else
					{
						m_Playing = false;
						m_Time = 0f;
					}
				}
			}
			m_LastTime = now;
		}
	}
}
