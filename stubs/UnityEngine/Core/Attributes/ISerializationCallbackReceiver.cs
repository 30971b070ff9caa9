// Stands in for the Unity engine: UnityEngine.ISerializationCallbackReceiver.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
