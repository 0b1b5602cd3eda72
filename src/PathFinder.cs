using System;
using UnityEngine;

/// <summary>
/// A single point in the navigational mesh
/// </summary>
public class NavMeshPoint
{
    /// <summary>
    /// The X position of the point in the navigational mesh
    /// </summary>
    public int X;

    /// <summary>
    /// The Y position of the point in the navigational mesh
    /// </summary>
    public int Y;

    /// <summary>
    /// The node this point was made from; the search walks this node's Connections.
    /// </summary>
    public NavMeshNode NavMeshNode;

	/// <summary>
    /// A point constructor
    /// </summary>
    /// <param name="px">The X Position on the graph</param>
    /// <param name="py">The Y Position on the graph</param>
	public NavMeshPoint(int px, int py, NavMeshNode node)
    {
        X = px;
        Y = py;
        this.NavMeshNode = node;
    }
}

/// <summary>
/// All the logic for finding navigational paths.
/// </summary>
public static class PathFinder
{

    /// <summary>
    /// In degrees, between the headings of two path segments.
    /// </summary>
    private static float DirectionTolarence = 15f;

    /// <summary>
    /// Forward-pass algorithm for removing unnecessary points from the path to simplify the walking process.
    /// </summary>
    /// <param name="currentNode"></param>
    /// <returns></returns>
    public static NavMeshBreadCrumb FindNextChangeInPath(NavMeshBreadCrumb currentNode)
    {

        //null or 1 node cases
        if (currentNode == null || currentNode.next == null)
        {
            return null;
        }

        //At least two nodes.  Iterate until direction change
        NavMeshBreadCrumb node = currentNode.next; //this will iterate
        NavMeshBreadCrumb lastNode = currentNode;
        
        float startingAngle = Vector2.SignedAngle(Vector2.right, node.position.NavMeshNode.Position - lastNode.position.NavMeshNode.Position);
        // Stays true while the heading is unchanged; setting it to false ends the loop.
        bool sameDirection = true;

        for (int numberOfIterations = 0; sameDirection && node.next != null && numberOfIterations < 99; numberOfIterations++)
        {
            if (Mathf.Abs(startingAngle - Vector2.SignedAngle(Vector2.right, node.next.position.NavMeshNode.Position - node.position.NavMeshNode.Position)) > DirectionTolarence)
            {
                sameDirection = false;
            }
            else
            {
                node = node.next;
            }
        }

        return node;
    }

	/// <summary>
    /// A* Search Algorithm
    /// </summary>
    /// <param name="world">The world in which to search for a path</param>
    /// <param name="start">The start point</param>
    /// <param name="end">The destination for the path</param>
    /// <returns>The shortest path in the graph from the provided start to end destinations, null if there is no viable path</returns>
	public static NavMeshBreadCrumb FindPath(NavMeshGrid world, NavMeshNode start, NavMeshNode end, PlayerCharacterAIHelper characterAIInfo)
	{
		NavMeshPoint startNMP = new NavMeshPoint(start.X, start.Y, start);

		NavMeshBreadCrumb last = FindPathRev(world, start, end, characterAIInfo);

		// A path visits each node of the grid at most once.
		NavMeshBreadCrumb[] stack = new NavMeshBreadCrumb[world.Right * world.Top];

		if(last != null)
		{
			int i = 0;

			while (last != null)
			{
				stack[i] = last;
				last = last.next;
				i++;
			}

			// After the loop, i is the crumb count, and index count-1 holds the start, which
			// startNMP replaces. For end, B, A, start, the count is 4 and i becomes 2, so A, B,
			// end are appended.
			i -= 2;

			NavMeshBreadCrumb current = new NavMeshBreadCrumb(startNMP);
			NavMeshBreadCrumb first = current;

			for (; i >= 0; i--)
			{
				// Only positions are copied, so the returned list carries none of the search's
				// cost or list flags.
				current.next = new NavMeshBreadCrumb(stack[i].position);
				current = current.next;
			}
			
			return first;
		}

		return null;
	}

	/// <summary>
	/// A* over node connections. It returns the end crumb once it comes off the open list, linked
	/// through next back to the start. It returns null once the open list is empty.
	/// </summary>
	private static NavMeshBreadCrumb FindPathRev(NavMeshGrid world, NavMeshNode start, NavMeshNode end, PlayerCharacterAIHelper characterAIInfo)
    {

        NavMeshPoint startNMP = new NavMeshPoint(start.X, start.Y, start);
        NavMeshPoint endNMP = new NavMeshPoint(end.X, end.Y, end);

        MinHeap<NavMeshBreadCrumb> open = new MinHeap<NavMeshBreadCrumb>(256);
        
		// One crumb per node coordinate, so cost and list flags are shared by every path reaching
		// that node. All node coordinates must fall within world.Right by world.Top.
		NavMeshBreadCrumb[,] grid = new NavMeshBreadCrumb[world.Right, world.Top];
        NavMeshBreadCrumb crumb;

        NavMeshPoint temp;

        float newPathLength;
        float hDifference;
        float fDangerValue;
        float hDangerAndCosts;

         //////Create the start node with a zero value
        NavMeshBreadCrumb currentCrumb = new NavMeshBreadCrumb(startNMP);
        currentCrumb.cost = 0;
        

        //Store the end node into a crumb
        NavMeshBreadCrumb endCrumb = new NavMeshBreadCrumb(endNMP);
        if (currentCrumb.Equals(endCrumb))
            return currentCrumb;

        //Enter the first crumb
        grid[currentCrumb.position.X, currentCrumb.position.Y] = currentCrumb;
        open.Add(currentCrumb);

        //While there are items on the open list
        while (open.Count > 0)
        {
			currentCrumb = open.ExtractFirst();

			// Nothing left on the open list is cheaper, so the route to the end is the cheapest.
			if (currentCrumb.Equals(endCrumb))
				return currentCrumb;

			//Take off open list and add to closed list.
			currentCrumb.onClosedList = true;
			foreach (NavMeshNodeConnection connection in currentCrumb.position.NavMeshNode.Connections)
			{
				//Check all the adjacent nodes.
				temp = new NavMeshPoint(connection.Node.X, connection.Node.Y, connection.Node);

				if (!connection.Valid)
				{
					continue;
				}

				//Check if the node is already in the grid
				if (grid[temp.X, temp.Y] == null)
				{
					crumb = new NavMeshBreadCrumb(temp);
					grid[temp.X, temp.Y] = crumb;
				} // no else, because we use the empty crumb created above

				//If node is not on the closed list
				if (!grid[temp.X, temp.Y].onClosedList)
				{
					// Step cost is 1 per changed axis: 1 for a same-row or same-column neighbour,
					// 2 when both X and Y differ.
					hDifference = 0;

					if (currentCrumb.position.X != grid[temp.X, temp.Y].position.X)
						hDifference++;

					if (currentCrumb.position.Y != grid[temp.X, temp.Y].position.Y)
						hDifference++;

					// The goal distance only orders the open list. Counted in lengths of the longest
					// link (two rows straight up or down), each costing at least 1, it never exceeds
					// the cost still to go.
					float hdistance = Vector2.Distance(end.Position, grid[temp.X, temp.Y].position.NavMeshNode.Position) / (2f * world.TriangleHeight);

					fDangerValue = GlobalAIHelper.NavMeshRoute_LevelDangerMultiplier;
					// Each step costs the danger of the node it enters.
					hDangerAndCosts = (grid[temp.X, temp.Y].position.NavMeshNode.NodeDangerValue * fDangerValue);

					newPathLength = currentCrumb.cost + hDifference + hDangerAndCosts;

					// The predecessor changes only on a cheaper cost, so next always records the
					// best route found so far.
					if (newPathLength < grid[temp.X, temp.Y].cost)
					{
						grid[temp.X, temp.Y].cost = newPathLength;
						grid[temp.X, temp.Y].remaining = hdistance;
						grid[temp.X, temp.Y].next = currentCrumb;
						if (grid[temp.X, temp.Y].onOpenList)
							open.Decreased(grid[temp.X, temp.Y]);
					}

					if (!grid[temp.X, temp.Y].onOpenList)
					{
						grid[temp.X, temp.Y].onOpenList = true;
						open.Add(grid[temp.X, temp.Y]);
					}
				}
			}
		}

		return null;
    }



	/// <summary>
	/// Same as FindPath, but the search adds no danger term.
	/// </summary>
	public static NavMeshBreadCrumb FindPathNoDomainInformation(NavMeshGrid world, NavMeshNode start, NavMeshNode end)
	{
		NavMeshPoint startPoint = new NavMeshPoint(start.X, start.Y, start);

		NavMeshBreadCrumb last = FindPathReversedNoDomainInformation(world, start, end);

		// A path visits each node of the grid at most once.
		NavMeshBreadCrumb[] stack = new NavMeshBreadCrumb[world.Right * world.Top];

		if(last != null)
		{
			int i = 0;

			while (last != null)
			{
				stack[i] = last;
				last = last.next;
				i++;
			}

			i -= 2;

			NavMeshBreadCrumb current = new NavMeshBreadCrumb(startPoint);
			NavMeshBreadCrumb first = current;

			for (; i >= 0; i--)
			{
				current.next = new NavMeshBreadCrumb(stack[i].position);
				current = current.next;
			}
			
			return first;
		}

		return null;
	}

	private static NavMeshBreadCrumb FindPathReversedNoDomainInformation(NavMeshGrid world, NavMeshNode start, NavMeshNode end)
	{
		NavMeshPoint startNMP = new NavMeshPoint(start.X, start.Y, start);
		NavMeshPoint endNMP = new NavMeshPoint(end.X, end.Y, end);

		MinHeap<NavMeshBreadCrumb> open = new MinHeap<NavMeshBreadCrumb>(256);

		NavMeshBreadCrumb[,] grid = new NavMeshBreadCrumb[world.Right, world.Top];
		NavMeshBreadCrumb crumb;

		NavMeshPoint temp;

		float newPathLength;
		float hDifference;

		NavMeshBreadCrumb currentCrumb = new NavMeshBreadCrumb(startNMP);
		currentCrumb.cost = 0;

		NavMeshBreadCrumb endCrumb = new NavMeshBreadCrumb(endNMP);

		grid[currentCrumb.position.X, currentCrumb.position.Y] = currentCrumb;
		open.Add(currentCrumb);

		//While there are items on the open list
		while (open.Count > 0)
		{
			currentCrumb = open.ExtractFirst();

			if (currentCrumb.Equals(endCrumb))
				return currentCrumb;

			//Take off open list and add to closed list.
			currentCrumb.onClosedList = true;

			foreach (NavMeshNodeConnection connection in currentCrumb.position.NavMeshNode.Connections)
			{
				//Check all the adjacent nodes.
				temp = new NavMeshPoint(connection.Node.X, connection.Node.Y, connection.Node);

				if (!connection.Valid)
				{
					continue;
				}

				//Check if the node is already in the grid
				if (grid[temp.X, temp.Y] == null)
				{
					crumb = new NavMeshBreadCrumb(temp);
					grid[temp.X, temp.Y] = crumb;
				} // no else, because we use the empty crumb created above

				//If node is not on the closed list
				if (!grid[temp.X, temp.Y].onClosedList)
				{
					hDifference = 0;

					if (currentCrumb.position.X != grid[temp.X, temp.Y].position.X)
						hDifference++;

					if (currentCrumb.position.Y != grid[temp.X, temp.Y].position.Y)
						hDifference++;

					float hdistance = Vector2.Distance(end.Position, grid[temp.X, temp.Y].position.NavMeshNode.Position) / (2f * world.TriangleHeight);

					// Identical to FindPathRev except that no danger cost is added.
					newPathLength = currentCrumb.cost + hDifference;

					if (newPathLength < grid[temp.X, temp.Y].cost)
					{
						grid[temp.X, temp.Y].cost = newPathLength;
						grid[temp.X, temp.Y].remaining = hdistance;
						grid[temp.X, temp.Y].next = currentCrumb;
						if (grid[temp.X, temp.Y].onOpenList)
							open.Decreased(grid[temp.X, temp.Y]);
					}

					if (!grid[temp.X, temp.Y].onOpenList)
					{
						grid[temp.X, temp.Y].onOpenList = true;
						open.Add(grid[temp.X, temp.Y]);
					}
				}
			}
		}

		return null;
	}
}
