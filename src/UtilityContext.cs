using UnityEngine;

[System.Serializable]
public class UtilityContext
{
    #region w/e
    public string                       Name;

    //contexts need modular consideration and curves so they can be mixed and matched later in UI
    //without having to duplicate all the context information.
    public UtilityConsideration         Consideration;
    public UtilityCurve                 Curve;

    public UtilityCurveParameterData    CurveParameter;

    [HideInInspector]
    public LordeNorGameCharacter      TargetGameCharacter;
    [HideInInspector]
    public IMapCharacterMove            ChoosenCharacterMove;

    [HideInInspector]
    public LordeNorGameCharacter      MyCharacter;

    [HideInInspector]
    public PlayerCharacterAIHelper      AIHelper;

    public float                        LastUtilityCalculation;
    #endregion

    /// <summary>
    /// Must run before GetUtility. CurveParameter.Init fills the min and max that the curves read.
    /// </summary>
    public void Init(LordeNorGameCharacter self)
    {
        MyCharacter = self;
        AIHelper    = self.GetComponent<PlayerCharacterAIHelper>();

        CurveParameter.Init();

        // A missing consideration is logged here, and GetUtility then returns 0.
        if (Consideration == null)
            Debug.LogError("[UtilityContext] No consideration found for: " + Name);
    }

    //call from behavior tree - utility nodes for scoring.

    public virtual float GetUtility()
    {
        if (Consideration == null)
            return 0;

        float score = Consideration.CalculateUtilty(this);
        // Kept so the last score can be inspected.
        LastUtilityCalculation = score;
        return score;
    }
}
