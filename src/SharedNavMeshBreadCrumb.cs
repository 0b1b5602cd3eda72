/*
 * Lets Behavior Designer tasks share a breadcrumb path, which can be assigned directly from a
 * crumb.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedNavMeshBreadCrumb : SharedVariable<NavMeshBreadCrumb>
{
    public static implicit operator SharedNavMeshBreadCrumb(NavMeshBreadCrumb value) { return new SharedNavMeshBreadCrumb { Value = value }; }
}
