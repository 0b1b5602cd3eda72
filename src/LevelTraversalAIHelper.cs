/*
 * Serializable level-layout data for AI traversal. It covers per-platform colliders with a
 * pass-through flag and scalable walls, a shared-variable wrapper so platform info can be used as
 * a behavior-tree variable, and a scene component holding the platform list, the bottom floor, the
 * layer masks and a NavMeshGrid.
 */
using System.Collections.Generic;
using UnityEngine;

//used to help calculate level travesabilty

[System.Serializable]
public class LevelPlatformInfo
{
    public bool CanPassThrough;

    public BoxCollider2D Platform;
    public List<BoxCollider2D> ScalableWalls;
}

[System.Serializable]
public class SharedLevelPlatformInfo : BehaviorDesigner.Runtime.SharedVariable<LevelPlatformInfo>
{

    /// <summary>
    /// Lets a plain LevelPlatformInfo be assigned where the shared variable is expected, by
    /// wrapping it in a new instance.
    /// </summary>
    public static implicit operator SharedLevelPlatformInfo(LevelPlatformInfo value)
    {
        return new SharedLevelPlatformInfo { Value = value };
    }


}

public class LevelTraversalAIHelper : MonoBehaviour
{
    public List<LevelPlatformInfo> PlatformInformation = new List<LevelPlatformInfo>();

    public BoxCollider2D BottomFloor;

    public GameController GameController;
    public LayerMask LayerMaskForLevelObjects;
    public LayerMask LayerMaskForDirectionalLevelObjects;
    public LayerMask LayerMaskForBiDirectionalLevelObject;
    public LayerMask LayerMaskForClimbable;

    public NavMeshGrid NavMeshGrid;

    void Start()
    {

    }

    void Update()
    {

    }
}
