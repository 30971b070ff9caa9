// Stands in for the Unity engine: Animation, clips kept by name and their play states; nothing is posed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private readonly List<AnimationState> m_States = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = Find(name);
			return state != null && state.enabled;
		}

		/// <summary>Plays the default clip: none is set here (scenes are built by code), so nothing plays.</summary>
		public bool Play()
		{
			return false;
		}

		/// <summary>Starts the named state from its beginning and stops the others; false if there is none.</summary>
		public bool Play(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				return false;
			}
			Stop();
			state.Start();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_States)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_States)
			{
				state.time = 0f;
			}
		}

		/// <summary>Nothing is posed here.</summary>
		public void Sample() { }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = Find(name);
			return state != null ? state.clip : null;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		private AnimationState Find(string name)
		{
			return m_States.Find(s => s.name == name);
		}
	}
}
