/*
 * Bends a chain of bones with a travelling sine wave so a fish body swims, driven by how fast a
 * root transform moves. Start records each bone's rest rotation and cumulative distance, after
 * AutoFind has collected the chain by name when autoFindBone is on. LateUpdate then measures root
 * speed and yaw rate each frame and advances a shared phase. It rotates every bone by the change
 * in the wave since the bone before it. rootBone must be set before Start.
 */
using System;
using UnityEngine;

[Serializable]
public class FishSinusMovement : MonoBehaviour
{
	public Transform[] bones;
	private FishBone[] _bones;

	private float totalLength;
	public Vector3 swimmingAxis = new Vector3(0, 1, 0);	// Rotation axis
	public float amplitude = 20;							// Amplitude
	public float distanceAmplitude;						// Distance Amplitude
	public float frequency = 0.5f;						// Frequency

	public Transform rootBone = null;

	private float time = 0.0f;

	private Vector3 oldPosition;
	private float oldSpeed;
	private float speed;
	private float acc;

	private float yVelocity = 0.0f;

	public float waveCount = 1;

	public bool blendAnimation;
	public float idleSwimming;

	private Quaternion defRotation;

	private float yaw;
	private float oldYaw;
	public float rotationSuspension = 0.02f;
	public float rotationCoefficient;

	public bool autoFindBone;
	public Transform autoFindStartTransform;
	public string autoFindRootName = "Bone";

	public int boneCount;

	private bool distanceByIndex = true;

	/// <summary>
	/// Depth-first search of the descendants of _parent, excluding _parent itself, returning the
	/// first transform whose name matches, or null.
	/// </summary>
	public virtual Transform FindBone(Transform _parent, string bonename)
	{
		foreach (Transform _tr in _parent)
		{
			if (_tr.name == bonename)
			{
				return _tr;
			}
			Transform result = FindBone(_tr, bonename);
			if (result != null)
			{
				if (result.name == bonename)
				{
					return result;
				}
				return null;
			}
		}
		return null;
	}

	/// <summary>
	/// Follows a chain named autoFindRootName plus 1, 2, 3 and so on, each looked for among the
	/// direct children of the previous match. boneCount is a field shared across the recursion and
	/// grows on every call, so a chain of three matches ends with it at 4. Slot 0 always gets this
	/// component's own transform, a null array only counts, and the return value is always null.
	/// </summary>
	public virtual Transform FindBoneSeries(Transform _parent, Transform[] boneArray)
	{
		if (boneArray != null)
			boneArray[0] = transform;
		boneCount++;
		foreach (Transform _tr in _parent)
		{
			if (_tr.name == (autoFindRootName + boneCount))
			{
				if (boneArray != null)
				{
					boneArray[boneCount] = _tr;
				}
				FindBoneSeries(_tr, boneArray);
			}
		}
		return null;
	}

	/// <summary>
	/// The first pass, with no array, only counts so the array can be sized; boneCount is reset
	/// before each pass because FindBoneSeries only increments it. With Bone1 to Bone3 found, bones
	/// gets length 4: this transform, then the three matches.
	/// </summary>
	public virtual void AutoFind()
	{
		boneCount = 0;
		FindBoneSeries(autoFindStartTransform, null);
		bones = new Transform[boneCount];
		boneCount = 0;
		FindBoneSeries(autoFindStartTransform, bones);
	}

	public virtual void Start()
	{
		if (autoFindBone)
		{
			AutoFind();
		}

		_bones = new FishBone[bones.Length];
		totalLength = 0;

		Vector3 v = default(Vector3);
		for (int i = 0; i < bones.Length; i++)
		{
			_bones[i] = new FishBone();
			_bones[i].bone = bones[i];
			_bones[i].defRotation = bones[i].localRotation;

			// distance is arc length from the first bone, summed from straight gaps between
			// consecutive bone positions; bones at 0, 1 and 3 units along a line get 0, 1 and 3.
			if (i > 0)
				totalLength += Vector3.Magnitude(bones[i].position - v);
			else
				totalLength += 0;
			_bones[i].distance = totalLength;

			v = bones[i].position;
		}

		oldPosition = rootBone.position;
		defRotation = rootBone.localRotation;
	}

	public virtual void LateUpdate()
	{
		// A paused frame (deltaTime 0) leaves the pose and the smoothed values as they are.
		if (Time.deltaTime == 0)
			return;
		// Root displacement since last frame, per second, in the root's local space; only its
		// length is used, and under 0.1, or NaN, which fails the comparison, counts as still.
		Vector3 velocity = (rootBone.position - oldPosition) / Time.deltaTime;
		velocity = rootBone.InverseTransformDirection(velocity);
		float spd = velocity.magnitude;
		if (!(spd >= 0.1f))
			spd = 0;
		speed = Mathf.Lerp(speed, spd, Time.deltaTime * 10);

		// YAW CONTROL
		yaw = rootBone.rotation.eulerAngles.y;

		// Turning damps the wave: with rotationSuspension 0.02 and a yaw change of 90 degrees per
		// second, rot is 1 / (1 + 1.8), about 0.36.
		float rot = 1 / (1 + rotationSuspension * Mathf.Abs(Mathf.DeltaAngle(yaw, oldYaw)) / Time.deltaTime);

		rotationCoefficient = Mathf.Lerp(rotationCoefficient, rot, Time.deltaTime * 4);
		oldYaw = yaw;

		// The phase only advances while moving or with idleSwimming, scaled by frequency.
		time += Time.deltaTime * (speed + idleSwimming) * frequency;

		Vector3 rotationVector;
		float sine;
		float sineOld = 0.0f;

		for (int i = 0; i < _bones.Length; i++)
		{
			FishBone bone = _bones[i];
			float _distance = totalLength > 0 ? bone.distance / totalLength : 0;

			// Method select ----------------------------------------------
			if (distanceByIndex)
				_distance = _bones.Length > 1 ? ((float)i + 0f) / (float)(_bones.Length - 1) : 0;
			//-------------------------------------------------------------

			float ampCoeff = (amplitude + distanceAmplitude * _distance) * Mathf.Clamp(speed + idleSwimming, 0.0f, 1);

			// Since distanceByIndex starts true and nothing here changes it, d is the index share:
			// with 5 bones, bone 2 gets 0.5. ampCoeff grows from amplitude at the head by
			// distanceAmplitude toward the tail. With waveCount 1 the body holds half a wave, and
			// rising time moves crests toward the tail.
			sine = Mathf.Sin(Mathf.PI * ((0.0f - time) + _distance * waveCount));

			// When the bones form a parent-child chain, each local rotation adds to its parent's,
			// so rotating by the difference of consecutive sine values makes the summed bend
			// follow the wave; bone 0 gets the full sine because sineOld starts at 0.
			rotationVector = ampCoeff * swimmingAxis * (sine - sineOld) * rotationCoefficient;

			sineOld = sine;

			// With blending, the factor multiplies the pose already on the bone this frame; bone 0
			// is always rebuilt from its rest rotation.
			if (blendAnimation && i != 0)
				bone.bone.localRotation = bone.bone.localRotation * Quaternion.Euler(rotationVector);
			else
				bone.bone.localRotation = bone.defRotation * Quaternion.Euler(rotationVector);

			if (i != _bones.Length - 1)
				Debug.DrawLine(bone.bone.position, _bones[i + 1].bone.position, Color.red);
		}

		oldPosition = rootBone.position;
		oldSpeed = speed;
	}
}
