// Replacement of the outside script iTween, written from its callers: the two path helpers the
// project calls.
using UnityEngine;

public class iTween
{
	// Draws nothing here, as gizmos draw nothing.
	public static void DrawPath(Transform[] path, Color color) { }

	// The point that lies the given fraction of the way along the path through the waypoints'
	// positions, measured by length: 0 the first, 1 the last.
	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		float total = 0;
		for (int i = 1; i < path.Length; i++)
			total += (path[i].position - path[i - 1].position).magnitude;
		float remaining = Mathf.Clamp01(percent) * total;
		for (int i = 1; i < path.Length; i++)
		{
			float segment = (path[i].position - path[i - 1].position).magnitude;
			if (remaining <= segment && segment > 0)
				return Vector3.Lerp(path[i - 1].position, path[i].position, remaining / segment);
			remaining -= segment;
		}
		return path[path.Length - 1].position;
	}
}
