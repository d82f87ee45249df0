/*
 * Flaps a left and right fin bone when the object turns. LateUpdate derives a smoothed yaw rate
 * and speed from frame-to-frame changes of the transform. Only the turning rate beyond
 * turnThereshold feeds the fin on the matching side. Each fin's phase accumulates and is folded
 * into a swing between minVerticalAmount and maxVerticalAmount on top of the rest pose captured in
 * Start.
 */
using System;
using UnityEngine;

/// <summary>
/// Per-fin state: the rest rotation, the accumulated phase in factor, and time, that phase folded
/// into 0 to 1.
/// </summary>
[Serializable]
public class FlapBone
{
	public Transform bone;
	public Quaternion defRotation;

	public float time;
	public float factor;
}

[Serializable]
public class Flapper : MonoBehaviour
{
	public FlapBone leftFlap;
	public FlapBone rightFlap;

	public Transform leftBone;
	public Transform rightBone;

	public float speed;

	private float lastRotY;
	public float deltaAngle;

	public Vector3 minVerticalAmount = new Vector3(0, 0, 0);
	public Vector3 maxVerticalAmount = new Vector3(0, 40, 0);

	public Vector3 lateralAmount = new Vector3(-30, 0, 0);

	public float idlefrequence;
	public float frequence = 2;
	public float lateralPhaseShift;

	private Vector3 oldPosition;

	public float turnThereshold = 25;
	private float yVelocity = 0.0f;
	private float yAngle = 0.0f;
	public float smoothTime = 0.1f;

	public float phaseShift;

	public float baseTime;

	/// <summary>
	/// leftBone and rightBone must be set; Start replaces any leftFlap or rightFlap set in the
	/// inspector.
	/// </summary>
	public virtual void Start()
	{
		leftFlap = new FlapBone();
		leftFlap.bone = leftBone;
		leftFlap.defRotation = leftBone.localRotation;

		rightFlap = new FlapBone();
		rightFlap.bone = rightBone;
		rightFlap.defRotation = rightBone.localRotation;

		oldPosition = transform.position;
	}

	public virtual void LateUpdate()
	{
		// A paused frame (deltaTime 0) leaves the fins and the smoothed values as they are.
		if (Time.deltaTime == 0)
			return;
		float rotY = transform.rotation.eulerAngles.y;
		// DeltaAngle(rotY, lastRotY) is lastRotY minus rotY wrapped to ±180, so the rate is
		// positive when yaw decreases; 1 degree in a 0.02 s frame gives 50.
		float targetAngle = Mathf.DeltaAngle(rotY, lastRotY) / Time.deltaTime;
		deltaAngle = Mathf.SmoothDampAngle(deltaAngle, targetAngle, ref yAngle, smoothTime);
		lastRotY = transform.rotation.eulerAngles.y;

		Vector3 velocity = (transform.position - oldPosition) / Time.deltaTime;
		float spd = velocity.magnitude;
		speed = Mathf.SmoothDamp(speed, spd, ref yVelocity, smoothTime);
		oldPosition = transform.position;

		Vector3 amountV;
		float leftSpd = 0;
		float rightSpd = 0;

		// With a threshold of 25, a rate of −40 gives leftSpd 15, +40 gives rightSpd 15, and
		// anything within ±25 leaves both at zero.
		if (Mathf.Abs(deltaAngle) <= turnThereshold)
		{
			leftSpd = 0;
			rightSpd = 0;
		}
		else if (!(deltaAngle >= -turnThereshold))
		{
			leftSpd = Mathf.Abs(deltaAngle) - turnThereshold;
			rightSpd = 0;
		}
		else if (!(deltaAngle <= turnThereshold))
		{
			leftSpd = 0;
			rightSpd = Mathf.Abs(deltaAngle) - turnThereshold;
		}
		// Phase rate is (1 + speed)(idlefrequence + frequence × excess), clamped to 0 to 5; with
		// speed 0, idlefrequence 0, frequence 2 and excess 15 that is 30, cut to 5.
		leftFlap.factor += Time.deltaTime * Mathf.Clamp(((1 + speed) * (idlefrequence + frequence * leftSpd)), 0, 5);
		rightFlap.factor += Time.deltaTime * Mathf.Clamp(((1 + speed) * (idlefrequence + frequence * rightSpd)), 0, 5);

		baseTime = Mathf.PingPong(Time.time * idlefrequence * speed, 1);

		// PingPong folds the ever-growing phase into a 0→1→0 triangle, so each fin swings back and
		// forth.
		leftFlap.time = Mathf.PingPong(leftFlap.factor, 1);
		rightFlap.time = Mathf.PingPong(rightFlap.factor, 1);

		amountV = minVerticalAmount + (maxVerticalAmount - minVerticalAmount) * (MathFx.Hermite(0, 1, leftFlap.time));
		leftFlap.bone.localRotation = leftFlap.defRotation * Quaternion.Euler(amountV);

		// The right fin subtracts the same span, mirroring the left fin's swing.
		amountV = minVerticalAmount - (maxVerticalAmount - minVerticalAmount) * (MathFx.Hermite(0, 1, rightFlap.time));
		rightFlap.bone.localRotation = rightFlap.defRotation * Quaternion.Euler(amountV);
	}

	public virtual void Update()
	{
	}
}
