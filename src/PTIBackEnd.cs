using System;

/// <summary>
/// <see cref="PTIBackEnd"/> is expected to be implemented by interface objects that tie to a web server or cloud resource of some kind
/// </summary>
public interface PTIBackEnd
{
	/// <summary>
	/// When this returns false, GetCurrentSyncedUTCTime may be inaccurate. Check this first.
	/// </summary>
	bool IsSyncedTimeValid();

	/// <summary>
	/// Get the current time according to the backend/server. May not be accurate if <see cref="IsSyncedTimeValid"/> returns false
	/// </summary>
	/// <returns>A <see cref="DateTime"/> representing the server opinion of UTC</returns>
	DateTime GetCurrentSyncedUTCTime();
}
