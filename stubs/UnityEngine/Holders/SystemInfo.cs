// Stands in for the Unity engine: SystemInfo, the description of a plain mid-range Android phone.
namespace UnityEngine
{
	/// <summary>
	/// Every property returns a fixed value, unlike Unity, which reads the device it runs on.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "StandInPhone"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
		public static string processorType { get { return "ARM64 FP ASIMD AES"; } }
		public static int processorCount { get { return 8; } }
		public static int systemMemorySize { get { return 4096; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int graphicsShaderLevel { get { return 45; } }
	}
}
