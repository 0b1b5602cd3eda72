/*
 * Returns ConstantValue for any input, skipping range checks and the multiplier.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Curves/Constant")]
public class UtilityConstant : UtilityCurve
{
    public float ConstantValue;

    public override float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        return ConstantValue;
    }
}
