/*
 * Passes the blackboard's current health to the curve without setting any consideration default,
 * so the range comes from the curve parameters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/My player health")]
public class UC_MyPlayerHealth : UtilityConsideration
{
    public override float CalculateUtilty(UtilityContext context)
    {
        float health = context.AIHelper.Blackboard.GetCurrentHealth();

        float newValue = context.Curve.GetNormalizedValue(health, context.CurveParameter);

        return newValue;

    }
}
