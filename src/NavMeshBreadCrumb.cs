using System;

/// <summary>
/// One step of a path over the navigational mesh. During the A* search next points back towards
/// the start; in a finished path it points towards the destination.
/// </summary>
public class NavMeshBreadCrumb : IComparable<NavMeshBreadCrumb>
{
	/// <summary>
	/// The point of the navigational mesh this crumb stands on
	/// </summary>
	public NavMeshPoint position;

	/// <summary>
	/// The following crumb, null at the end of the list
	/// </summary>
	public NavMeshBreadCrumb next;

	/// <summary>
	/// The cheapest cost found so far to reach this crumb. It starts at float.MaxValue, so the
	/// first route found is always cheaper; the search sets the start crumb to 0.
	/// </summary>
	public float cost = float.MaxValue;

	/// <summary>
	/// The search's estimate of the cost still to go from this crumb to the destination, never
	/// more than the real cost.
	/// </summary>
	public float remaining;

	public bool onClosedList;
	public bool onOpenList;

	public NavMeshBreadCrumb(NavMeshPoint position)
	{
		this.position = position;
	}

	/// <summary>
	/// Two crumbs are equal when they stand on the same X and Y of the mesh, so a fresh crumb made
	/// for the destination matches the crumb the search reaches.
	/// </summary>
	public override bool Equals(object obj)
	{
		NavMeshBreadCrumb other = obj as NavMeshBreadCrumb;

		if (other == null)
			return false;

		return other.position.X == position.X && other.position.Y == position.Y;
	}

	public override int GetHashCode()
	{
		return (position.X * 397) ^ position.Y;
	}

	/// <summary>
	/// Orders crumbs by cost plus the estimate still to go, cheapest first.
	/// </summary>
	public int CompareTo(NavMeshBreadCrumb other)
	{
		return (cost + remaining).CompareTo(other.cost + other.remaining);
	}
}
