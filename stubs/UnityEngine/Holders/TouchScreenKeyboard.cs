// Stands in for the Unity engine: TouchScreenKeyboard; there is no on-screen keyboard, so one opened is never done.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		private TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
		public bool done { get { return false; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard(text);
		}
	}
}
