// Stand-in for Stan's Assets Ultimate Ads' SA.UltimateAds.Video: the interstitial video ad.
// No ad network: after Init a video is ready; Show reports OnFinished at the start of the next
// frame on the main thread. The stand-in's own controls (not in the library) are the StandIn*
// members: whether a video is on offer, whether it is watched to the end, and how many were shown.
using System;
using UnityEngine.StandIn;

namespace SA.UltimateAds
{
	public static class Video
	{
		public static event Action<bool> OnFinished;

		static bool initialized;
		static bool showing;

		/// <summary>Stand-in's own: whether the network has a video to show (default true).</summary>
		public static bool StandInAvailable = true;
		/// <summary>Stand-in's own: the result Show reports through OnFinished (default true).</summary>
		public static bool StandInWatchedToEnd = true;
		/// <summary>Stand-in's own: how many videos Show started.</summary>
		public static int StandInShowCount { get; private set; }

		static Video()
		{
			Host.Resetting += () =>
			{
				OnFinished = null;
				initialized = false;
				showing = false;
				StandInAvailable = true;
				StandInWatchedToEnd = true;
				StandInShowCount = 0;
				LastAdNetworkPlayed = null;
			};
		}

		/// <summary>The network that showed the last video ("StandIn"), null before any.</summary>
		public static string LastAdNetworkPlayed { get; private set; }

		public static void Init()
		{
			initialized = true;
		}

		public static bool IsVideoReady()
		{
			return initialized && StandInAvailable && !showing;
		}

		public static void Show()
		{
			if (!IsVideoReady())
			{
				return;
			}
			showing = true;
			StandInShowCount++;
			LastAdNetworkPlayed = "StandIn";
			bool result = StandInWatchedToEnd;
			Host.Post(() =>
			{
				showing = false;
				if (OnFinished != null)
				{
					OnFinished(result);
				}
			});
		}
	}
}
