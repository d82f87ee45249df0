/*
 * Points a head-look controller at the nearest boid among all BoidSystem objects found at Start.
 * Each Update scans every boid for the smallest distance and aims the head there only when that
 * boid is within viewAngle degrees of forward. Otherwise the head looks 100 units straight ahead.
 */
using UnityEngine;

using System;

[Serializable]
public class NearestEchoSystemBoid : MonoBehaviour
{
	private BoidSystem[] echoSystemScripts;

	public Vector3 closestBoidPosition;

	public float closestBoidDistance;

	public float viewAngle = 100;

	public HeadLookController headController;

	public virtual void Start()
	{
		echoSystemScripts = UnityEngine.Object.FindObjectsOfType( typeof(BoidSystem) ) as BoidSystem[];
	}

	public virtual void Update()
	{
		// Large starting distance, so a boid a million units away or more is never picked.
		closestBoidDistance = 1000000f;
		bool found = false;
		BoidSystem[] systems = echoSystemScripts;
		for ( int s = 0; s < systems.Length; s++ )
		{
			for ( int i = 0; i < systems[ s ].boid.Count; i++ )
			{
				float d = ( transform.position - systems[ s ].boid[ i ].pos ).magnitude;
				if ( !(d >= closestBoidDistance) )
				{
					closestBoidDistance = d;
					closestBoidPosition = systems[ s ].boid[ i ].pos;
					found = true;
				}
			}
		}
		Vector3 targetDir = closestBoidPosition - transform.position;
		float angle = Vector3.Angle( transform.forward, targetDir );
		// The found flag stops the head aiming at a stale position when no boid exists.
		if ( !(angle > viewAngle) && found )
		{
			headController.target = closestBoidPosition;
		}
		else
		{
			headController.target = transform.position + transform.forward * 100f;
		}
	}

	public virtual void Main()
	{
	}
}
