// Stands in for the Unity engine: Animator, float parameters kept by name; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public float speed { get; set; } = 1f;

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }

		/// <summary>No state machine runs, so bools and triggers lead nowhere and are not kept.</summary>
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { }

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
