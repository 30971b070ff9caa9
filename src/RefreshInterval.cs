/// <summary>
/// What's the game waiting for a response on?
/// </summary>
public enum RefreshInterval {
	/// <summary>
	/// Each entry indexes its own refresh interval. Count (6) sizes the table, so add new entries
	/// before Count.
	/// </summary>
	RetryLogin,			// Waiting to attempt login again
	FriendsList,		// Waiting for request to friends list
	AvatarRequest,		// Waiting for request to get avatar picture
	DailyChallengeState,// Refresh the daily challenge state
	KnightProfile,		// Refresh the Knight Profile data for an active knight
	BannedLockedOut,	// Waiting for the cheater status to change

	Count
};
