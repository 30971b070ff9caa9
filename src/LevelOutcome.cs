public enum LevelOutcome
{
	/// <summary>
	/// None (0) means the level has not ended yet.
	/// </summary>
	None,					// No current outcome
	Success,				// Outcome was a success
	Failure,				// Outcome was a failure
};
