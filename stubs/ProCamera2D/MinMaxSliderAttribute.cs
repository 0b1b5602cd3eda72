// Stand-in for ProCamera2D's MinMaxSliderAttribute: an inspector hint for a Vector2 range.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class MinMaxSliderAttribute : PropertyAttribute
	{
		public readonly float Min;
		public readonly float Max;

		public MinMaxSliderAttribute(float min, float max)
		{
			Min = min;
			Max = max;
		}
	}
}
