/*
 * Maps an in-range value to its fraction of the way from min to max, flips it if IsNegativeSlope
 * is set, then applies the multiplier.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Curves/Linear")]
public class UtilityLinearCurve : UtilityCurve
{
    public bool IsNegativeSlope;

    public override float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        float minValue = ParamterData.GetMinValue();
        float maxValue = ParamterData.GetMaxValue();

        float NewValue;
        bool ValidRange = ValidRangeForValue(out NewValue, Value, ParamterData);

        if (ValidRange)
        {
            // Example: min 2, max 10 and value 4 give 0.25, or 0.75 with a negative slope.
            NewValue = (Value - minValue) / (maxValue - minValue);

            if (IsNegativeSlope)
                NewValue = 1 - NewValue;
        }

        NewValue = GetNormValueAfterMultiplication(NewValue, ParamterData); //everytime
        return NewValue;
    }
}
