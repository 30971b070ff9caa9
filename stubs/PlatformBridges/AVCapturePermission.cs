// Stand-in for the native permission bridge's answer.
public enum AVCapturePermission
{
	/// <summary>
	/// The player has not been asked yet.
	/// </summary>
	NotDetermined,
	Denied,
	DeniedByUser
}
