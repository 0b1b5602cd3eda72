// Stand-in for Unity's UnityEngine.Screen: keeps the sleep timeout setting (there is no display).
namespace UnityEngine
{
	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
