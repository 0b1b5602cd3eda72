/*
 * Returns the input scaled by 1 + ConstantMultiplier with no range check or shaping; for example,
 * 0.4 with multiplier 0.5 gives 0.6.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Curves/Gaussian")]
public class UtilityGuassianCurve : UtilityCurve
{
    public float XCenterOfPeek;
    public float StandardDeviation;

    public override float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        float minValue = ParamterData.GetMinValue();
        float maxValue = ParamterData.GetMaxValue();

        float NewValue = 0;
        
        NewValue = GetNormValueAfterMultiplication(Value, ParamterData); //everytime
        return NewValue;
    }
}
