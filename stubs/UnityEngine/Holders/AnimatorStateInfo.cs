// Stands in for the Unity engine: AnimatorStateInfo, the state an Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float normalizedTime)
		{
			this.normalizedTime = normalizedTime;
		}

		public float normalizedTime { get; private set; }
	}
}
