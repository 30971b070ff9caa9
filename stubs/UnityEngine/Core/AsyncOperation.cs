// Stands in for the Unity engine: UnityEngine.AsyncOperation, the progress of a scene load or unload.
namespace UnityEngine
{
	/// <summary>A scene load or unload in progress; progress holds at 0.9 while allowSceneActivation is false.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }
		public bool allowSceneActivation { get; set; } = true;

		internal void Complete()
		{
			m_progress = 1f;
			m_isDone = true;
		}
	}
}
