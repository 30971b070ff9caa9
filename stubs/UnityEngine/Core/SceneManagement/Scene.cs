// Stands in for the Unity engine: UnityEngine.SceneManagement.Scene, a handle to a loaded scene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal readonly SceneData m_data;

		internal Scene(SceneData data)
		{
			m_data = data;
		}

		public string name { get { return m_data != null ? m_data.m_name : null; } }
	}
}
