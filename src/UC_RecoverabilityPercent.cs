/*
 * Scores the bot's recoverability characteristic mixed with chance, then replaces values beyond
 * either limit before applying the curve.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/Recovery Percent")]
public class UC_RecoverabilityPercent : UtilityConsideration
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
        float Recoverability = context.AIHelper.RecoverabilityCharacteristic;

        float randomChance = UnityEngine.Random.Range(0f, 1f);

        // Averaging halves the random spread: 0.6 with a draw of 0.2 gives 0.4, and any draw keeps
        // 0.6 between 0.3 and 0.8.
        Recoverability = (Recoverability + randomChance) / 2;

        // A value under the lower limit is replaced by MinClampConstant rather than raised to the
        // limit; the limit is the global NotAbovePlatformDangerMinValue unless the parameter
        // supplies its own threshold.
        if (context.CurveParameter.MinClampType == ParameterValueTypes.UseConsiderationDefault)
        {
            if(Recoverability < GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue)
            {
                Recoverability = context.CurveParameter.MinClampConstant;
            }
        }
        else
        {
            if(Recoverability < context.CurveParameter.MinClampThreshold)
            {
                Recoverability = context.CurveParameter.MinClampConstant;
            }
        }

        // The upper side works the same way, with values over the limit becoming MaxClampConstant.
        if (context.CurveParameter.MaxClampType == ParameterValueTypes.UseConsiderationDefault)
        {
            if(Recoverability > GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue)
            {
                Recoverability = context.CurveParameter.MaxClampConstant;
            }
        }
        else
        {
            if(Recoverability > context.CurveParameter.MaxClampThreshold)
            {
                Recoverability = context.CurveParameter.MaxClampConstant;
            }
        }

        float newValue = context.Curve.GetNormalizedValue(Recoverability, context.CurveParameter);

        return newValue;
    }
}
