// Stands in for the Unity engine: AndroidJavaClass, a Java class handle; there is no Java VM here.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
