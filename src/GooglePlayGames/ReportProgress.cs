/*
 * Delegate that reports progress for an id as a double and gets a bool through the callback.
 */
using System;

namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
