// Stand-in for the native bridge to the device's camera and microphone permissions: the player has not been asked yet.
public static class AVPermissionBridge
{
	public static AVCapturePermission GetAVCapturePermission(AVCaptureType type)
	{
		return AVCapturePermission.NotDetermined;
	}
}
