/*
 * Reports the platform and the state of the controls through one shared instance, which State
 * exposes as IControlsState. Touch always counts as supported and in use, while mouse, keyboard
 * and virtual mouse always count as absent. Pressure and pencil answers are read from
 * ForceTouchProcessor on each call, so they can change while the game runs.
 */
using UnityEngine;

namespace PT
{
	/// <summary>
	/// The platform the game runs on and the state of its controls. This device is a touch screen
	/// with no pressure sensing, pencil, mouse or keyboard.
	/// </summary>
	public class ControlsManager : IControlsState
	{
		public class ZoomAttributeValues
		{
			/// <summary>
			/// Gun sight zoom at full zoom input (a normalised zoom of 1).
			/// </summary>
			public float m_maxZoom = 3f;
		}

		public static ControlsManager s_instance = new ControlsManager();

		public static ZoomAttributeValues ZoomAttributes = new ZoomAttributeValues();

		public static IControlsState State
		{
			get { return s_instance.InputState; }
		}

		public IControlsState InputState
		{
			get { return this; }
		}

		/// <summary>
		/// True only on the real platform; nothing in this class emulates another one.
		/// </summary>
		public static bool OnOrEmulatingIOS()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}

		public static bool OnOrEmulatingTVOS()
		{
			return Application.platform == RuntimePlatform.tvOS;
		}

		/// <summary>
		/// Any of the three Windows Store player builds counts.
		/// </summary>
		public static bool OnOrEmulatingWindowsStore()
		{
			return Application.platform == RuntimePlatform.WSAPlayerX86
				|| Application.platform == RuntimePlatform.WSAPlayerX64
				|| Application.platform == RuntimePlatform.WSAPlayerARM;
		}

		public static bool OnOrEmulatingWindowsGameroom()
		{
			return Application.platform == RuntimePlatform.WindowsPlayer;
		}

		public InputMethod CurrentInputMethod()
		{
			return InputMethod.Touch;
		}

		public bool TouchSupported()
		{
			return true;
		}

		public bool TouchInUse()
		{
			return true;
		}

		public bool TouchPressureActive()
		{
			return ForceTouchProcessor.ForceTouchActive;
		}

		public bool MouseKeyboardSupported()
		{
			return false;
		}

		public bool MousePresent()
		{
			return false;
		}

		public bool MouseInUse()
		{
			return false;
		}

		public MaybeBool KeyboardPresent()
		{
			return MaybeBool.False;
		}

		public bool StylusSupported()
		{
			return ForceTouchProcessor.IsPencilAvailable;
		}

		public bool StylusInUse()
		{
			return ForceTouchProcessor.IsPencilInUse;
		}

		public MaybeBool StylusPresent()
		{
			return ForceTouchProcessor.IsPencilAvailable ? MaybeBool.True : MaybeBool.False;
		}

		public bool ZoomIsAvailable()
		{
			// MouseInUse is always false here, so zoom is available exactly when pressure touch is
			// active.
			return TouchPressureActive() || MouseInUse();
		}

		public bool VirtualMouseRequired()
		{
			return false;
		}
	}
}
