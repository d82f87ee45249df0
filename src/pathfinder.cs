/*
 * Moves obj around an iTween waypoint path at a fixed fraction per second and sets its height from
 * the active terrain. It faces obj along the path and plays a looping Walk animation paced by the
 * movement.
 */
using UnityEngine;

using System;

[Serializable]
public class pathfinder : MonoBehaviour
{
	public Transform[] waypoints;

	public int rate = 20;

	public GameObject obj;

	public float pathPercent;

	public float speed = 0.1f;

	public Vector3 lastPos;

	public virtual void Start()
	{
		GetComponent<Animation>()["Walk"].layer = 1;
		GetComponent<Animation>()["Walk"].wrapMode = WrapMode.Loop;
		GetComponent<Animation>().Play( "Walk" );
	}

	public virtual void Update()
	{
		// At 0.1 a lap takes 10 seconds. Past 1 the position wraps back to the path start.
		pathPercent += speed * UnityEngine.Time.deltaTime;
		if ( pathPercent > 1f )
		{
			pathPercent = 0;
		}
		Vector3 onPath = iTween.PointOnPath( waypoints, pathPercent );
		// Looks at the point one frame's step further on, so obj faces along the path.
		Vector3 onPathWithOffset = iTween.PointOnPath( waypoints, pathPercent + speed * UnityEngine.Time.deltaTime );
		obj.transform.position = onPath;
		obj.transform.LookAt( onPathWithOffset );
		TerrainData ts = Terrain.activeTerrain.terrainData;
		// GetInterpolatedHeight takes 0..1 coordinates, obtained here by dividing world x and z by
		// the terrain size.
		float terrainHeight = ts.GetInterpolatedHeight( obj.transform.position.x / ts.size.x, obj.transform.position.z / ts.size.z );
		obj.transform.localPosition = new Vector3( obj.transform.localPosition.x, terrainHeight, obj.transform.localPosition.z );
		GetComponent<Animation>().Blend( "Walk", 1f, 0.5f );
		GetComponent<Animation>().SyncLayer( 1 );
		// The walk animation speed follows the distance moved per second, halved. Moving 1 unit in
		// a 0.02 s frame gives a speed of 25. A paused frame (deltaTime 0) keeps the last speed.
		Vector3 curVel = lastPos - onPath;
		lastPos = onPath;
		if ( UnityEngine.Time.deltaTime > 0 )
			GetComponent<Animation>()["Walk"].speed = curVel.magnitude / UnityEngine.Time.deltaTime / 2f;
	}

	public virtual void Main()
	{
	}
}
