/*
 * Scores only the level danger of the bot's current cell, ignoring move influences, over a default
 * range of 0 to 1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/Nav mesh basic - danger for level at node")]
public class UC_NavMeshBasic_DangerForLevelAtCurrentNode : UtilityConsideration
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

        float nodeDanger = 0;

        var node = context.AIHelper.Blackboard.GetCurrentNode();

        if (node != null)
        {
            // Danger below NavMeshNode_NotAbovePlatformDangerMinValue counts as 0, and so does
            // having no current cell, so only cells at or above that limit raise the input.
            if(node.NodeDangerValue >= GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue)
            {
                nodeDanger = node.NodeDangerValue;
            }
        }

        float newValue = context.Curve.GetNormalizedValue(nodeDanger, context.CurveParameter);

        return newValue;
    }
}
