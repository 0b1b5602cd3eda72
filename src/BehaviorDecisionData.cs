/*
 * Serializable named list of utility contexts that move-set selectors look up by Name on the AI
 * helper.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BehaviorDecisionData
{
    public string Name;
    public List<UtilityContext> Contexts;
}
