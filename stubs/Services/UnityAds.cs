// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements), shaped after GUI_shop's calls. There is no
// ad network here: after Initialize a video is always ready, and Show reports it watched to the end
// through the options' callback at once. Nothing is drawn.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId)
		{
			isInitialized = true;
			Debug.Log("[Ads] Unity Ads started for game " + gameId);
		}

		public static bool IsReady(string placementId) => isInitialized;

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log(result == ShowResult.Finished
				? "[Ads] Unity Ads video '" + placementId + "' shown, watched to the end"
				: "[Ads] Unity Ads video '" + placementId + "' not shown: Unity Ads not started");
			options?.resultCallback?.Invoke(result);
		}
	}
}
