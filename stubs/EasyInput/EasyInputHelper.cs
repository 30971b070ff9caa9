// Stand-in for the EasyInput plug-in's event hub (Apple TV remote and touch input): no touch or click ever arrives here, so no event is raised.
namespace EasyInput.Core
{
	public static class EasyInputHelper
	{
		public delegate void onTouchHandler(InputTouch touch);
		public delegate void onClickStartHandler(ButtonClick button);
		public delegate void onClickEndHandler(ButtonClick button);

		public enum MouseButtons
		{
			MB_LeftButton
		}

#pragma warning disable 0067
		public static event onTouchHandler On_TouchStart;
		public static event onTouchHandler On_Touch;
		public static event onTouchHandler On_TouchEnd;
		public static event onClickStartHandler On_ClickStart;
		public static event onClickEndHandler On_ClickEnd;
#pragma warning restore 0067
	}
}
