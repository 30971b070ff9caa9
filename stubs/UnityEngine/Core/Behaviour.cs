// Stands in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled or disabled.
namespace UnityEngine
{
	/// <summary>A component that can be enabled or disabled; a MonoBehaviour gets OnEnable/OnDisable on a change.</summary>
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !m_destroyed)
				{
					if (value)
					{
						Lifecycle.EnsureLive(mb);
					}
					else
					{
						Lifecycle.EnsureNotLive(mb, false);
					}
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}
}
