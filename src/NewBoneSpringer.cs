/*
 * Makes a chain of bones jiggle. For each bone a spring particle is pulled toward a point ahead of
 * it, and the bone is turned to face that particle. Start sizes the arrays, and Reset puts each
 * particle at its rest target. FixedUpdate steps the springs and sets the rotations, with debug
 * rays if enabled. Element 0 is never simulated and only serves as the parent end in Display.
 */
using UnityEngine;

using System;

[Serializable]
public class JiggleNode
{
	public Vector3 force;

	public Vector3 dynamicPos;

	public Vector3 acc;

	public Vector3 vel;
}

[Serializable]
public class NewBoneSpringer : MonoBehaviour
{
	public Transform[] @object;

	private Vector3[] defaultRotation;

	private JiggleNode[] particle;

	/// <summary>
	/// World distance from each bone to its target along bboneAxis; TransformDirection ignores
	/// scale.
	/// </summary>
	public float targetDistance = 0.5f;

	public float bStiffness = 1f;

	public float bMass = 4;

	/// <summary>
	/// Each acceleration is scaled by 1 - bDamping, so 0.6 keeps 40 percent and 1 stops velocity
	/// from changing.
	/// </summary>
	public float bDamping = 0.6f;

	public float bGravity;

	public float maxVel = 100;

	public bool debugMode = true;

	public Vector3 eulerAngleOffset = new Vector3( 0, -90, 0 );

	public Vector3 upVec = new Vector3( 0, 1, 0 );

	public Vector3 bboneAxis = new Vector3( 1, 0, 0 );

	public float ang;

	public virtual void Start()
	{
		int arrayLen = @object.Length;
		particle = new JiggleNode[arrayLen];
		defaultRotation = new Vector3[arrayLen];
		Reset();
	}

	public virtual void Reset()
	{
		// Starts at 1, so particle[0] stays null; FixedUpdate and Display skip it too.
		for ( int i = 1; i < @object.Length; i++ )
		{
			particle[i] = new JiggleNode();
			Vector3 boneWorld = @object[i].TransformDirection( new Vector3( bboneAxis.x * targetDistance, bboneAxis.y * targetDistance, bboneAxis.z * targetDistance ) );
			Vector3 upV = @object[i].TransformDirection( upVec );
			defaultRotation[i] = @object[i].localRotation.eulerAngles;
			Vector3 target = @object[i].position + boneWorld;
			particle[i].dynamicPos = target;
		}
	}

	/// <summary>
	/// Wraps by whole turns: 725 becomes 5 and -30 becomes 330, while 0 and 360 are returned
	/// unchanged.
	/// </summary>
	public virtual float correctangle( float ang )
	{
		while ( ang > 360 )
		{
			ang -= 360;
		}
		while ( ang < 0 )
		{
			ang += 360;
		}
		return ang;
	}

	/// <summary>
	/// Degrees of the x-y vector from pos2 to pos1; pos1 (0,1) and pos2 at the origin give 90.
	/// </summary>
	public virtual float getAngle( Vector3 pos1, Vector3 pos2 )
	{
		return correctangle( Mathf.Atan2( pos1.y - pos2.y, pos1.x - pos2.x ) * Mathf.Rad2Deg );
	}

	public virtual void FixedUpdate()
	{
		for ( int i = 1; i < @object.Length - 0; i++ )
		{
			Vector3 boneWorld = @object[i].TransformDirection( new Vector3( bboneAxis.x * targetDistance, bboneAxis.y * targetDistance, bboneAxis.z * targetDistance ) );
			Vector3 upV = @object[i].TransformDirection( upVec );
			Vector3 target = @object[i].position + boneWorld;
			// The step is fixed at 1, so changing the physics rate changes the jiggle speed.
			float dt = 1;
			// Example with stiffness 1, mass 4, damping 0.6 and a gap of 2 on x: force 2,
			// acceleration 0.5, velocity gain 0.2.
			particle[i].force.x = ( target.x - particle[i].dynamicPos.x ) * bStiffness;
			particle[i].acc.x = particle[i].force.x / bMass;
			particle[i].vel.x = particle[i].vel.x + particle[i].acc.x * ( 1 - bDamping ) * dt;
			particle[i].force.y = ( target.y - particle[i].dynamicPos.y ) * bStiffness;
			particle[i].force.y = particle[i].force.y - bGravity / 10;
			particle[i].acc.y = particle[i].force.y / bMass;
			particle[i].vel.y = particle[i].vel.y + particle[i].acc.y * ( 1 - bDamping ) * dt;
			particle[i].force.z = ( target.z - particle[i].dynamicPos.z ) * bStiffness;
			particle[i].acc.z = particle[i].force.z / bMass;
			particle[i].vel.z = particle[i].vel.z + particle[i].acc.z * ( 1 - bDamping ) * dt;
			particle[i].vel = Vector3.ClampMagnitude( particle[i].vel, maxVel );
			// The position moves by the velocity plus the raw force, so the spring pull acts
			// directly as well as through velocity.
			particle[i].dynamicPos = particle[i].dynamicPos + ( particle[i].vel * dt + particle[i].force * dt );
			Vector3 boneDir = ( particle[i].dynamicPos - @object[i].position ).normalized;
			Vector3 bPlaneNorm = Vector3.Cross( boneDir, upV );
			Vector3 perpfoot = Vector3.Cross( bPlaneNorm, boneDir );
			// LookRotation aims local z at the particle with upV as up. The default -90 offset
			// about y then turns local x, the default bboneAxis, onto that line.
			Vector3 eular = Quaternion.LookRotation( -@object[i].position + particle[i].dynamicPos, upV ).eulerAngles;
			@object[i].rotation = Quaternion.Euler( new Vector3( eular.x + 0, eular.y - 0, eular.z ) );
			@object[i].Rotate( eulerAngleOffset, Space.Self );
			Vector3 new_up = new Vector3( 0, 0, 0 );
			Vector3 directionY = -@object[i].position + particle[i].dynamicPos;
			Vector3 directionX = directionY;
		}
		if ( debugMode )
		{
			Display();
		}
	}

	public virtual void Display()
	{
		for ( int i = 1; i < @object.Length - 0; i++ )
		{
			// Draws a red ray of length targetDistance toward the previous bone and a green 5-unit
			// up ray.
			Vector3 bone = -( @object[i].position - @object[i - 1].position );
			bone = bone / bone.magnitude * targetDistance;
			Vector3 upV = @object[i].TransformDirection( upVec );
			Vector3 target = @object[i].position + bone;
			Debug.DrawRay( @object[i].position, bone, Color.red );
			Debug.DrawRay( @object[i].position, upV * 5f, Color.green );
		}
	}

	public virtual void Main()
	{
	}
}
