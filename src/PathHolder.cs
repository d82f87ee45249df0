/*
 * Draws its waypoints as a colored iTween path gizmo in the editor when enabled and at least two
 * waypoints are set.
 */
using UnityEngine;

using System;

[Serializable]
public class PathHolder : MonoBehaviour
{
	public Transform[] waypoints;

	public Color pathColor = Color.red;

	public bool drawGizmos = true;

	public virtual void OnDrawGizmos()
	{
		if ( drawGizmos && waypoints.Length > 1 )
		{
			iTween.DrawPath( waypoints, pathColor );
		}
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
