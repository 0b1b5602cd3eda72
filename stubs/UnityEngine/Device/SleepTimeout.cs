// Stand-in for Unity's UnityEngine.SleepTimeout constants.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
