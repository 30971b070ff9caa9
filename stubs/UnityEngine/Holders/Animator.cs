// Stands in for the Unity engine: Animator, parameters kept by name; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();

		public float speed { get; set; } = 1f;

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public void SetTrigger(string name) { m_Triggers.Add(name); }

		/// <summary>No state machine runs, so there is nothing to blend to.</summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) { }

		/// <summary>No state machine runs, so there is never a transition.</summary>
		public bool IsInTransition(int layerIndex) { return false; }

		/// <summary>No state machine runs, so the current state counts as played to its end.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(1f);
		}
	}
}
