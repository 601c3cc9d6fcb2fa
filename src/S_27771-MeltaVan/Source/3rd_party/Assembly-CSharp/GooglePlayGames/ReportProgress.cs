using System;

namespace GooglePlayGames
{
	/// <summary>
	/// Delegate that takes an id, a double progress value and a callback receiving a bool.
	/// </summary>
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
