/*
 * Simulates a chain of tail bones with springs, driven by the caller rather than by Unity events.
 * Init stores the bones and sizes the arrays, and Reset must follow to create the particles. Each
 * Move is one spring step, and Display draws debug rays. Here each target lies back toward the
 * previous bone, the caller's bank replaces roll, and bone 0 is a fixed anchor that is never
 * moved.
 */
using UnityEngine;

using System;

[Serializable]
public class ElasticNode
{
	public Vector3 force;

	public Vector3 dynamicPos;

	public Vector3 acc;

	public Vector3 vel;
}

[Serializable]
public class TailBoneNew
{
	public Transform[] @object;

	public Vector3[] defaultRotation;

	public ElasticNode[] particle;

	public float targetDistance = 0.5f;

	public float sinAmp = 10;

	public float sinFreq = 10;

	public float bStiffness = 1f;

	public float bMass = 4;

	public float bDamping = 0.6f;

	public float bGravity;

	public float maxVel = 1;

	public bool debugMode = true;

	public Vector3 eulerAngleOffset = new Vector3( 0, -90, 0 );

	public Vector3 upVec = new Vector3( 0, 1, 0 );

	public virtual void Init( int _numNodes, float _skinWidth, float _skinHeight, Transform[] bones )
	{
		// Arrays are sized by _numNodes while the loops run over bones.Length, so the count must
		// be at least the number of bones.
		particle = new ElasticNode[_numNodes];
		@object = bones;
		defaultRotation = new Vector3[_numNodes];
	}

	public virtual void Reset()
	{
		int i = 0;
		Vector3 bone = default(Vector3);
		for ( ; i < @object.Length; i++ )
		{
			particle[i] = new ElasticNode();
			Vector3 upV = default(Vector3);
			// Bone 0 has no parent, so on the first pass bone stays zero and its particle sits on
			// the bone itself.
			if ( i != 0 )
			{
				bone = -( @object[i].position - @object[i - 1].position );
				// Coincident bones have zero length here and give NaN components.
				bone = bone / bone.magnitude * targetDistance;
				upV = @object[i].TransformDirection( upVec );
			}
			defaultRotation[i] = @object[i].localRotation.eulerAngles;
			Vector3 target = @object[i].position + bone;
			particle[i].dynamicPos = target;
		}
	}

	public virtual void Move( float bank, Vector3 offSet )
	{
		for ( int i = 1; i < @object.Length - 0; i++ )
		{
			Vector3 bendPlaneNormal = new Vector3( 1, 0, 0 );
			Vector3 bone = -( @object[i].position - @object[i - 1].position );
			bone = bone / bone.magnitude * targetDistance;
			Vector3 upV = @object[i].TransformDirection( upVec );
			Vector3 target = @object[i].position + bone;
			particle[i].force.x = ( target.x - particle[i].dynamicPos.x ) * bStiffness;
			particle[i].acc.x = particle[i].force.x / bMass;
			// There is no time step, so each Move call is one fixed step whatever the frame time.
			particle[i].vel.x = particle[i].vel.x + particle[i].acc.x * ( 1 - bDamping );
			particle[i].force.y = ( target.y - particle[i].dynamicPos.y ) * bStiffness;
			particle[i].force.y = particle[i].force.y - bGravity / 10;
			particle[i].acc.y = particle[i].force.y / bMass;
			particle[i].vel.y = particle[i].vel.y + particle[i].acc.y * ( 1 - bDamping );
			particle[i].force.z = ( target.z - particle[i].dynamicPos.z ) * bStiffness;
			particle[i].acc.z = particle[i].force.z / bMass;
			particle[i].vel.z = particle[i].vel.z + particle[i].acc.z * ( 1 - bDamping );
			// With the default of 1, a particle moves at most one unit per step through velocity.
			particle[i].vel = Vector3.ClampMagnitude( particle[i].vel, maxVel );
			particle[i].dynamicPos = particle[i].dynamicPos + ( particle[i].vel + particle[i].force );
			Vector3 eular = Quaternion.LookRotation( -@object[i].position + particle[i].dynamicPos, upV ).eulerAngles;
			// The bank replaces the roll angle in degrees. The offSet argument, not the
			// eulerAngleOffset field, is then applied in local space.
			eular.z = bank;
			@object[i].rotation = Quaternion.Euler( new Vector3( eular.x + 0, eular.y - 0, eular.z ) );
			@object[i].Rotate( offSet, Space.Self );
		}
	}

	public virtual void Display()
	{
		for ( int i = 1; i < @object.Length - 0; i++ )
		{
			Vector3 bone = -( @object[i].position - @object[i - 1].position );
			bone = bone / bone.magnitude * targetDistance;
			Vector3 upV = @object[i].TransformDirection( upVec );
			Vector3 target = @object[i].position + bone;
			// Blue shows the target direction, green the bone's up axis, yellow the target point
			// and red the particle.
			Debug.DrawRay( @object[i].position, bone, Color.blue );
			Debug.DrawRay( @object[i].position, upV * 10f, Color.green );
			Debug.DrawRay( target, Vector3.up * 10f, Color.yellow );
			Debug.DrawRay( particle[i].dynamicPos, Vector3.up * 0.2f, Color.red );
		}
	}
}
