/*
 * Serializable per-boid head state: the bone and transform to turn, a look timer, target index,
 * look point and rotation angles.
 */
using UnityEngine;


[System.Serializable]
public class BoidHeads {


	public BoneType headBone;
	public Transform headTransform;
	
	public Quaternion headBoneDefaultRotation = Quaternion.identity;
	public float lookTimer;
	public float lookBoringDuration =10.0f;
	public int lookTargetNo;
	
	
	public Vector3  lookPoint ;
	public Vector3  lookAngle ;
	public float headRotx;
	public float headRoty;




}
