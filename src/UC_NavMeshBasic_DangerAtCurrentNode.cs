/*
 * Scores the bot's current cell by the larger of its level danger and its danger from move
 * influences, over a default range of 0 to 1; with no current cell, the curve receives 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/Nav mesh basic - danger at current node")]
public class UC_NavMeshBasic_DangerAtCurrentNode : UtilityConsideration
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

        float max = 0;

        var node = context.AIHelper.Blackboard.GetCurrentNode();

        if(node != null)
        {
            // Example: level danger 0.2 and move danger 0.6 give 0.6.
            max = Mathf.Max(node.NodeDangerValue, node.NodeDangerValueFromMoves);
        }
   
        float newValue = context.Curve.GetNormalizedValue(max, context.CurveParameter);

        return newValue;
    }
}
