using UnityEngine;

using System;

[Serializable]
public class BoidFish
{
	public Transform mainBone;

	public Transform headBone;

	public Transform tailBone;

	public Quaternion headBoneDefaultRotation;

	public Quaternion mainBoneDefaultRotation;

	public Quaternion tailBoneDefaultRotation;

	public float freqTimer;

	public BoidFish()
	{
		headBoneDefaultRotation = Quaternion.identity;
		mainBoneDefaultRotation = Quaternion.identity;
		tailBoneDefaultRotation = Quaternion.identity;
	}
}

[Serializable]
public class ProceduralFishAnimator : MonoBehaviour
{
	private BoidSystem boidSystem;

	public float amp = 10;

	public float freq = 80;

	public float ossilationHeadBendFactor = 0.6f;

	public string mainBoneName = "Mothership";

	public string headBoneName = "Head";

	public string tailBoneName = "Bone";

	public BoidFish[] boidFishArray;

	public Vector3 ossilationAxis = new Vector3( 0, 1, 0 );

	public bool velocityDependedOssilation = true;

	// The boid each BoidFish was made for, by index.
	private Transform[] boidTransforms = new Transform[0];

	public virtual void Start()
	{
		boidSystem = (BoidSystem)transform.GetComponent( typeof(BoidSystem) );
		if ( boidSystem == null )
		{
			Debug.Log( "Error: boisystem script not found." );
			enabled = false;
			return;
		}
		UpdateBoidFishArray();
	}

	/// <summary>
	/// Keeps one BoidFish for each boid now in the list, in its order. A boid keeps its entry and
	/// so its rest rotations; a boid added since (born, or added after Start) gets a new entry
	/// from its bones at rest, and the entry of a removed boid is dropped.
	/// </summary>
	public virtual void UpdateBoidFishArray()
	{
		int count = boidSystem.boid.Count;
		bool same = boidTransforms.Length == count;
		for ( int i = 0; same && i < count; i++ )
		{
			same = boidTransforms[i] == boidSystem.boid[i].boidTransform;
		}
		if ( same )
		{
			return;
		}
		Transform[] transforms = new Transform[count];
		BoidFish[] fishes = new BoidFish[count];
		for ( int i = 0; i < count; i++ )
		{
			BoidType boid = boidSystem.boid[i];
			transforms[i] = boid.boidTransform;
			int old = System.Array.IndexOf( boidTransforms, boid.boidTransform );
			if ( old >= 0 )
			{
				fishes[i] = boidFishArray[old];
				continue;
			}
			fishes[i] = new BoidFish();
			BoidFish fish = fishes[i];
			// An empty bone name skips that bone.
			if ( mainBoneName != string.Empty )
			{
				fish.mainBone = BoneType.findBone( boid.boidTransform, mainBoneName );
				fish.mainBoneDefaultRotation = fish.mainBone.localRotation;
			}
			if ( headBoneName != string.Empty )
			{
				fish.headBone = BoneType.findBone( boid.boidTransform, headBoneName );
				fish.headBoneDefaultRotation = fish.headBone.localRotation;
			}
			if ( tailBoneName != string.Empty )
			{
				fish.tailBone = BoneType.findBone( boid.boidTransform, tailBoneName );
				fish.tailBoneDefaultRotation = fish.tailBone.localRotation;
			}
		}
		boidTransforms = transforms;
		boidFishArray = fishes;
	}
	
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

	public virtual float getAngle( Vector3 pos1, Vector3 pos2 )
	{
		return correctangle( Mathf.Atan2( pos1.x - pos2.x, pos1.z - pos2.z ) * Mathf.Rad2Deg );
	}

	public virtual void animate( int boidNo )
	{
		BoidType boid = boidSystem.boid[boidNo];
		BoidFish fish = boidFishArray[boidNo];
		float swimSpeedFactorAcc;
		// This factor is computed only while the boid is accelerating and is never used below.
		if ( !(boid.lastVel.magnitude >= boid.vel.magnitude) )
		{
			swimSpeedFactorAcc = boid.realVelocity.magnitude / boid.currentMaxSpeed;
		}
		else
		{
			swimSpeedFactorAcc = 0;
		}
		if ( velocityDependedOssilation )
		{
			// The wave phase advances in proportion to speed relative to max speed, clamped to
			// 0..10. With freq 80, half speed and a 0.02 s frame, that adds 0.8 rad.
			fish.freqTimer = fish.freqTimer + Time.deltaTime * freq * Mathf.Clamp( boid.currentMaxSpeed > 0 ? boid.realVelocity.magnitude / boid.currentMaxSpeed : 0, 0, 10 );
		}
		else
		{
			fish.freqTimer = fish.freqTimer + Time.deltaTime * freq;
		}
		Quaternion triQuat = fish.tailBoneDefaultRotation;
		// The velocity term is multiplied by 0, so the amplitude is always amp.
		float osc = Mathf.Sin( fish.freqTimer ) * amp * ( 0f * boid.vel.magnitude + 1f );
		triQuat = triQuat * Quaternion.Euler( ossilationAxis * osc );
		if ( fish.tailBone != null )
		{
			fish.tailBone.localRotation = triQuat;
		}
		Quaternion headQuat = fish.headBoneDefaultRotation;
		// The head swings in phase with the tail, scaled by the bend factor. With the defaults
		// that is at most 6 degrees when the tail swings 10.
		headQuat = headQuat * Quaternion.Euler( ossilationAxis * osc * ossilationHeadBendFactor );
		if ( fish.headBone != null )
		{
			fish.headBone.localRotation = headQuat;
		}
	}

	public virtual void Update()
	{
		UpdateBoidFishArray();
		for ( int i = 0; i < boidFishArray.Length; i++ )
		{
			animate( i );
		}
	}

	public virtual void LateUpdate()
	{
		// Births and removals run as coroutines after Update, so a newborn gets its entry here,
		// from its bones at rest, before any Update turns them.
		UpdateBoidFishArray();
	}

	public virtual void Main()
	{
	}
}
