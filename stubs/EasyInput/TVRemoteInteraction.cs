// Stand-in for the EasyInput plug-in's base for Apple TV remote input components: where the remote points and its touch phase.
using UnityEngine;

namespace EasyInput.Core
{
	public abstract class TVRemoteInteraction : MonoBehaviour
	{
		public TouchPhase phase;

		public abstract Vector2 position { get; }

		public abstract bool isReleased();
	}
}
