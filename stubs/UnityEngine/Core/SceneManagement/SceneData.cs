// Stands in for the Unity engine: the state of one loaded scene, behind the Scene handle.
namespace UnityEngine.SceneManagement
{
	internal sealed class SceneData
	{
		internal readonly string m_name;

		internal SceneData(string name)
		{
			m_name = name;
		}
	}
}
