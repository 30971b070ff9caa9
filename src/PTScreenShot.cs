using UnityEngine;

/// <summary> 
/// provides ways to capture screenshots
/// </summary>
public class PTScreenShot : MonoBehaviour 
{
	public enum ScreenshotMode
	{
		CaptureScreenshot,
		RenderToTexture
	}
	public ScreenshotMode m_mode = ScreenshotMode.CaptureScreenshot;
	
	public int m_CaptureScreenshotSuperSize = 2;
	
	/// <summary>
	/// A camera name, not a reference, so it must match the scene object's name.
	/// </summary>
	public string m_RTTCamera = "Main Camera"; //name of camera

	public int m_RTTWidth = 1920;
	public int m_RTTHeight = 1080; 
}
