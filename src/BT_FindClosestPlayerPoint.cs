/*
 * Behavior-tree conditional that picks the nearest living player character other than its own and
 * publishes that character and its position to shared variables. Each OnUpdate scans
 * GameController.players once. On a hit it fills both outputs and succeeds; otherwise it resets
 * them to null and the zero vector, records a failure message and fails.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BT_FindClosestPlayerPoint: Conditional
{

    public SharedVector2 TargetPoint;
    public SharedLordeNorGameCharacter TargetGameCharacter;

    LordeNorPlayerMachineWithStates characterMachine;
    private GameObject thischaracter;
    private PlayerCharacterAIHelper AIHelper;

    public string LastFailMessage;

    public BT_FindClosestPlayerPoint()
    {
        
    }

    public override void OnAwake()
    {
        thischaracter = gameObject;
        characterMachine = gameObject.GetComponent<LordeNorPlayerMachineWithStates>();
        AIHelper = gameObject.GetComponent<PlayerCharacterAIHelper>();
    }

    public override TaskStatus OnUpdate()
    {
        LordeNorGameCharacter closestEnemy= GetClosestEnemy();

        if(closestEnemy!=null)
        {
            TargetGameCharacter.Value = closestEnemy;
            TargetPoint.Value = closestEnemy.transform.position;
            return TaskStatus.Success;
        }

        // The zero vector serves as the "no target" value: BT_FindPathToNode returns no path when
        // TargetPoint is zero.
        TargetGameCharacter.Value = null;
        TargetPoint.Value = Vector2.zero;
        LastFailMessage = "No character found";
        return TaskStatus.Failure;
    }


    private LordeNorGameCharacter GetClosestEnemy()
    {
        LordeNorGameCharacter closestEnemy = null;
        float smallestDist = float.PositiveInfinity;
        // Distances are measured in 2D, so the z of each transform is ignored.
        Vector2 Pos = transform.position;

        foreach (LordeNorPlayer player in GameController.players.Values)
        {
            // Skips players with no spawned character, dead players, and this task's own game
            // object.
            if (player.gameCharacter != null && player.isAlive && player.gameCharacter.gameObject != gameObject)
            {
                float tempDist = Vector2.Distance(player.gameCharacter.transform.position, Pos);
                // Starting at positive infinity lets any finite distance win; strict less-than
                // keeps the first player enumerated when two are equally close.
                if (tempDist < smallestDist)
                {
                    smallestDist = tempDist;
                    closestEnemy = player.gameCharacterScript;
                }
            }
        }

        return closestEnemy;
    }

}
