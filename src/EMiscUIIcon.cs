/// <summary>
/// Icons in UIIcons.m_Misc, by index.
/// </summary>
public enum EMiscUIIcon
{
	VIPToken
}
