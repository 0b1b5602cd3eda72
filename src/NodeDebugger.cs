/*
 * MonoBehaviour that mirrors one NavMeshNode into public fields. Init copies the node's
 * coordinates, connection validity, wall and platform flags and prepopulated danger value, and
 * moves this object to the node's position. Only the move-based danger is refreshed afterwards:
 * Start schedules UpdateDangerValue once a second with no delay, and that method reads navnode, so
 * Init must have run first.
 */
using UnityEngine;

public class NodeDebugger : MonoBehaviour
{
    public int X;
    public int Y;

    public bool TopIsValid;
    public bool LeftIsValid;
    public bool BottomIsValid;
    public bool RightIsValid;
    public bool TopLeftIsValid;
    public bool TopRightIsValid;
    public bool BottomLeftIsValid;
    public bool BottomRightIsValid;
    public bool IsPlatformNode;
    public bool IsWallToLeft;
    public bool IsWallToRigth;
    public float DangerValue;
    public float DangerValueFromMove;

    public NavMeshNode navnode;

    public void Start()
    {
        InvokeRepeating("UpdateDangerValue", 0, 1);
    }

    public void UpdateDangerValue()
    {
        DangerValueFromMove = navnode.NodeDangerValueFromMoves;
    }
	
    public void Init(NavMeshNode node)
    {
        X = node.X;
        Y = node.Y;

        // A missing connection shows as invalid, so false here does not tell an absent neighbour
        // from a blocked one.
        TopIsValid = node.Top != null ? node.Top.Valid : false;
        LeftIsValid = node.Left != null ? node.Left.Valid : false; ;
        BottomIsValid = node.Bottom != null ? node.Bottom.Valid : false; ;
        RightIsValid = node.Right != null ? node.Right.Valid : false; ;
        TopLeftIsValid = node.TopLeft != null ? node.TopLeft.Valid : false; ;
        TopRightIsValid = node.TopRight != null ? node.TopRight.Valid : false; ;
        BottomLeftIsValid = node.BottomLeft != null ? node.BottomLeft.Valid : false; ;
        BottomRightIsValid = node.BottomRight != null ? node.BottomRight.Valid : false; ;

        this.transform.position = node.Position;
        IsPlatformNode = node.IsPlatformNode;
        IsWallToLeft = node.IsWallToLeft;
        IsWallToRigth = node.IsWallToRight;
        DangerValue = node.NodeDangerValue;

        this.navnode = node;
    }
	
}
