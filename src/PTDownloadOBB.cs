// Plain stand-in for the Android expansion file download: the file is already on the device.
/// <summary>
/// The Android expansion (OBB) file, as a device that already holds it answers: the storage is
/// there and nothing needs downloading.
/// </summary>
public static class PTDownloadOBB
{
	public static bool ExpansionStorageAvailable()
	{
		return true;
	}

	public static bool ShouldTriggerDownload()
	{
		return false;
	}

	/// <summary>
	/// The expansion file is already present, so there is nothing to fetch.
	/// </summary>
	public static void DownloadOBB()
	{
	}
}
