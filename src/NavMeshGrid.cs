using UnityEngine;

/// <summary>
/// A triangular lattice of nodes covering the level bounds, built at Start only in games that are
/// not online multiplayer.
/// </summary>
public class NavMeshGrid : MonoBehaviour 
{
	public GameController gameController;
	public Transform NodesParentContainer;
	public LevelTraversalAIHelper LevelTraversalHelper;

	[HideInInspector]
	public int Width;

	[HideInInspector]
	public int Height;

	[HideInInspector]
	public float TriangleHeight;

	public NavMeshNode[,] Nodes;

	[HideInInspector]
	public const float UnitSize = 15.0f;

	private float yHeight;

	[HideInInspector]
	public Vector2 Offset = new Vector2();

	private LineRenderer LineRenderer;

	public int Left {
		get { return 0; }
	}

	public int Right
    {
		get { return Width; }
	}

	public int Bottom
    {
		get { return 0; }
	}

	public int Top
    {
		get { return Height; }
	}

	// Use this for initialization
	void Start () 
	{
		// Online games skip the build, so Nodes stays null and GetNode, WorldToGrid and
		// GridToWorld would throw.
		if(GameController.isOnlineMultiplayer)
			return;

		Offset = new Vector2();

		// The transform sits one unit (15) lower on both axes than Offset; node positions use
		// Offset, not the transform.
		transform.position = gameController.boundsTopLeft - 
			new Vector2(NavMeshGrid.UnitSize, NavMeshGrid.UnitSize);
		Offset = gameController.boundsTopLeft;

		//y = sin(60) * width.
		//width = 15
		yHeight = 7.5f * Mathf.Sqrt(3);
		TriangleHeight = yHeight;

		// Two extra columns and rows pad the bounds; a 300-wide level gives 300 / 15 + 2 = 22
		// columns.
		Width = (int)(gameController.boundsWidth / NavMeshGrid.UnitSize) + 2;
		Height = (int)(gameController.boundsHeight / yHeight) + 2;

		Debug.Log("[NavMeshGrid] Initializing nav mesh grid...");
		Debug.Log("[NavMeshGrid] Width: " + Width);
		Debug.Log("[NavMeshGrid] Height: " + Height);
		Debug.Log("[NavMeshGrid] Unit Size: " + NavMeshGrid.UnitSize);
		Nodes = new NavMeshNode[Width,Height];

		//Initialize 2d-array of triangle-connected nodes.

		//From bottom-left corner, everything is evenly stacked by two.
		for (int y = 0; y < Height; y++)
		{
			for (int x = 0; x < Width; x++)
			{
				float xPos = Offset.x + (x * NavMeshGrid.UnitSize);
				float yPos = Offset.y + (y * yHeight);
				
				// Even rows shift half a unit, so each node sits between two nodes of the
				// neighbouring rows, forming equilateral triangles.
				if (y % 2 == 0) 
				{ 
					xPos += 7.5f;
				}

				Vector2 pos = new Vector2(xPos, yPos);

				NavMeshNode node = new NavMeshNode(x, y, pos, this);
				Nodes[x, y] = node;				
			}
		}

		//Now that the graph is initialized, lets connect them together!
		for (int x = 0; x < Width; x++)
		{
			for (int y = 0; y < Height; y++)
			{
				if (Nodes[x, y] != null)
                    Nodes[x, y].InitializeConnections(this);
			}
		}

		//Let's pass through and check any ray-tracing between the nodes, in case items are in the way
		for (int x = 0; x < Width; x++)
		{
			for (int y = 0; y < Height; y++)
			{
				if (Nodes[x, y] != null)
                    Nodes[x, y].CheckConnectionsPass1(this);
			}
		}

		//Initialize danger values for a graph pass that checks all the objects and sets them on nodes.
		for (int x = 0; x < Width; x++)
		{
			for (int y = 0; y < Height; y++)
			{
				if (Nodes[x, y] != null)
                    Nodes[x, y].InitializePrepopulatedDangerValues(this);
			}
		}

		//Let's pass through and check any ray-tracing between the nodes, in case items are in the way
		for (int x = 0; x < Width; x++)
		{
			for (int y = 0; y < Height; y++)
			{
				if (Nodes[x, y] != null)
				{
					Nodes[x, y].CheckConnectionsPass2();

					if (GlobalAIHelper.Instance.IsDebugLevelNodeMode)
					{
						GameObject NodeRenderer = Instantiate(Resources.Load("Node")) as GameObject;
						NodeRenderer.GetComponent<NodeDebugger>().Init(Nodes[x, y]);
						NodeRenderer.gameObject.transform.SetParent(NodesParentContainer);

						Nodes[x, y].DebugNode = NodeRenderer.GetComponent<NodeDebugger>();

						Nodes[x, y].DrawConnections();
					}
				}
					
			}
		}
	}

	public NavMeshNode GetNode(int x, int y)
    {
		return Nodes[x, y];
	}

	/// <summary>
	/// Converts a world position to a grid position
	/// </summary>
	/// <param name="worldPosition"></param>
	/// <returns></returns>
	public NavMeshNode WorldToGrid(Vector2 worldPosition)
    {
		//Calculate the Y
		int y = (int)Mathf.Round((worldPosition.y - Offset.y) / yHeight);

		int x = 0;

		//Calculate the X
		if (y % 2 == 0)
		{
			x = (int)Mathf.Round((worldPosition.x - 7.5f - Offset.x) / NavMeshGrid.UnitSize);
		}
		else
		{
			x = (int)Mathf.Round((worldPosition.x - Offset.x) / NavMeshGrid.UnitSize);
		}

		NavMeshNode returnNode = null;

		if (x >= 0 && y >= 0 && x < Nodes.GetLength(0) && y < Nodes.GetLength(1)) {
			returnNode = Nodes[x, y];
		} else
        {
			Debug.Log("[NavMeshGrid::WorldToGrid] No grid point found: " + (x).ToString() + ", " + (y).ToString());
		}

		return returnNode;
	}

	/// <summary>
	/// Converts a grid position to a world position
	/// </summary>
	/// <param name="gridPosition"></param>
	/// <returns></returns>
	public static Vector2 GridToWorld(NavMeshPoint gridPosition, NavMeshGrid grid)
	{
		// Indexes the array directly, so the coordinates must lie inside the grid.
		Vector2 worldPos = grid.Nodes[gridPosition.X, gridPosition.Y].Position;

		return worldPos;
	}
}
