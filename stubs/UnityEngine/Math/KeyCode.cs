// Stands in for the Unity engine: KeyCode, the keys that the game reads (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		RightShift = 303,
		LeftShift = 304,
		JoystickButton14 = 344
	}
}
