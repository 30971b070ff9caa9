// Stands in for the Unity engine: UnityEngine.WWWForm, the fields of a form post (never sent: the device is offline).
namespace UnityEngine
{
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { }
	}
}
