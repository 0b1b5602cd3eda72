// Stand-in for Unity's UnityEngine.Analytics.AnalyticsEvent (standard events): each event goes through
// Analytics.CustomEvent with its parameters, so it is written to the log.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class AnalyticsEvent
	{
		static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params object[] pairs)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2) if (pairs[i + 1] != null) data[(string)pairs[i]] = pairs[i + 1];
			if (eventData != null) foreach (KeyValuePair<string, object> p in eventData) data[p.Key] = p.Value;
			return Analytics.CustomEvent(name, data);
		}

		public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null) { return Send("game_start", eventData); }

		public static AnalyticsResult GameOver(string levelName = null, IDictionary<string, object> eventData = null) { return Send("game_over", eventData, "level_name", levelName); }

		public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) { return Send("tutorial_start", eventData, "tutorial_id", tutorialId); }

		public static AnalyticsResult TutorialSkip(string tutorialId = null, IDictionary<string, object> eventData = null) { return Send("tutorial_skip", eventData, "tutorial_id", tutorialId); }

		public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) { return Send("tutorial_complete", eventData, "tutorial_id", tutorialId); }

		public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) { return Send("tutorial_step", eventData, "step_index", stepIndex, "tutorial_id", tutorialId); }

		public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) { return Send("screen_visit", eventData, "screen_name", screenName); }

		public static AnalyticsResult FirstInteraction(string actionId = null, IDictionary<string, object> eventData = null) { return Send("first_interaction", eventData, "action_id", actionId); }

		public static AnalyticsResult AdStart(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null) { return Send("ad_start", eventData, "rewarded", rewarded, "network", network, "placement_id", placementId); }

		public static AnalyticsResult AdComplete(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null) { return Send("ad_complete", eventData, "rewarded", rewarded, "network", network, "placement_id", placementId); }
	}
}
