public enum KnightProfileState
{
	/// <summary>
	/// Idle is 0 and is the starting state. Success and Failure both end the request.
	/// </summary>
	Idle,								// Nothing requested yet.
	Waiting,						// Popup shown, request made, waiting for response.
	Success,						// Success response and data, done.
	Failure,						// Failure response and error description, abort process.
}
