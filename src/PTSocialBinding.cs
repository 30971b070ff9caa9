// Plain stand-in for the device's native share sheet: no sharing service.
using UnityEngine;

/// <summary>
/// The device's native share sheet. This device offers no sharing service, so a post is logged and
/// goes nowhere.
/// </summary>
public class PTSocialBinding
{
	public enum PTSocialService
	{
		None,
		Twitter,
		Facebook,
		SinaWeibo,
		TencentWeibo
	}

	public static void PostText(string text)
	{
		Debug.Log("PTSocialBinding: no share service for text \"" + text + "\"");
	}

	public static void PostImage(string filename)
	{
		Debug.Log("PTSocialBinding: no share service for image " + filename);
	}
}
