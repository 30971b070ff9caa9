// Stand-in for the TouchKit gesture plug-in's swipe recognizer; no touch arrives, so it never fires.
using System;

public class TKArbitrarySwipeRecognizer : TKAbstractGestureRecognizer
{
#pragma warning disable 0067
	public event Action<TKArbitrarySwipeRecognizer> gestureRecognizedEvent;
#pragma warning restore 0067

	/// <summary>
	/// Only swipes that start inside this frame count.
	/// </summary>
	public TKRect? boundaryFrame;

	public TKArbitrarySwipeRecognizer(float minimumDistance)
	{
	}

	/// <summary>
	/// Of up, down, left and right, the one nearest the last swipe's direction.
	/// </summary>
	public TKSwipeDirection closestUDLRDirection { get; private set; }
}
