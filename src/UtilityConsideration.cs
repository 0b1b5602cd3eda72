/*
 * Base asset type for scores read from a context; the default score is 0.
 */
using UnityEngine;

public abstract class UtilityConsideration : ScriptableObject
{
    public string           ConsiderationName = string.Empty;
    public virtual float    CalculateUtilty(UtilityContext context) { return 0; }
}
