// Stand-in for Stan's Assets Ultimate Ads' SA.UltimateAds.RewardedVideo: the rewarded video ad.
// No ad network: after Init a video is ready; Show reports OnRewarded(success, item, amount) at the
// start of the next frame on the main thread. The stand-in's own controls (not in the library) are
// the StandIn* members: whether a video is on offer, whether it is watched to the end (the reward
// is given), the reward reported, and how many were shown.
using System;
using UnityEngine.StandIn;

namespace SA.UltimateAds
{
	public static class RewardedVideo
	{
		public static event Action<bool, string, int> OnRewarded;

		static bool initialized;
		static bool showing;

		/// <summary>Stand-in's own: whether the network has a video to show (default true).</summary>
		public static bool StandInAvailable = true;
		/// <summary>Stand-in's own: whether the video is watched to the end (default true).</summary>
		public static bool StandInWatchedToEnd = true;
		/// <summary>Stand-in's own: the reward item and amount reported on success.</summary>
		public static string StandInRewardItem = "Reward";
		public static int StandInRewardAmount = 1;
		/// <summary>Stand-in's own: how many videos Show started.</summary>
		public static int StandInShowCount { get; private set; }

		static RewardedVideo()
		{
			Host.Resetting += () =>
			{
				OnRewarded = null;
				initialized = false;
				showing = false;
				StandInAvailable = true;
				StandInWatchedToEnd = true;
				StandInRewardItem = "Reward";
				StandInRewardAmount = 1;
				StandInShowCount = 0;
			};
		}

		public static void Init()
		{
			initialized = true;
		}

		public static bool IsReady()
		{
			return initialized && StandInAvailable && !showing;
		}

		public static void Show()
		{
			if (!IsReady())
			{
				return;
			}
			showing = true;
			StandInShowCount++;
			bool success = StandInWatchedToEnd;
			string item = success ? StandInRewardItem : string.Empty;
			int amount = success ? StandInRewardAmount : 0;
			Host.Post(() =>
			{
				showing = false;
				if (OnRewarded != null)
				{
					OnRewarded(success, item, amount);
				}
			});
		}
	}
}
