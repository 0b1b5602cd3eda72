using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BT_FindClosestPlayer : BehaviorDesigner.Runtime.Tasks.Conditional
{
    public SharedTransform Target;


    public override TaskStatus OnUpdate()
    {
        LordeNorGameCharacter closestEnemy = GetClosestEnemy();
        if (closestEnemy != null)
        {
            // The transform comes from gameCharacterScript, while the distance was measured on
            // gameCharacter.
            Target.Value = closestEnemy.transform;
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }

    //Returns the closest enemy not defeated.
    private LordeNorGameCharacter GetClosestEnemy()
    {
        LordeNorGameCharacter closestEnemy = null;
        // Squared distances are compared. This keeps the same order as real distances without
        // taking a square root.
        float distance = Mathf.Infinity;
        Vector2 position = transform.position;

        //Find closest enemy
        foreach (LordeNorPlayer p in GameController.players.Values)
        {
            // Skips this fighter, defeated players and any player without a character. A tie
            // keeps the first player found.
            if (p.gameCharacter != null && p.isAlive && p.gameCharacter.gameObject != gameObject)
            {
                Vector2 diff = (Vector2)p.gameCharacter.transform.position - position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    closestEnemy = p.gameCharacterScript;
                    distance = curDistance;
                }
            }
        }

        //Return closest enemy, null if no enemies
        return closestEnemy;
    }
}
