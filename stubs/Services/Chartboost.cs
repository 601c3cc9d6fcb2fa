// Stand-in for the Chartboost ads SDK (namespace ChartboostSDK), shaped after the calls that GUI_shop,
// GUI_DungeonReward and startManager make. There is no ad network here: once CreateWithAppId has run, a
// location that was asked to cache an ad holds one that stays ready, and showing it reports at once that
// the rewarded video was watched to the end or that the interstitial was closed. Nothing is drawn.
// (The enums CBClickError, CBLevelType and CBStatusBarBehavior come with the game's sources.)
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString() => name;
	}

	public static class Chartboost
	{
		static bool initialized;
		static readonly HashSet<CBLocation> cachedInterstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> cachedRewardedVideos = new HashSet<CBLocation>();

		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		public static void CreateWithAppId(string appId, string appSignature)
		{
			initialized = true;
			UnityEngine.Debug.Log("[Ads] Chartboost started for app " + appId);
		}

		public static bool isInitialized() => initialized;

		// Caching needs a started SDK; a cached ad stays ready after it is shown.
		public static void cacheInterstitial(CBLocation location)
		{
			if (initialized)
				cachedInterstitials.Add(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (initialized)
				cachedRewardedVideos.Add(location);
		}

		public static bool hasInterstitial(CBLocation location) => cachedInterstitials.Contains(location);

		public static bool hasRewardedVideo(CBLocation location) => cachedRewardedVideos.Contains(location);

		public static void showInterstitial(CBLocation location)
		{
			if (!hasInterstitial(location))
			{
				UnityEngine.Debug.Log("[Ads] Chartboost interstitial at " + location + " not cached: nothing shown");
				return;
			}
			UnityEngine.Debug.Log("[Ads] Chartboost interstitial shown at " + location + " and closed");
			didCloseInterstitial?.Invoke(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!hasRewardedVideo(location))
			{
				UnityEngine.Debug.Log("[Ads] Chartboost rewarded video at " + location + " not cached: nothing shown");
				return;
			}
			UnityEngine.Debug.Log("[Ads] Chartboost rewarded video shown at " + location + ", watched to the end");
			// No reward amount is configured for any location, so the reported amount is 0.
			didCompleteRewardedVideo?.Invoke(location, 0);
		}
	}
}
