/// <summary>
/// Device authentication with a device ID chosen by the game (so that it can be shared), sent the
/// same way as the Google Play connect request.
/// </summary>
public class DeviceConnectRequestWithCustomDeviceID : PTGooglePlayConnectRequest
{
	public DeviceConnectRequestWithCustomDeviceID() : base("DeviceAuthenticationRequest")
	{
	}
}
