/*
 * Holds a curve's range settings along with the shared steps that the curves use.
 * UtilityCurveParameterData resolves the minimum and maximum either from its own constants or from
 * defaults passed in by a consideration, and curves read them through GetMinValue and GetMaxValue.
 * A curve checks the range with ValidRangeForValue, shapes the value when it is in range, and ends
 * with GetNormValueAfterMultiplication.
 */
using UnityEngine;

[System.Serializable]
public class UtilityCurveParameterData
{
    /// <summary>
    /// ConstantValue uses MinConstant or MaxConstant; any other type uses the consideration's
    /// default.
    /// </summary>
    public ParameterValueTypes          MinType;
    public ParameterValueTypes          MaxType;

    public ParamterOutOfRangeHandling   MinOutOfRangeHandling;
    public ParamterOutOfRangeHandling   MaxOutOfRangeHandling;

    /// <summary>
    /// Results are scaled by 1 + ConstantMultiplier, so a value of 0 leaves them unchanged.
    /// </summary>
    public float                        ConstantMultiplier;

    public float                        MinConstant;
    public float                        MaxConstant;

    public ParameterValueTypes          MinClampType;
    public ParameterValueTypes          MaxClampType;

    /// <summary>
    /// Replacement values for the clamping considerations: a value beyond a threshold is replaced
    /// by one of these, not by the threshold itself.
    /// </summary>
    public float                        MinClampConstant;
    public float                        MaxClampConstant = 1f;

    public float                        MinClampThreshold;
    public float                        MaxClampThreshold = 1f;

    /// <summary>
    /// Both defaults are 0 until a consideration sets them.
    /// </summary>
    private float                       MinConsiderationDefault;
    private float                       MaxConsiderationDefault;

    private float                       MinValue;
    private float                       MaxValue;

    /// <summary>
    /// Must run once so that constant-based limits are in place before any consideration that sets
    /// no defaults reads them.
    /// </summary>
    public void Init()
    {
        RecomputeMaxValue();
        RecomputeMinValue();
    }

    public float GetMaxValue()
    {
        return MaxValue;
    }

    public float GetMinValue()
    {
        return MinValue;
    }

    /// <summary>
    /// Stores the default and recomputes, though if MinType is ConstantValue the result stays
    /// MinConstant.
    /// </summary>
    public void SetMinValueFromConsideration(float Min)
    {
        MinConsiderationDefault = Min;
        RecomputeMinValue();
    }

    public void SetMaxValueFromConsideration(float Max)
    {
        MaxConsiderationDefault = Max;
        RecomputeMaxValue();
    }

    private void RecomputeMinValue()
    {
        if(MinType == ParameterValueTypes.ConstantValue)
        {
            MinValue = MinConstant;
            return;
        }
        MinValue = MinConsiderationDefault;
    }

    private void RecomputeMaxValue()
    {
        if (MaxType == ParameterValueTypes.ConstantValue)
        {
            MaxValue = MaxConstant;
            return;
        }
        MaxValue = MaxConsiderationDefault;
    }
}

public abstract class UtilityCurve : ScriptableObject
{
    public virtual float GetNormalizedValue(float Value, UtilityCurveParameterData ParamterData)
    {
        return 0;
    }

    /// <summary>
    /// Example: 0.5 with multiplier 0.2 gives 0.6, while a multiplier of -1 always gives 0.
    /// </summary>
    public float GetNormValueAfterMultiplication(float Value, UtilityCurveParameterData ParamterData)
    {
        return Value + (Value * ParamterData.ConstantMultiplier);
    }

    /// <summary>
    /// Returns false, with NewValue forced to 1 or 0, only when the matching handling is AlwaysOne
    /// or AlwaysZero; any other handling returns true and leaves the raw value to the curve, even
    /// outside the range.
    /// </summary>
    public bool ValidRangeForValue(out float NewValue, float Value, UtilityCurveParameterData ParamterData)
    {
        bool ValidRange = true;
        float minValue  = ParamterData.GetMinValue();
        float maxValue  = ParamterData.GetMaxValue();

        NewValue = -1;

        if (Value < minValue)
        {
            if (ParamterData.MinOutOfRangeHandling == ParamterOutOfRangeHandling.AlwaysOne)
            {
                ValidRange  = false;
                NewValue    = 1;
            }
            else if (ParamterData.MinOutOfRangeHandling == ParamterOutOfRangeHandling.AlwaysZero)
            {
                ValidRange  = false;
                NewValue    = 0;
            }
        }

        // Checked after the minimum, so when both sides apply, the maximum side's forced value
        // wins.
        if (Value > maxValue)
        {
            if (ParamterData.MaxOutOfRangeHandling == ParamterOutOfRangeHandling.AlwaysOne)
            {
                ValidRange  = false;
                NewValue    = 1;
            }
            else if (ParamterData.MaxOutOfRangeHandling == ParamterOutOfRangeHandling.AlwaysZero)
            {
                ValidRange  = false;
                NewValue    = 0;
            }
        }

        return ValidRange;
    }
}
