// Stand-in for the TouchKit gesture plug-in's press recognizer; no touch arrives, so it never fires.
using System;

public class TKPressRecognizer : TKAbstractGestureRecognizer
{
#pragma warning disable 0067
	public event Action<TKPressRecognizer> gestureRecognizedEvent;
#pragma warning restore 0067

	/// <summary>
	/// The touch that made the press; there never is one here.
	/// </summary>
	public TKTouch touch()
	{
		return null;
	}
}
