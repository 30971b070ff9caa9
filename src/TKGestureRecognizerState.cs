/// <summary>
/// Enum of the states a gesture recognizer moves through, from possible to recognized.
/// </summary>
public enum TKGestureRecognizerState
{
	Possible,
	Began,
	FailedOrEnded,
	RecognizedAndStillRecognizing,
	Recognized
}
