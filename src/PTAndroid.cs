using UnityEngine;

/// <summary>
/// Android runtime permissions, asked of the device through the current activity.
/// </summary>
public static class PTAndroid
{
	public enum PermissionState
	{
		/// <summary>The device could not be asked.</summary>
		UNKNOWN,
		ALLOWED,
		/// <summary>Never asked for yet in this install.</summary>
		FIRST_TIME,
		/// <summary>Refused, and it may be asked for again.</summary>
		DENIED,
		/// <summary>Refused with "don't ask again"; only the system settings can grant it now.</summary>
		DENIED_BLOCKED
	}

	private const int k_permissionGranted = 0;    // PackageManager.PERMISSION_GRANTED
	private const string k_firstTimeClearedKey = "PTAndroid.FirstTimeCleared.";

	/// <summary>
	/// Android answers "no rationale" both before the first request and after "don't ask again",
	/// so the first-time phase is remembered here until ClearFirstTimePermissionState ends it.
	/// </summary>
	public static PermissionState GetPermissionState(string permission)
	{
		using (AndroidJavaObject activity = GetCurrentActivity())
		{
			if (activity == null)
			{
				return PermissionState.UNKNOWN;
			}

			if (activity.Call<int>("checkSelfPermission", permission) == k_permissionGranted)
			{
				return PermissionState.ALLOWED;
			}

			if (activity.Call<bool>("shouldShowRequestPermissionRationale", permission))
			{
				return PermissionState.DENIED;
			}

			if (PlayerPrefs.GetInt(k_firstTimeClearedKey + permission, 0) == 0)
			{
				return PermissionState.FIRST_TIME;
			}

			return PermissionState.DENIED_BLOCKED;
		}
	}

	public static void ClearFirstTimePermissionState(string permission)
	{
		PlayerPrefs.SetInt(k_firstTimeClearedKey + permission, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Shows the system's permission prompt; the answer shows in a later GetPermissionState.
	/// </summary>
	public static void RequestPermission(string[] permissions, int requestCode)
	{
		using (AndroidJavaObject activity = GetCurrentActivity())
		{
			if (activity != null)
			{
				activity.Call("requestPermissions", permissions, requestCode);
			}
		}
	}

	private static AndroidJavaObject GetCurrentActivity()
	{
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
