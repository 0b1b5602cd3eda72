/*
 * Node of a staggered 2D navigation grid for the AI. It links to up to eight neighbouring nodes
 * through one-way connections tested with Physics2D linecasts, records the walls and platforms
 * those casts hit, and holds a position-based danger value plus one taken from move influences.
 * InitializeConnections must run on every node first, because the connection checks and
 * InitializePrepopulatedDangerValues read the links and flags it sets. CheckConnectionsPass1 must
 * finish on all nodes before CheckConnectionsPass2, which invalidates links into the nodes Pass1
 * marked bad.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A Data class for storing information about nodes in a grid.
/// It also has a reference to nearby nodes to construct an abstract map or graphical representation.
/// </summary>
public class NavMeshNode
{
    /// <summary>
    /// Set only by CheckConnectionsPass1. A bad node stays in the grid with its outgoing links
    /// disabled. Links from other nodes into it stay valid until CheckConnectionsPass2 runs.
    /// </summary>
    public bool BadNode;
    /// <summary>
    /// A value determined by the node's position in the map for pregenerated wall, bottom, and top danger value maps
    /// </summary>
    public float NodeDangerValue;

    /// <summary>
    /// A Node with AIBlackboard classes
    /// </summary>
    public ConcurrentList<AIBlackboard> CharactersAtNode = new ConcurrentList<AIBlackboard>(0);

    /// <summary>
    /// Contains overall danger value for move setting at a node - For example higher values mean that NPCs are more likely to do something at a node
    /// and thus more dangerous.
    /// Calculated from the highest utility value of the move influencers at the node
    /// </summary>
    public float NodeDangerValueFromMoves;

    /// <summary>
    /// Grid column and row. The connection code indexes grid.Nodes[X, Y] with them and uses the
    /// parity of Y to pick diagonal neighbours.
    /// </summary>
    public int X;
    public int Y;

    /// <summary>
    /// Set by InitializeConnections when the downward cast hits a level object, and cleared again
    /// when Pass1 marks the node bad. The two wall flags below follow the same rule for the
    /// horizontal casts.
    /// </summary>
    public bool IsPlatformNode;
    public Transform LevelPlatformElement;
    public bool IsWallToLeft;
    public bool IsWallToRight;
    public Transform LevelWallElement;

    /// <summary>
    /// World position used as the endpoint of every linecast and debug line, and by the danger
    /// calculations.
    /// </summary>
    public Vector2 Position;

    public ConcurrentList<IMapMoveWorldInfluence> MoveInfluencersAtNode = new ConcurrentList<IMapMoveWorldInfluence>(0);

    /// <summary>
    /// Every connection this node creates is added here as well as to its direction field, so the
    /// list holds from zero to eight outgoing links.
    /// </summary>
    [HideInInspector]
    public List<NavMeshNodeConnection> Connections = new List<NavMeshNodeConnection>(0);

    /// <summary>
    /// Vertical links skip a row: Top points to row Y+2 and Bottom to Y-2 in the same column, while
    /// rows Y+1 and Y-1 are reached by the diagonals.
    /// </summary>
    public NavMeshNodeConnection Top;
    public NavMeshNodeConnection Left;
    public NavMeshNodeConnection Bottom;
    public NavMeshNodeConnection Right;


    /// <summary>
    /// Diagonal targets depend on row parity. On even rows the left diagonals use column X and the
    /// right diagonals column X+1; on odd rows they use X-1 and X.
    /// </summary>
    public NavMeshNodeConnection TopLeft;
    public NavMeshNodeConnection TopRight;

    public NavMeshNodeConnection BottomLeft;
    public NavMeshNodeConnection BottomRight;

    public NodeDebugger DebugNode;

    //temp vars for calculation
    int numOfInf = 0;
    float valOfInf = 0;
    public NavMeshNode(float x, float y, Vector2 position, NavMeshGrid grid)
    {
        Initialize(x, y, position, grid);
    }

    /// <summary>
    /// The int cast truncates fractional coordinates toward zero, so 3.9 becomes column 3. Only the
    /// coordinates and position are set; links, flags and danger values keep what they had.
    /// </summary>
    public void Initialize(float x, float y, Vector2 position, NavMeshGrid grid)
    {
        X = (int)x;
        Y = (int)y;
        this.Position = position;
    }

    /// <summary>
    /// Takes the highest move utility among the node's influences. The running maximum starts at 0,
    /// so an empty list or only negative utilities leave the result at 0. For example, utilities
    /// 0.2, 0.7 and 0.4 give 0.7.
    /// </summary>
    public void CalcNodeDangerValueFromMoves_MaxValue()
    {
        valOfInf = 0;
        float utility = 0;
        numOfInf = MoveInfluencersAtNode.Count;
        foreach(var influence in MoveInfluencersAtNode)
        {
            utility = IMapCharacterMove.GetUtilityValueForMove(influence);
            if(utility > valOfInf)
            {
                valOfInf = utility;
            }
        }
        NodeDangerValueFromMoves = valOfInf;
    }

    /// <summary>
    /// Checks the node connections and marks this node as a bad node if it has too few valid connections.
    /// </summary>
    public void CheckConnectionsPass1(NavMeshGrid grid)
    {
        // Already-bad nodes are skipped, so running this pass again does not recount them.
        if (BadNode == true)
            return;

        int validConnections = 0;

        //count the valid connections
        if(Top != null && Top.Valid == true)
        {
            validConnections++;
        }
        if (Bottom != null && Bottom.Valid == true)
        {
            validConnections++;
        }
        if (Left != null && Left.Valid == true)
        {
            validConnections++;
        }
        if (Right != null && Right.Valid == true)
        {
            validConnections++;
        }

        if (TopLeft != null && TopLeft.Valid == true)
        {
            validConnections++;
        }
        if (TopRight != null && TopRight.Valid == true)
        {
            validConnections++;
        }

        if (BottomLeft != null && BottomLeft.Valid == true)
        {
            validConnections++;
        }
        if (BottomRight != null && BottomRight.Valid == true)
        {
            validConnections++;
        }

        // Fewer than three valid links out of at most eight marks the node bad; a node whose only
        // valid links are Left and Right counts 2. Only this node's outgoing links are disabled,
        // so the results do not depend on the order nodes are visited.
        if (validConnections < 3)
        {
            BadNode = true;
            //keep node around for searches through the map.

            IsPlatformNode = false;
            IsWallToLeft = false;
            IsWallToRight = false;

            DisableConnections();
        }
    }

    /// <summary>
    /// Invalidates the connections that lead to bad nodes
    /// </summary>
    public void CheckConnectionsPass2()
    {
        // Needs Pass1 to have finished on every neighbour. This pass only invalidates links and
        // does not recount them, so a node that drops below three valid links here is not marked
        // bad.
        if(Top != null && Top.Node != null && Top.Node.BadNode == true)
        {
            Top.Valid = false;
        }
        if (Bottom != null && Bottom.Node != null && Bottom.Node.BadNode == true)
        {
            Bottom.Valid = false;
        }
        if (Left != null && Left.Node != null && Left.Node.BadNode == true)
        {
            Left.Valid = false;
        }
        if (Right != null && Right.Node != null && Right.Node.BadNode == true)
        {
            Right.Valid = false;
        }
        if (TopLeft != null && TopLeft.Node != null && TopLeft.Node.BadNode == true)
        {
            TopLeft.Valid = false;
        }
        if (TopRight != null && TopRight.Node != null && TopRight.Node.BadNode == true)
        {
            TopRight.Valid = false;
        }
        if (BottomLeft != null && BottomLeft.Node != null && BottomLeft.Node.BadNode == true)
        {
            BottomLeft.Valid = false;
        }
        if (BottomRight != null && BottomRight.Node != null && BottomRight.Node.BadNode == true)
        {
            BottomRight.Valid = false;
        }
    }

    /// <summary>
    /// Marks every existing outgoing link invalid but keeps the connection objects, so walks
    /// through Top, Left and the other fields still reach the neighbours.
    /// </summary>
    public void DisableConnections()
    {
        if (Top != null)
        {
            Top.Valid = false;
        }
        if (Bottom != null)
        {
            Bottom.Valid = false;
        }
        if (Left != null)
        {

            Left.Valid = false;
        }
        if (Right != null)
        {
            Right.Valid = false;
        }

        if (BottomLeft != null)
        {
            BottomLeft.Valid = false;
        }
        if (BottomRight != null)
        {
            BottomRight.Valid = false;
        }
        if (TopRight != null)
        {
            TopRight.Valid = false;
        }
        if (TopLeft != null)
        {

            TopLeft.Valid = false;
        }
    }
    /// <summary>
    /// Draws the node connections, this is technically for debug visualisation but could be used to render the remains of the maze I guess.
    /// </summary>
    public void DrawConnections()
    {
        if (Top != null && Top.Valid == true)
        {
            Top.DrawLine();
        }
        if (Bottom != null && Bottom.Valid == true)
        {
            Bottom.DrawLine();
        }
        if (Left != null && Left.Valid == true)
        {

            Left.DrawLine();
        }
        if (Right != null && Right.Valid == true)
        {
            Right.DrawLine();
        }

        if (BottomLeft != null && BottomLeft.Valid == true)
        {
            BottomLeft.DrawLine();
        }
        if (BottomRight != null && BottomRight.Valid == true)
        {
            BottomRight.DrawLine();
        }
        if (TopRight != null && TopRight.Valid == true)
        {
            TopRight.DrawLine();
        }
        if (TopLeft != null && TopLeft.Valid == true)
        {

            TopLeft.DrawLine();
        }
    }

    /// <summary>
    /// Chooses one of three formulas by the node's flags, checked in this order: platform node,
    /// node beside a wall, or open space. Each walk follows neighbour links without checking
    /// whether they are Valid, looking only at the flags of the nodes it reaches.
    /// </summary>
    public void InitializePrepopulatedDangerValues(NavMeshGrid grid)
    {
        if (IsPlatformNode)
        {
            NavMeshNode start = this;
            NavMeshNode end = this;
            Vector2 StartPosition = start.Position;
            Vector2 EndPosition = end.Position;

            //Work out and the left and right extents of the platform
            while (start.Left != null && start.Left.Node.IsPlatformNode == true)
            {
                // The walk stops before stepping onto a node that has no Left link of its own, so
                // a node in column 0 never becomes the start. The right-hand walk mirrors this
                // with Right links.
                if (start.Left.Node.Left != null)
                {
                    start = start.Left.Node;
                    StartPosition = start.Position;
                }
                else
                {
                    break;
                }
            }
            
            while (end.Right != null && end.Right.Node.IsPlatformNode == true)
            {
                if (end.Right.Node.Right != null)
                {
                    end = end.Right.Node;
                    EndPosition = end.Position;
                }
                else
                {
                    break;
                }
            }

            // If the platform has no positive width, this raw constant is used as the
            // interpolation factor, and Mathf.Lerp clamps it into 0..1.
            float lerpT = GlobalAIHelper.NavMeshNode_PlatformDangerMaxValue;

            if(EndPosition.x - StartPosition.x > 0)
            {
                // The offset from the left end is measured in half-platform widths and reduced to
                // its fractional part. On a platform from x 0 to 10, x 4 gives 0.8 and x 5 gives
                // 0. The value therefore climbs toward the maximum across each half and drops back
                // to the minimum at the centre and the right end.
                lerpT = (this.Position.x - StartPosition.x) / ((EndPosition.x - StartPosition.x) / 2);
                lerpT = Mathf.Abs((float)(lerpT - System.Math.Truncate(lerpT)));
            }
            lerpT = Mathf.Lerp(GlobalAIHelper.NavMeshNode_PlatformDangerMinValue, GlobalAIHelper.NavMeshNode_PlatformDangerMaxValue, lerpT);
            NodeDangerValue = lerpT;
        }
        else if(IsWallToLeft || IsWallToRight)
        {
            Vector2 StartPosition = Position;
            Vector2 EndPosition = Position;
            NavMeshNode start = this;
            NavMeshNode end = this;
            // Walks down, then up, over nodes flagged beside a wall on either side. Each step
            // moves two rows, because Bottom and Top skip a row.
            while (start.Bottom != null && (start.Bottom.Node.IsWallToLeft == true || start.Bottom.Node.IsWallToRight == true))
            {//go down while the node below is next to a level wall
                start = start.Bottom.Node;
                StartPosition = start.Position;
            }

            while (end.Top != null && (end.Top.Node.IsWallToLeft == true || end.Top.Node.IsWallToRight == true))
            {//go up until we find the top most node next to a level wall
                end = end.Top.Node;
                EndPosition = end.Position;
            }

            // Midpoint default. It is kept when the walked positions give no positive y span.
            float lerpT = 0.5f;

            if (EndPosition.y - StartPosition.y > 0)
            {
                // Height fraction along the wall run. With the lowest wall node at y 0 and the
                // highest at y 8, a node at y 2 gives 0.25, so danger rises from the wall minimum
                // at the bottom to the wall maximum at the top.
                lerpT = (this.Position.y - StartPosition.y) / (EndPosition.y - StartPosition.y);
            }

            lerpT = Mathf.Lerp(GlobalAIHelper.NavMeshNode_WallDangerMinValue, GlobalAIHelper.NavMeshNode_WallDangerMaxValue, lerpT);

            NodeDangerValue = lerpT;
        }
        else
        {
            //check to see if there is a platform below this node
            bool IsAbovePlatform = false;
            NavMeshNode start = this;

            // Follows Bottom links, valid or not, until it finds a platform node or the column
            // ends. Only the first platform below matters.
            while (start.Bottom != null)
            {
                start = start.Bottom.Node;
                if (start.IsPlatformNode == true)
                {
                    IsAbovePlatform = true;
                    break;
                }
            }

            //find out how far along the x axis we are
            Vector2 StartPosition = grid.Offset;
            Vector2 EndPosition = grid.Offset;
            // The extents cover the whole level bounds measured from grid.Offset, not the area
            // around this node.
            EndPosition.x += grid.gameController.boundsWidth;
            EndPosition.y += grid.gameController.boundsHeight;

            float lerpT = GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue;

            if(EndPosition.x - StartPosition.x > 0)
            {
                // Uses the same half-width sawtooth as platforms, then inverts it with 1 - t
                // below. With a level 20 wide starting at x 0, x 5 gives 0.5 and the midpoint
                // value, while x 0 and x 10 give t 0 and so the range maximum.
                lerpT = (this.Position.x - StartPosition.x) / ((EndPosition.x - StartPosition.x) / 2);
                lerpT = Mathf.Abs((float)(lerpT - System.Math.Truncate(lerpT)));
            }

            // Nodes with a platform somewhere below use the AbovePlatform range; other nodes use
            // the NotAbovePlatform range.
            if (IsAbovePlatform == true)
            {
                lerpT = Mathf.Lerp(GlobalAIHelper.NavMeshNode_AbovePlatformDangerMinValue, GlobalAIHelper.NavMeshNode_AbovePlatformDangerMaxValue, 1 - lerpT);
            }
            else
            {
                lerpT = Mathf.Lerp(GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue, GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue, 1 - lerpT);
            }
            //repeat for y
            float lerpY = GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue;

            if(EndPosition.y - StartPosition.y > 0)
            {
                lerpY = (this.Position.y - StartPosition.y)/ ((EndPosition.y - StartPosition.y) / 2);
                lerpY = Mathf.Abs((float)(lerpY - System.Math.Truncate(lerpY)));
            }

            if (IsAbovePlatform == true)
            {
                lerpY = Mathf.Lerp(GlobalAIHelper.NavMeshNode_AbovePlatformDangerMinValue, GlobalAIHelper.NavMeshNode_AbovePlatformDangerMaxValue, 1 - lerpY);
            }
            else
            {
                lerpY = Mathf.Lerp(GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMinValue, GlobalAIHelper.NavMeshNode_NotAbovePlatformDangerMaxValue, 1 - lerpY);
            }

            float danger = Mathf.Max(lerpT, lerpY);

            NodeDangerValue = danger;
        }
    }

    /// <summary>
    /// Projects value onto the line from a to b and returns how far along it lies as a fraction of
    /// AB. With a (0,0), b (10,0) and value (5,3), the result is 50/100 = 0.5. The result is not
    /// clamped, so points beyond b give more than 1, and a equal to b gives 0/0.
    /// </summary>
    public static float InverseLerp(Vector2 a, Vector2 b, Vector2 value)
    {
        Vector3 AB = b - a;
        Vector3 AV = value - a;
        return Vector3.Dot(AV, AB) / Vector3.Dot(AB, AB);
    }

    /// <summary>
    /// Creates the connections between nodes in the grid.
    /// </summary>
    /// <param name="grid"></param>
    public void InitializeConnections(NavMeshGrid grid)
    {
        // Each direction is linecast from this node's side only, so links are one-way. Upward
        // links use LayerMaskForBiDirectionalLevelObject, while horizontal and downward links use
        // LayerMaskForLevelObjects, so two nodes can be linked in one direction and blocked in the
        // other.
        bool valid = true;
        //Check to see if we are at the end, if not set up the adjacent Nodes.
        if (X > 0)
        {
            valid = true;

            //Raycast to check to make sure we have a valid link between the two, if we do then we set the IsWallToLeft boolean and storing the Transform for the wall. (we can do node-rect checking from Node -> Rect)
            //do not check for levelobject if we are on the edge
            RaycastHit2D hit = Physics2D.Linecast(Position, grid.Nodes[X - 1, Y].Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
            // A hit blocks the link and marks a wall on that side. If both horizontal casts hit,
            // LevelWallElement keeps the right-hand wall, because that cast runs later.
            if (hit.collider != null)
            {
                valid = false;
                IsWallToLeft = true;
                LevelWallElement = hit.collider.transform;
            }

            Left = new NavMeshNodeConnection(this, grid.Nodes[X - 1, Y], valid);
            Connections.Add(Left);

            // Diagonals are built only inside the matching horizontal branch. Column 0 therefore
            // gets no left diagonals and the last column no right diagonals, even on rows where
            // the diagonal index would stay in range.
            if (Y < grid.Height - 1)
            {
                valid = true;

                if (Y % 2 == 0)
                {
                    hit = Physics2D.Linecast(Position, grid.Nodes[X, Y + 1].Position, grid.LevelTraversalHelper.LayerMaskForBiDirectionalLevelObject);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    TopLeft = new NavMeshNodeConnection(this, grid.Nodes[X, Y + 1], valid);
                    Connections.Add(TopLeft);
                }
                else
                {
                    hit = Physics2D.Linecast(Position, grid.Nodes[X - 1, Y + 1].Position, grid.LevelTraversalHelper.LayerMaskForBiDirectionalLevelObject);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    TopLeft = new NavMeshNodeConnection(this, grid.Nodes[X - 1, Y + 1], valid);
                    Connections.Add(TopLeft);
                }
            }

            //If is above 0, (We have no down check as we are always above the "0" line)
            if (Y > 0 && X > 0)
            {
                valid = true;

                if(Y%2 == 0)
                {
                    hit = Physics2D.Linecast(grid.Nodes[X, Y - 1].Position, Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    BottomLeft = new NavMeshNodeConnection(this, grid.Nodes[X, Y-1], valid);
                    Connections.Add(BottomLeft);
                }
                else
                {
                    hit = Physics2D.Linecast(grid.Nodes[X-1, Y-1].Position, Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    BottomLeft = new NavMeshNodeConnection(this, grid.Nodes[X - 1, Y - 1], valid);
                    Connections.Add(BottomLeft);
                }


            }
        }

        if (X < grid.Width - 1)
        {
            valid = true;
            RaycastHit2D hit = Physics2D.Linecast(Position, grid.Nodes[X+1, Y].Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
            if (hit.collider != null)
            {
                valid = false;
                IsWallToRight = true;
                LevelWallElement = hit.collider.transform;
            }

            Right = new NavMeshNodeConnection(this, grid.Nodes[X + 1, Y], valid);
            Connections.Add(Right);

            if (Y < grid.Height - 1)
            {
                valid = true;

                if (Y % 2 == 0)
                {
                    hit = Physics2D.Linecast(Position, grid.Nodes[X + 1, Y + 1].Position, grid.LevelTraversalHelper.LayerMaskForBiDirectionalLevelObject);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    TopRight = new NavMeshNodeConnection(this, grid.Nodes[X + 1, Y + 1], valid);
                    Connections.Add(TopRight);
                }
                else
                {
                    hit = Physics2D.Linecast(Position, grid.Nodes[X, Y + 1].Position, grid.LevelTraversalHelper.LayerMaskForBiDirectionalLevelObject);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    TopRight = new NavMeshNodeConnection(this, grid.Nodes[X, Y + 1], valid);
                    Connections.Add(TopRight);
                }
            }

            //If is above 0, (We have no down check as we are always above the "0" line)
            if (Y > 0)
            {
                valid = true;
                if(Y%2 == 0)
                {
                    hit = Physics2D.Linecast(grid.Nodes[X+1, Y - 1].Position, Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    BottomRight = new NavMeshNodeConnection(this, grid.Nodes[X+1, Y - 1], valid);
                    Connections.Add(BottomRight);
                }
                else
                {
                    hit = Physics2D.Linecast(grid.Nodes[X, Y - 1].Position, Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
                    if (hit.collider != null)
                    {
                        valid = false;
                    }

                    BottomRight = new NavMeshNodeConnection(this, grid.Nodes[X, Y - 1], valid);
                    Connections.Add(BottomRight);
                }

            }
        }

            // Top needs row Y+2 to exist, hence Height - 2. Bottom below needs Y-2, hence Y > 1.
            if (Y < grid.Height - 2)
            {
                valid = true;
                RaycastHit2D hit = Physics2D.Linecast(Position, grid.Nodes[X, Y + 2].Position, grid.LevelTraversalHelper.LayerMaskForBiDirectionalLevelObject);
                if (hit.collider != null)
                {
                    valid = false;
                }

                Top = new NavMeshNodeConnection(this, grid.Nodes[X, Y + 2], valid);
                Connections.Add(Top);

            }

        if (Y > 1)
        {
            valid = true;
            RaycastHit2D hit = Physics2D.Linecast(Position, grid.Nodes[X, Y - 2].Position, grid.LevelTraversalHelper.LayerMaskForLevelObjects);
            if (hit.collider != null)
            {
                valid = false;
                // A blocked downward cast is what marks the node as standing on a platform, and
                // the hit collider's transform is kept as that platform.
                IsPlatformNode = true;
                LevelPlatformElement = hit.collider.transform;
            }

            Bottom = new NavMeshNodeConnection(this, grid.Nodes[X, Y - 2], valid);
            Connections.Add(Bottom);

        }
    }
}

/// <summary>
/// Behavior Designer shared variable that lets tasks pass a NavMeshNode around. The implicit
/// conversion wraps a node in a new instance.
/// </summary>
[System.Serializable]
public class SharedNavMeshNode : BehaviorDesigner.Runtime.SharedVariable<NavMeshNode>
{
    public static implicit operator SharedNavMeshNode(NavMeshNode value) { return new SharedNavMeshNode { Value = value }; }
}

/// <summary>
/// Node Connection Class to hold onto a references between 2 nodes (A to B not two ways!)
/// </summary>
public class NavMeshNodeConnection
{
    public NavMeshNode Parent;
    public NavMeshNode Node;

    /// <summary>
    /// Forced to false at construction when either end is already bad. The passes above can later
    /// clear it, but no code in this file sets it back to true.
    /// </summary>
    public bool Valid;

    LineRenderer DebugNode;
    GameObject go;

    public NavMeshNodeConnection(NavMeshNode parent, NavMeshNode node, bool valid)
    {
        this.Valid = valid;
        this.Node = node;
        this.Parent = parent;

        if(this.Node != null && Node.BadNode == true)
        {
            this.Valid = false;
        }
        if(this.Parent != null && Parent.BadNode == true)
        {
            this.Valid = false;
        }
    }

    /// <summary>
    /// Draws a debug line between the two nodes.
    /// </summary>
    public void DrawLine()
    {
        // Each call loads the Line prefab from Resources and instantiates a new object, replacing
        // the stored references, so drawing twice leaves two line objects in the scene.
        if (Valid == true && Parent != null && Node != null)
        {
            go = GameObject.Instantiate(Resources.Load("Line")) as GameObject;
            DebugNode = go.GetComponent<LineRenderer>();

            DebugNode.SetPosition(0, Parent.Position);
            DebugNode.SetPosition(1, Node.Position);

            DebugNode.startWidth = .1f;
            DebugNode.endWidth = .06f;
            DebugNode.startColor = Color.green;
        }
    }
}
