// Stands in for the Unity engine: UnityEngine.WaitForSecondsRealtime, a coroutine wait in unscaled time.
namespace UnityEngine
{
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_waitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_waitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_waitUntil; } }
	}
}
