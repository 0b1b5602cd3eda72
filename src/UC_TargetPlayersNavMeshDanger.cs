/*
 * Scores how safe the target character's current cell is, as 1 minus its level danger, then
 * replaces values beyond either limit before applying the curve. With no target, the score is 0
 * and the curve is skipped.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/NavMeshNode Danger at Target Player Location")]
public class UC_TargetPlayersNavMeshDanger : UtilityConsideration
{
    public override float CalculateUtilty(UtilityContext context)
    {
        if (context.TargetGameCharacter == null)
        {
            Debug.Log("Calcutility, UC_DistanceToTargetAttackPlayer, no target character set");
            return 0;
        }

        if (context.CurveParameter.MinType == ParameterValueTypes.UseConsiderationDefault)
        {
            context.CurveParameter.SetMinValueFromConsideration(0.0f);
        }

        if (context.CurveParameter.MaxType == ParameterValueTypes.UseConsiderationDefault)
        {
            context.CurveParameter.SetMaxValueFromConsideration(1.0f);
        }

        float nodeDanger = 0;

        var node = context.TargetGameCharacter.AIBlackboard.GetCurrentNode();

        if (node != null)
        {
            // Example: danger 0.3 gives 0.7. With no current cell the value stays 0, and the lower
            // clamp below still applies to it.
            nodeDanger = 1 - node.NodeDangerValue;
        }

        // Values under the limit become MinClampConstant; the limit is the global
        // NotAbovePlatformDangerMinValue by default, otherwise MinClampThreshold.
        if (context.CurveParameter.MinClampType == ParameterValueTypes.UseConsiderationDefault)
        {
            if (nodeDanger < GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue)
            {
                nodeDanger = context.CurveParameter.MinClampConstant;
            }
        }
        else
        {
            if (nodeDanger < context.CurveParameter.MinClampThreshold)
            {
                nodeDanger = context.CurveParameter.MinClampConstant;
            }
        }

        // Values over the limit become MaxClampConstant, which defaults to 1.
        if (context.CurveParameter.MaxClampType == ParameterValueTypes.UseConsiderationDefault)
        {
            if (nodeDanger > GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue)
            {
                nodeDanger = context.CurveParameter.MaxClampConstant;
            }
        }
        else
        {
            if (nodeDanger > context.CurveParameter.MaxClampThreshold)
            {
                nodeDanger = context.CurveParameter.MaxClampConstant;
            }
        }

        float newValue = context.Curve.GetNormalizedValue(nodeDanger, context.CurveParameter);

        return newValue;
    }
}
