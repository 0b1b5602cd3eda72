/*
 * Maps an in-range value through the logistic 1 / (1 + e^-Value) and then applies the multiplier;
 * out-of-range handling can force 0 or 1 first.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Curves/Logistic")]
public class UtililtyLogrithmicCurve : UtilityCurve
{
    public float EulersNumber = 2.71828f;

    public override float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        float minValue = ParamterData.GetMinValue();
        float maxValue = ParamterData.GetMaxValue();

        float NewValue;
        bool ValidRange = ValidRangeForValue(out NewValue, Value, ParamterData);

        if (ValidRange)
        {
            // Uses the raw value rather than its position between min and max, so 0 gives 0.5 and
            // 2 gives about 0.88.
            NewValue = 1 / (1 + Mathf.Pow(EulersNumber, -Value));
        }

        NewValue = GetNormValueAfterMultiplication(NewValue, ParamterData); //everytime
        return NewValue;
    }
}
