/*
 * Scores the danger at the end cells of the chosen move's character-move vectors, but only while
 * the bot's own cell is above the platform danger limit. The highest NodeDangerValue among those
 * placed end influences goes through the curve over a default range of 0 to 1; when the current
 * cell is below that limit, the curve receives 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/IMap defense avaid")]
public class UC_IMapDefenseAvaisive : UtilityConsideration
{
    private float Value;
    private int num;
    private float DangerValue;
    private NavMeshNode node;

    public override float CalculateUtilty(UtilityContext context)
    {
        // With no chosen move or no current cell, the score is 0 and the curve is skipped.
        if (context.ChoosenCharacterMove == null)
        {
            Debug.Log("Calcutility, UC_IMapDefenseAvaisive, no selected move set");
            return 0;
        }

        node = context.AIHelper.Blackboard.GetCurrentNode();

        if (node == null)
        {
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

        // Reset on every call because these fields outlive a single evaluation.
        Value = 0f;
        DangerValue = 0f;
        num = 0;

        if (node.NodeDangerValue > GlobalAIHelper.NavMeshNode_PlatformDangerMaxValue)
        {
            foreach (var vector in context.ChoosenCharacterMove.MoveVectors)
            {
                if (vector.IsCharacterMoveVector)
                {
                    if (vector.InfluencedNodes.Count - 1 >= 0)
                    {
                        // The last influence is the vector's end point, and an end influence that
                        // is off the grid is ignored.
                        var lastInfluencer = vector.InfluencedNodes[vector.InfluencedNodes.Count - 1];
                        if (lastInfluencer.WorldNode != null)
                        {
                            Value = lastInfluencer.WorldNode.NodeDangerValue;
                            if (Value > DangerValue)
                            {
                                DangerValue = Value;
                            }
                        }
                    }
                }
            }
        }

        // DangerValue holds the highest danger among the placed end cells, or 0.
        float newValue = context.Curve.GetNormalizedValue(DangerValue, context.CurveParameter);
        
        return newValue;
    }
}
