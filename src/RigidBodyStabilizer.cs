/*
 * Each physics step torques the rigidbody so its up axis turns toward midirection. The up axis is
 * first predicted ahead along the spin by the angular speed in degrees times stability over speed.
 * The torque grows with speed squared.
 */
using UnityEngine;

using System;

[Serializable]
public class RigidBodyStabilizer : MonoBehaviour
{
	public float stability = 0.3f;

	public float speed = 2f;

	public Vector3 midirection = new Vector3( 0, 1, 0 );

	public virtual void Start()
	{
	}

	public virtual void FixedUpdate()
	{
		Vector3 wantedDir = Quaternion.AngleAxis( GetComponent<Rigidbody>().angularVelocity.magnitude * Mathf.Rad2Deg * stability / speed, GetComponent<Rigidbody>().angularVelocity ) * transform.up;
		Vector3 correctDir = Vector3.Cross( wantedDir, midirection );
		GetComponent<Rigidbody>().AddTorque( correctDir * speed * speed );
	}

	public virtual void Main()
	{
	}
}
