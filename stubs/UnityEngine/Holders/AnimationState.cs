// Stands in for the Unity engine: AnimationState, one clip's play state in an Animation (its time runs with Time.time).
namespace UnityEngine
{
	public class AnimationState
	{
		private bool m_Enabled;
		private float m_Time;
		private float m_LastTime;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		/// <summary>True while the state plays; it turns off by itself at the clip's end.</summary>
		public bool enabled
		{
			get
			{
				Advance();
				return m_Enabled;
			}
			set
			{
				Advance();
				m_Enabled = value;
			}
		}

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

		/// <summary>The time as a fraction of the clip's length; a clip of no length counts as at its end.</summary>
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		internal void Start()
		{
			Advance();
			m_Enabled = true;
			m_Time = 0f;
			weight = 1f;
		}

		/// <summary>Moves the time on by the game time since the last look, at speed, and stops at the end.</summary>
		private void Advance()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += (now - m_LastTime) * speed;
				if (speed > 0f && m_Time >= length)
				{
					// At the end of a clip that plays once the state stops and rewinds.
					m_Enabled = false;
					m_Time = 0f;
				}
			}
			m_LastTime = now;
		}
	}
}
