/// <summary>
/// Returns the bundle version string: empty on the Windows editor or player, and otherwise the
/// BundleVersion from PTSettings.
/// </summary>
public class BundleVersionBinding
{
	private static bool s_initialised;
	
	private static string s_bundleVersion = null;
	
	public static string GetBundleVersion()
	{
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
        {
            return string.Empty;
        }


        if (s_initialised == false)
        {
            s_initialised = true;

        }
		
        // The setting is re-read on every call while the cached value is still null or empty, and
        // is kept once it is non-empty.
        if (string.IsNullOrEmpty(s_bundleVersion))
        {
            s_bundleVersion = PTSettings.GetInstance().BundleVersion;
        }

		return s_bundleVersion;
	}
}
