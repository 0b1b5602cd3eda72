/*
 * Feeds the curve a uniform random value drawn between the parameter's minimum and maximum.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/Randomizer")]
public class UC_Randomizer : UtilityConsideration
{
    public override float CalculateUtilty(UtilityContext context)
    {
        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault)
        {
            context.CurveParameter.SetMinValueFromConsideration(0.0f);
        }

        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault)
        {
            context.CurveParameter.SetMaxValueFromConsideration(1.0f);
        }

        // The defaults are set first, so a range left to the consideration reads as 0 to 1;
        // Random.Range with floats can return either end.
        float randomness = Random.Range(context.CurveParameter.GetMinValue(), context.CurveParameter.GetMaxValue());

        float newValue = context.Curve.GetNormalizedValue(randomness, context.CurveParameter);

        return newValue;
    }
}
