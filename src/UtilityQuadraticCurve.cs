/*
 * Raises the value's fraction between min and max to the power Factor, applies the multiplier,
 * then flips the result when IsPositive is false.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Curves/Quadratic")]
public class UtilityQuadraticCurve : UtilityCurve
{
    public float Factor     = 1f;
    public bool IsPositive  = true;

    public override float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        float minValue = ParamterData.GetMinValue();
        float maxValue = ParamterData.GetMaxValue();

        float NewValue;
        bool ValidRange = ValidRangeForValue(out NewValue, Value, ParamterData);

        if (ValidRange)
        {
            NewValue = Mathf.Pow(((Value - minValue) / (maxValue - minValue)), Factor);
        }

        NewValue = GetNormValueAfterMultiplication(NewValue, ParamterData); //everytime

        // The flip comes after the multiplier and also applies to forced out-of-range results: min
        // 0, max 10, value 5 and Factor 2 give 0.25, flipped to 0.75.
        if (!IsPositive)
            NewValue = 1 - NewValue;

        return NewValue;
    }
}
