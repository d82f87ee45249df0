using UnityEngine;
using System;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Per-animal steering state plus the behaviours (seek, flee, wander, rest, flock, nest, path
/// follow) that fill acc; UpdateSim turns acc into rotation and thrust, and Move applies vel with
/// the selected movement type.
/// </summary>
[System.Serializable]
public class BoidType
{
	public int id = -1;
	public string name;
	public AnimalType animalType = AnimalType.walking;
	public Vector3 vel = Vector3.zero;//velocity
	public Vector3 pos = Vector3.zero;//position
	public float mass = 1;

	public Vector3 defaultPos = Vector3.zero;//to restore
	public Vector3 acc = Vector3.zero;//acceleration
	public float thrust = 0;//speed
	/// <summary>
	/// All-zero quaternion until SetRotations runs; UpdateSim assigns it before vel is derived, so
	/// read it only after the first UpdateSim.
	/// </summary>
	public Quaternion rotation = new Quaternion(0, 0, 0, 0);//rotation

	public Vector3 realVelocity = new Vector3(0, 0, 0);//to display on debug

	public Vector3 realAcc = new Vector3(0, 0, 0);//to display on debug
	public Vector3 lastPos = Vector3.zero;//to detect stuck boids
	public Vector3 lastVel = Vector3.zero;//last velocity calculated by rotation and speed

	public float accelaration = 0.1f;
	//set to false if you want boids to fly free
	public bool useNavMesh;
	public CharacterController characterController;
	public ThirdPersonCharacter2 pbCharacterController;
	public CController pbCharacterController2;
	public bool collisionDetection = false; //activate obstacle detection using raycast
	public bool useMultipleRays = false;
	public bool forceSimulationto2D;//force the simulation to stay in 2 dimensions
	public float targetSpeed = 0.75f;
	public float fleeSpeed = 1;
	public float walkSpeed = 0.5f;
	public float sneakSpeed = 0.25f;
	public float maxFlySpeed = 1; //used by flying boids
	public float movementSpeedThreshold = 10.5f; //used by flying boids
	public float currentMaxSpeed = 1f;
	public float currentManeuverCoefficient = 1;
	public float minFlyingSpeed = 0.01f;//used by flying boids
	public bool eating = false;

	public MentalState mentalState = MentalState.resting;
	public float currentMentalDuration = 0;
	public int wanderStatus = 0;//tells if this boid is wandering or going in group
	public float mentalTimer = 0;//used for duration of certain states
	public float mentalBoringTime = 1;//used for duration of certain states

	public Vector3 mainTargetPosition = Vector3.zero;
	public bool mainTargetExists = false;//flag to determine if there exist a main target
	public Vector3 closestBoidPosition = Vector3.zero;
	public Vector3 neighboorBoidCenter = Vector3.zero;
	public Vector3 meanVelocity = Vector3.zero;//mean velocity of the neighbours within alignmentRadius

	public Vector3 closestObstaclePosition = Vector3.zero;
	public Vector3 closestPredatorPosition = Vector3.zero;
	public Transform closestTargetTransform;
	public Vector3 closestTargetPosition = Vector3.zero;
	public Vector3 closestNeighboorPosition = Vector3.zero;
	[System.NonSerialized]
	private static Vector3 outOfNavPathPoint = new Vector3(0, -100, 0);
	public BoidType closestNeighboorId = null;
	public bool closestPredatorFound = false;
	public bool closestTargetFound = false;
	public int closestTargetPriority;

	public Vector3 closestNestPosition = Vector3.zero;
	public bool alignNestRotation = false;
	public Vector3 targetRotation = Vector3.zero;

	public Transform boidTransform;//a reference to my own transform
	public Rigidbody mainRigidBody;//a reference to my own rigidbody
	public Collider mainCollider;//a reference to my own  primary collider
	public int visionDistance = 4;//default max vision distance

	public float wanderTime = -1;//once reach 0 then find a new wander target
	public float wanderDuration = -1;//how long is the wandering time when taking a target is reached
	public Vector3 wanderTargetPos = Vector3.zero;//position to wander around

	public bool isStucked;//is this boid stuck?
	public float stuckResetTime = 0.25f;//time before resetting stuck ability and directions
	public float stuckTimer = 0.25f;//timer used to count for stuck reset

	public float turnSpeed = 0.3f;//Rotation Speed of the Y Axis
	public float turnSpeedZ = 0.3f;//Rotation Speed of the Z Axis
	public float currentAngle = 0;//Current rotation of the Y axis
	public float currentAngleZ = 0;//Current rotation of the Z axis
	public float currentAngleX = 0;//Current rotation of the X axis
	public float bankAmount = 0.05f;//Bank rotation amount
	public float bankSpeed = 0.01f;//Bank rotation speed
	public Vector3 bankAxis = new Vector3(0, 0, 1);//Bank around this axis (rotate around this axis)
	public float bank = 0.0f;//float to determine bank rotation amount
	public float deltaTurn;//Angle difference of rotation (used for banking)
	public float deltaTurnZ;//Angle difference of rotation (used for banking)
	private float turnVelocity = 0f;//Used for SmoothDampAngle
	private float turnZVelocity = 0f;//Used for SmoothDampAngle
	public bool boidRotationEnabled = true;//if true this boid is rotating itself!!! turn off if you want to rotate using clips

	public float movementSmooth = 0.1f;//How fast the boids change orientation

	public Vector3 fleeForce = Vector3.zero;//force vector caused by fleeing to target
	public Vector3 wanderForce = Vector3.zero;//force vector caused by wandering
	public Vector3 restForce = Vector3.zero;//force vector caused by resting
	public Vector3 seekForce = Vector3.zero;//force vector caused by seeking
	public Vector3 targetForce = Vector3.zero;//force vector caused by targeting
	public Vector3 seperationForce = Vector3.zero;//force vector caused by flocking
	public Vector3 cohesionForce = Vector3.zero;//force vector caused by flocking
	public Vector3 alignmentForce = Vector3.zero;//force vector caused by flocking
	public Vector3 wallAvoidanceForce = Vector3.zero;//force vector caused by wall avoidance
	public float wallAvoidanceRadius;//the radius @ wich a boid will start to avoid walls
	public Vector3 obstacleAvoidanceForce = Vector3.zero;//force vector caused by all avoidance
	public Vector3 boundaryCheckForce = Vector3.zero;//force vector used to redirect boids if not care about boundary system is used
	public Vector3 externalForce = Vector3.zero;//used to affect boids with an external force such as wind
	public Vector3 currentExternalForce = Vector3.zero;
	public float externalForceTime = 0;
	public float avoidValue = 0.15f;
	public float avoidDistance = 0;
	public float avoidResetValue = 0.15f;
	private Transform prevCollidedTransform = null;
	public Vector3 pathForce = Vector3.zero;//force vector used to follow a* or any other pre configured path

	public bool grounded = true;//used to detect a gameobject is touching the ground
	public float lastAngle = 0;//to backup last angle
	public float lastAngleZ = 0;//to backup last angle
	public float groundOffset;//the distance between ground and boid
	private float angleVelocity = 0f;//used in smoothdampangle
	private float angleZVelocity = 0f;//used in smoothdampangle
	private float angleXVelocity = 0f;

	public bool debugDraw = false;

	public Vector3 wantedVel = Vector3.zero;

	public float gravity = 0;
	public MovementType movementType = MovementType.characterController;

	// Path Follow
	public int pathClosestPointNo = 0;
	public int pathCurrentPointNo = 0;
	public int pathDirection = 1;


	public float sensorHeight = 0;
	public float groundHeight = 0;
	public bool isGrounded;
	public bool breaking;
	public Vector3 smoothVelocity = Vector3.zero;
	public bool arrived = false;
	public float noiseTimer = 0;
	public float rotationOffset = 0;
	public bool groundNormalAlign;

	private float thrustVelocityForSmoothing;

	public float height = 0;//total height
	public float length = 0;//total length
	public float sideLength = 0;//used for raycasting avoid wall checks
	public Vector3 centerPoint = new Vector3(0, 0, 0);//the center of the boid model

	public float variation;

	public bool useAstar = false;
	public UnityScript.Lang.Array aStarPath = new UnityScript.Lang.Array();
	public string navMeshAreaName = "Walkable";
	public UnityEngine.AI.NavMeshPath navPath;

	public FlirtType flirtType = FlirtType.neutral;//when boid flirt what type of emotions will boid have
	public BoidType flirtingPartnerID = null;//who is my flirting partner?
	public float flirtFleeRadius = 10;//if closest flirting distance is lower than this amount then boids can turn into other states

	public bool turnWithVelocity = false;
	public bool collisionAlert = false;
	public float thrustVariation = 1;
	public float randomFrequency = 0;
	public float randomAmount = 0;
	public float life = 0;
	public float lifeTime;
	public bool mortal = false;
	public float hunger;
	public bool alive = false;
	public float starvationTime = 0;

	public string causeOfDeath;

	public Vector3 groundNormal = new Vector3(0, 0, 0);
	public Vector3 defaultScale;

	public bool hungry;
	public float birthDuration;
	public float birthTimer;

	public virtual void SetExternalForce(Vector3 _force)
	{
		currentExternalForce = _force;
	}

	/// <summary>
	/// Any nonzero force set through SetExternalForce restarts a 3 second window. The force is
	/// returned unchanged while the window lasts and zero afterwards. currentExternalForce is never
	/// cleared here, so a held nonzero force keeps restarting the window.
	/// </summary>
	public virtual Vector3 CalculateExternalForce()
	{
		if (currentExternalForce.magnitude > 0) {
			externalForceTime = 3;
		}

		if (externalForceTime > 0) {
			externalForceTime -= Time.deltaTime;
			return currentExternalForce;
		} else {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Wraps into [0, 360] with both ends kept: 360 stays 360 and -360 becomes 0; 725 becomes 5.
	/// Loops are linear in the number of turns, so pass finite angles only.
	/// </summary>
	public virtual float CorrectAngle(float ang)
	{
		while (ang > 360)
			ang -= 360;
		while (ang < 0)
			ang += 360;
		return ang;
	}

	/// <summary>
	/// Returns the zero vector when nothing lies within 100 units straight below, so callers get no
	/// valid normal in that case.
	/// </summary>
	public virtual Vector3 FindNormal()
	{
		RaycastHit hit = new RaycastHit();
		Vector3 normal = new Vector3();
		if (!Physics.Raycast(boidTransform.position, Vector3.down, out hit, 100))
			return normal;
		return hit.normal;
	}

	public virtual float GetTerrainHeight(float x, float y)//This method is called to gut terrain height based on x and y
	{
		if (Terrain.activeTerrain == null)
			return 0f;
		TerrainData data = Terrain.activeTerrain.terrainData;
		// Terrain heightmap coordinates are normalised 0..1, so world x and z are divided by
		// terrain size. The terrain's own offset is not subtracted here, unlike
		// GetTerrainHeightAtPoint.
		return data.GetInterpolatedHeight(x / data.size.x, y / data.size.z);//terrain data size has also height data but we need only x and z which is y for this case
	}

	/// <summary>
	/// Checks the pre collision for the boid before processing.
	/// This basic collision detection is to protect any boid from going outside the defined boundary.
	/// </summary>
	/// <returns>The works altered velocity of boid.</returns>
	/// <param name="_vel">Velocity of boid.</param>
	public virtual Vector3 CheckPreCollision(Vector3 _vel)
	{
		RaycastHit hit = new RaycastHit();
		float mag = 1;
		float avoidRadius = wallAvoidanceRadius;
		// NameToLayer returns -1 for an unknown layer name, so this mask depends on a layer named
		// BoundaryCube existing.
		int layerMask = 1 << LayerMask.NameToLayer("BoundaryCube");
		layerMask = ~layerMask;

		if (animalType == AnimalType.walking)
			_vel.y = 0;
		Vector3 oldVel = _vel;		

		Vector3 rayStart = new Vector3(boidTransform.position.x, boidTransform.position.y + height, boidTransform.position.z);

		collisionAlert = false;
		if (avoidRadius > 0) {
			if (Physics.Raycast(rayStart, _vel, out hit, avoidRadius, layerMask)) {
				_vel = Vector3.Reflect(_vel.normalized, hit.normal) * mag;
				float noiseFactor = 0.5f;
				float noiseXFactor = 0;
				// Noise is driven by Time.time rather than id, so all boids that hit a wall in the
				// same frame get the same jitter.
				noiseTimer = Time.time * 0.2f;
				float noiseX = (Mathf.PerlinNoise(noiseTimer, 0) - 0.5f) * noiseFactor;
				float noiseZ = (Mathf.PerlinNoise(0, noiseTimer) - 0.5f) * noiseFactor;
				_vel.x += noiseX;
				// The X noise is also added to y. Walkers have y zeroed again just below, but
				// flyers get a vertical nudge.
				_vel.y += noiseX;
				_vel.z += noiseZ;
				_vel = _vel.normalized * currentMaxSpeed;
				if (animalType == AnimalType.walking)
					_vel.y = 0;
				if (debugDraw) {
					Debug.DrawLine(rayStart, hit.point, new Color(1.0f, 0.5f, 0));
					Debug.DrawLine(hit.point, hit.point + _vel.normalized * wallAvoidanceRadius, new Color(1.0f, 0.5f, 0));
				}
				collisionAlert = true;

				return _vel;
			} else {
				return oldVel;
			}
		}
		return oldVel;
	}

	/// <summary>
	/// Sets the rotations of the boid.
	/// This rotations are just visual helpers and boid still looks like as if complete obj aligned rotation of the forward direction of it
	/// based on given velocity
	/// </summary>
	/// <param name="_vel">Velocity to be aligned.</param>
	public virtual void SetRotations(Vector3 _vel)
	{
		float ang = 0;

		// Atan2(x, z) measures yaw from +Z: a velocity of (1, 0, 1) gives 45 degrees.
		ang = CorrectAngle(Mathf.Atan2(_vel.x, _vel.z) * Mathf.Rad2Deg);
		float distanceInXZ = Mathf.Sqrt(_vel.x * _vel.x + _vel.z * _vel.z);
		// Pitch is negated because positive Euler X in Unity tips the nose down; climbing (y > 0)
		// needs negative X. Example: (0, 1, 1) gives -45.
		float angZ = Mathf.Clamp(Mathf.Atan2(-_vel.y, distanceInXZ) * Mathf.Rad2Deg, -89, 89);

		float deltaRotation = Mathf.DeltaAngle(currentAngle, ang);

		if (_vel.magnitude > movementSpeedThreshold) {
			if (alignNestRotation && mentalState == MentalState.nesting && arrived)
				ang = targetRotation.y;

			if (turnWithVelocity) {
				if (_vel.magnitude > 0)
					currentAngle = Mathf.SmoothDampAngle(currentAngle, ang, ref angleVelocity, turnSpeed / currentManeuverCoefficient / thrustVariation);
			} else {
				currentAngle = Mathf.SmoothDampAngle(currentAngle, ang, ref angleVelocity, turnSpeed / currentManeuverCoefficient);
			}
		}


		if (!forceSimulationto2D) {

			if (_vel.magnitude < movementSpeedThreshold)
				angZ = 0;

			if (mentalState == MentalState.nesting && arrived)
				angZ = targetRotation.z;

			currentAngleZ = Mathf.SmoothDampAngle(currentAngleZ, angZ, ref angleZVelocity, turnSpeedZ / currentManeuverCoefficient);
		}

		noiseTimer = Time.time * randomFrequency;
		// Offsetting the noise by id gives each boid its own wobble. With randomAmount 0 this adds
		// nothing.
		float newZAngleOffset = (Mathf.PerlinNoise(noiseTimer + id, 0) - 0.5f) * randomAmount;

		currentAngle += newZAngleOffset;
		currentAngleZ += newZAngleOffset / 2;
		currentAngleX += newZAngleOffset / 2;

		//Set Bank to turn-speed * turning
		float turnDelta = deltaTurn * bankAmount;

		// Bank chases deltaTurn, which Move computes as degrees per second, scaled by bankAmount
		// and clamped to ±80 degrees. Lerp by smoothDeltaTime makes it ease in over roughly a
		// second.
		bank = Mathf.Lerp(bank, Mathf.Clamp(turnDelta, -80, 80), Time.smoothDeltaTime * 1);

		rotation = Quaternion.Euler(new Vector3(currentAngleZ, currentAngle, bank));
	}

	/// <summary>
	/// Checks the ground for a boid.
	/// This is unordinary for a boid class but needed for the sake of realism.
	/// </summary>
	public virtual void CheckGround()
	{
		RaycastHit hit = new RaycastHit();
		isGrounded = false;	
		int layerMask = 1 << 0;
		// Starting 0.1 above pos stops a boid resting exactly on the surface from casting from
		// inside the collider and missing it; the ray reaches a little past groundOffset below pos.
		Ray ray = new Ray(pos + new Vector3(0, 0.1f, 0), Vector3.down);
		Debug.DrawLine(ray.origin, ray.origin + ray.direction * (groundOffset + 0.11f), Color.green);
		if (Physics.Raycast(ray, out hit, groundOffset + 0.11f)) {
			float distanceToGround = hit.distance;
			groundNormal = hit.normal;
			isGrounded = true;
			groundHeight = hit.point.y;
		}

		Quaternion normalRot = Quaternion.FromToRotation(Vector3.up, groundNormal);
		// Adds the current yaw to the ground tilt so the pitch taken from finalRot matches the
		// slope along the boid's heading.
		Quaternion finalRot = normalRot * Quaternion.AngleAxis(boidTransform.rotation.eulerAngles.y, Vector3.up);

		if (groundNormalAlign)
			currentAngleZ = Mathf.SmoothDampAngle(currentAngleZ, finalRot.eulerAngles.x, ref angleZVelocity, turnSpeedZ);//turn on the correlation of the x(z) axis of the boid to be aligned with the ground surface normal
	}

	/// <summary>
	/// One steering step. It picks speed limits from the mental state, turns the accumulated acc
	/// into a wanted direction (through obstacle avoidance when enabled), smooths thrust and
	/// rotation, and derives vel as forward times thrust. Move must run afterwards, because it
	/// clears acc.
	/// </summary>
	public virtual void UpdateSim()
	{
		if (mentalState == MentalState.fleeing && animalType == AnimalType.flying)
			acc.y += 5;

		currentMaxSpeed = walkSpeed;

		if (animalType == AnimalType.flying && !isGrounded)
			currentMaxSpeed = maxFlySpeed;

		currentManeuverCoefficient = 1;
		switch (mentalState) {
			case MentalState.targeting:
				currentMaxSpeed = targetSpeed;
				// Coefficient is relative to walkSpeed; with targetSpeed 0.75 and walkSpeed 0.5 it
				// is 1.5, so turns and thrust changes are 1.5 times faster. walkSpeed 0 gives a
				// division by zero here.
				currentManeuverCoefficient = targetSpeed / walkSpeed;
				break;
			case MentalState.fleeing:
				currentMaxSpeed = fleeSpeed;
				currentManeuverCoefficient = fleeSpeed / walkSpeed;
				break;
			case MentalState.external:
				currentMaxSpeed = fleeSpeed;
				currentManeuverCoefficient = fleeSpeed / walkSpeed;
				break;
			case MentalState.resting:
				// Resting sets the speed target to zero, so thrust damps toward a stop while the
				// flee-rate coefficient still lets the boid turn in place quickly.
				currentMaxSpeed = 0f;
				currentManeuverCoefficient = fleeSpeed / walkSpeed;
				break;
			case MentalState.flirting:
				if (flirtType == FlirtType.passive) {
					currentMaxSpeed = fleeSpeed;
				} else if (flirtType == FlirtType.active) {
					currentMaxSpeed = targetSpeed;
				}
				currentManeuverCoefficient = targetSpeed / walkSpeed;
				break;
			default:
				break;
		}

		if (mentalState != MentalState.wandering)
			thrustVariation = 1;
		if (animalType == AnimalType.walking)
			acc.y = 0;
		Vector3 vectorToTarget = acc.normalized;

		breaking = false;

		float wantedAngle = CorrectAngle(Mathf.Atan2(vectorToTarget.x, vectorToTarget.z) * Mathf.Rad2Deg);//get angle i.e current angle towards the target position

		float magnitude = realVelocity.magnitude;
		realAcc = lastVel - realVelocity;

		// Only the direction of acc is kept; its length is thrown away and speed comes only from
		// thrust. A zero acc gives a zero wantedVel, and SetRotations then keeps the current
		// heading.
		wantedVel = acc.normalized;

		if (collisionDetection)
			wantedVel = !useMultipleRays ? CheckPreCollision(wantedVel) : betterCollisionAvoidance(wantedVel);

		// Target speed is currentMaxSpeed scaled by thrustVariation, so a wandering boid can move
		// at 10% to 100% of walk speed, or more after Rest picks up to 10. movementSmooth /
		// coefficient / variation is the damping time and must stay positive.
		thrust = Mathf.SmoothDamp(thrust, currentMaxSpeed * thrustVariation, ref thrustVelocityForSmoothing, movementSmooth / currentManeuverCoefficient / thrustVariation);//lerp speed but you can circle the dest object(flock swirls!)
		{
			SetRotations(wantedVel);
		}

		if (forceSimulationto2D)
			vel.y = 0;


		// vel is rebuilt from rotation every step, so the y zeroing just above is overwritten; in
		// 2D the vertical motion is held down by the pitch settings and by the rigidbody branch of
		// Move.
		vel = rotation * new Vector3(0, 0, 1) * thrust;//calculate velocity using final rotation and lerped speed
		lastVel = vel;
	}

	/// <summary>
	/// Applies vel with one of the movement types. Every branch except pbCharacterController then
	/// syncs pos from the transform, clears acc for the next step and records yaw and pitch rates
	/// for banking.
	/// </summary>
	public virtual void Move()
	{
		if (movementType == MovementType.pseudoPhysics) {
			CheckGround();
			if (!isGrounded) { //to simulate gravity if the boid is on the terrain stop moving towards it
				// Airborne pseudo-physics boids fall by adding gravity to vel. Gravity is taken as
				// a signed velocity component, so it is usually negative.
				boidTransform.Translate((vel + new Vector3(0, gravity, 0)) * Time.fixedDeltaTime, Space.World);
			} else {
				boidTransform.position = new Vector3(boidTransform.position.x + vel.x * Time.fixedDeltaTime, boidTransform.position.y + vel.y * Time.fixedDeltaTime, boidTransform.position.z + vel.z * Time.fixedDeltaTime);
				vel.y = 0;
				// Grounded pseudo-physics boids are snapped to the hit height plus groundOffset,
				// so they follow the slope without sinking in.
				boidTransform.position = new Vector3(boidTransform.position.x, groundHeight + groundOffset, boidTransform.position.z);
				pos.y = groundHeight + groundOffset;
			}
			boidTransform.rotation = rotation;
		} else if (movementType == MovementType.characterController) {
			Vector3 vec;

			if (characterController.isGrounded) {				
				vec = vel;
				vec = vel;
				isGrounded = true;
			} else {
				vec = vel;
				// When the controller is airborne the vertical part becomes gravity; the whole vec
				// is multiplied by dt in Move below.
				vec.y = gravity;
				isGrounded = false;
			}
			characterController.Move(vec * Time.fixedDeltaTime); //processing movement based on vel

			boidTransform.rotation = Quaternion.Euler(new Vector3(currentAngleZ, currentAngle + rotationOffset, bank)); //setting rotation based on ang and thrust
		} else if (movementType == MovementType.pbCharacterController) {
			if (animalType == AnimalType.walking && groundNormalAlign) {
				Quaternion normalRot = Quaternion.FromToRotation(Vector3.up, pbCharacterController.m_GroundNormal);
				Quaternion finalRot = normalRot * Quaternion.AngleAxis(boidTransform.rotation.eulerAngles.y, Vector3.up);
				currentAngleZ = Mathf.SmoothDampAngle(currentAngleZ, finalRot.eulerAngles.x, ref angleZVelocity, turnSpeedZ);//turn on the correlation of the x(z) axis of the boid to be aligned with the ground surface normal
			}

			Quaternion vehicleRotation = Quaternion.Euler(new Vector3(currentAngleZ, currentAngle + rotationOffset, bank));
			// Moves along the pitched heading without rotationOffset; the offset only changes how
			// the model is rotated on the line above.
			pbCharacterController.Move(Quaternion.Euler(new Vector3(currentAngleZ, currentAngle, bank)) * new Vector3(0, 0, 1) * thrust, false, false);
			mainRigidBody.MoveRotation(vehicleRotation);
		} else if (movementType == MovementType.pbCharacterController2) {
			// This branch drives pitch with currentAngleX rather than currentAngleZ, so it has its
			// own smoothing state.
			Quaternion vehicleRotation = Quaternion.Euler(new Vector3(currentAngleX, currentAngle + rotationOffset, bank));
			if (animalType == AnimalType.walking)
				if (groundNormalAlign) {

					Quaternion normalRot = Quaternion.FromToRotation(Vector3.up, pbCharacterController2.groundNormal);
					Quaternion finalRot = normalRot * Quaternion.AngleAxis(boidTransform.rotation.eulerAngles.y, Vector3.up);
					currentAngleX = Mathf.SmoothDampAngle(currentAngleX, finalRot.eulerAngles.x, ref angleXVelocity, 0.3f);//turn on the correlation of the x(z) axis of the boid to be aligned with the ground surface normal
					// Ground-aligned pitch only goes on the rigidbody while the controller reports
					// being grounded. In the air the initial vehicleRotation is used, which has
					// the same angles here.
					if (pbCharacterController2.Grounded)
						vehicleRotation = Quaternion.Euler(new Vector3(currentAngleX, currentAngle + rotationOffset, bank));
					pbCharacterController2.Move(Quaternion.Euler(new Vector3(currentAngleX, currentAngle, bank)) * new Vector3(0, 0, 1) * thrust);
				} else {
					vehicleRotation = Quaternion.Euler(new Vector3(currentAngleZ, currentAngle + rotationOffset, bank));
					// Zeroing currentAngleZ before building the move direction keeps walkers
					// without ground alignment moving flat. The vehicleRotation above still used
					// the old pitch for this step.
					currentAngleZ = 0;
					pbCharacterController2.Move(Quaternion.Euler(new Vector3(currentAngleZ, currentAngle, bank)) * new Vector3(0, 0, 1) * thrust);
				}
			if (boidRotationEnabled)
				mainRigidBody.MoveRotation(vehicleRotation);
		} else if (movementType == MovementType.rigidbody && mainRigidBody != null) {
			CheckGround();
			if (!isGrounded) {
				// The force is applied, but flyers then have their velocity replaced outright, so
				// gravity only has an effect on walkers.
				mainRigidBody.AddForce(new Vector3(0, gravity, 0));
				if (animalType != AnimalType.walking)
					mainRigidBody.velocity = vel;
			} else {
				if (animalType != AnimalType.walking)
					mainRigidBody.velocity = vel;
				else
					mainRigidBody.velocity = Vector3.ProjectOnPlane(vel, groundNormal);
			}

			// Rotation comes only from MoveRotation; freezing stops contacts from spinning the
			// body.
			mainRigidBody.freezeRotation = true;
			mainRigidBody.MoveRotation(rotation);
			if (forceSimulationto2D) {//no matter what happens keep it on y
				boidTransform.position = new Vector3(boidTransform.position.x, defaultPos.y, boidTransform.position.z);
			}
		}

		pos = boidTransform.position;
		acc = Vector3.zero;

		// Yaw rate in degrees per second, measured as last minus current, feeding bank in the next
		// SetRotations. Example: 2 degrees of turn over a 0.02 s fixed step gives 100 (with sign
		// reversed).
		deltaTurn = Mathf.DeltaAngle(boidTransform.rotation.eulerAngles.y, lastAngle) / Time.fixedDeltaTime;
		deltaTurnZ = Mathf.DeltaAngle(boidTransform.rotation.eulerAngles.x, lastAngleZ) / Time.fixedDeltaTime;
		lastAngle = boidTransform.rotation.eulerAngles.y;
		lastAngleZ = boidTransform.rotation.eulerAngles.x;


	}

	/// <summary>
	/// Seek the boid to a target position.
	/// </summary>
	/// <returns>Returns the force calculated to move boid towards the target. </returns>
	/// <param name="_targetPos">Target position.</param>
	public virtual Vector3 Seek(Vector3 _targetPos)
	{
		Vector3 seekVel = _targetPos - pos;
		if (animalType == AnimalType.walking)
			seekVel.y = 0;
		seekVel = Vector3.Normalize(seekVel);
		return seekVel;
	}

	/// <summary>
	/// Flee from a given position based on a flee radius.
	/// </summary>
	/// <param name="_targetPos">Target position.</param>
	/// <param name="fleeRadius">Flee radius that varies the simulation.</param>
	public virtual Vector3 Flee(Vector3 _targetPos, float fleeRadius)
	{
		if (debugDraw)
			Debug.DrawLine(_targetPos, pos);
		Vector3 randomPoint = new Vector3();
		Vector3 fleeVel = _targetPos - pos;
		if (!useNavMesh) {
			if (animalType == AnimalType.walking) {
				fleeVel.y = 0;
			}

			if (fleeVel.sqrMagnitude > fleeRadius * fleeRadius)
				return Vector3.zero;
			fleeVel = Vector3.Normalize(-fleeVel);
		} else {

			Vector3 newFleeDir = -fleeVel.normalized;
			newFleeDir.y = 0;
			// Sample radius scales with flee distance up to a cap: fleeRadius 8 gives 2, and
			// anything above 20 gives 6.
			float radius = fleeRadius <= 20 ? (fleeRadius / 4) : 6f;
			float newVariation = 60;
			// generate a random point
			randomPoint = RandomPoint(pos + newFleeDir * fleeRadius, radius);
			if (randomPoint == outOfNavPathPoint) {
				//find any random vector towards random direction that calculates a valid point
				for (int i = 2; i < 6; i++) {
					int loopTime = (i / 2);
					int direction = -1;
					if (i % 2 == 0)
						direction = 1;
					
					newFleeDir = Quaternion.Euler(0, direction * loopTime * newVariation, 0) * newFleeDir;
					randomPoint = RandomPoint(pos + newFleeDir * fleeRadius, radius);
					if (randomPoint != outOfNavPathPoint)
						break;
				}
				
			}

			// With no point found on the NavMesh the boid runs straight away from the threat.
			fleeVel = randomPoint != outOfNavPathPoint ? randomPoint - pos : -fleeVel;

			if (animalType == AnimalType.walking) {
				fleeVel.y = 0;
			}
		}


		return fleeVel;
	}

	public virtual float CheckDistance(Vector3 _targetPos)
	{
		Vector3 dirToTarget = _targetPos - pos;
		// Walkers measure distance in the XZ plane only, so height differences on slopes do not
		// stop them from arriving.
		return animalType == AnimalType.walking ? Mathf.Sqrt(dirToTarget.x * dirToTarget.x + dirToTarget.z * dirToTarget.z) : dirToTarget.magnitude;
	}

	/// <summary>
	/// Arrive the specified _targetPos with a predefined arriveRadius.
	/// </summary>
	/// <param name="_targetPos">Target position.</param>
	public virtual Vector3 Arrive(Vector3 _targetPos, float arriveRadius)
	{
		Vector3 dirToTarget = _targetPos - pos;

		if (animalType == AnimalType.walking)
			dirToTarget.y = 0;

		float distanceToTarget = CheckDistance(_targetPos);
		if (distanceToTarget > 0) {
			// A flying boid nesting close to the nest in the air cannot count as arrived, and its
			// collider becomes a trigger so it can pass into the nest geometry. Nothing here sets
			// isTrigger back.
			if (animalType == AnimalType.flying && mentalState == MentalState.nesting && distanceToTarget < wallAvoidanceRadius && !isGrounded) {
				arriveRadius = 0;
				mainCollider.isTrigger = true;
			}
			if (distanceToTarget < arriveRadius) {
				arrived = true;
				return Vector3.zero;
			}
		}

		arrived = false;
		return Vector3.Normalize(dirToTarget);
	}

	/// <summary>
	/// Sets a new wander point to wander around.
	/// </summary>
	/// <param name="wanderRange">Wander range.</param>
	public virtual void SetNewWanderPoint(float wanderRange)
	{
		RaycastHit _hit = new RaycastHit();
		if (animalType != AnimalType.walking) {
			Vector3 wanderVec = new Vector3(UnityEngine.Random.Range(-wanderRange, wanderRange), UnityEngine.Random.Range(-wanderRange, wanderRange), UnityEngine.Random.Range(-wanderRange, wanderRange));
			wanderTargetPos = pos + wanderVec;
		} else {
			bool validRandomPointFound = false;
			for (int i = 0; !validRandomPointFound && i < 10; i++) {
				wanderTargetPos = pos + new Vector3(UnityEngine.Random.Range(-wanderRange, wanderRange), 0, UnityEngine.Random.Range(-wanderRange, wanderRange));
				wanderTargetPos.y = GetTerrainHeight(wanderTargetPos.x, wanderTargetPos.z);
				if (Physics.Raycast(pos + centerPoint, wanderTargetPos - pos, out _hit, wanderRange)) {
					validRandomPointFound = false;
					if (Terrain.activeTerrain != null) {
						if (_hit.point.y - GetTerrainHeightAtPoint(_hit.point) < 0.2f)//if we are not flying above ground and raycast didnt hit a ground object
							validRandomPointFound = true;
					}
				} else {
					validRandomPointFound = true;
				}
			}
		}
	}

	/// <summary>
	/// This will be called by resting and wandering states and returns the force for wander state
	/// </summary>
	/// <returns>The calculated wander force.</returns>
	/// <param name="wanderPeriod">Wander period. The time spent in wander</param>
	/// <param name="wanderRange">Wander range. The distance to wander</param>
	/// <param name="arriveRadius">Arrive radius. How close it has to be to the wander target before picking another</param>
	/// <param name="_newWanderTargetWhenArrive">if set to <c>true</c> find new wander target when arrive.</param>
	public virtual Vector3 Wander(float wanderPeriod, float wanderRange, float arriveRadius, bool _newWanderTargetWhenArrive)
	{
		//if time is out, find a new wander target and remaining wander time
		wanderTime -= Time.fixedDeltaTime;
		if (_newWanderTargetWhenArrive && CheckDistance(wanderTargetPos) < arriveRadius)
			wanderTime = 0;
		
		if (wanderTime <= 0)
		{
			thrustVariation = UnityEngine.Random.Range(0.1f, 1f);
			wanderTime = UnityEngine.Random.Range(0f, wanderPeriod);
			wanderDuration = wanderTime;
			SetNewWanderPoint(wanderRange);
		}
		Vector3 wanderVec = wanderTargetPos - pos;
		float distanceToWanderTarget = CheckDistance(wanderTargetPos);
		return Arrive(wanderTargetPos, arriveRadius);//arrive to the wander point
	}

	/// <summary>
	/// Wallss the avoidance.
	/// All the boids will be subject to avoid an obstacle when they touch objects that has a special layer
	/// </summary>
	/// <returns>Returns the total force.</returns>
	/// <param name="_wallAvoidanceRadius">Wall avoidance radius.</param>
	/// <param name="obstacleLayer">Obstacle layer.</param>
	public virtual Vector3 WallAvoidance(float _wallAvoidanceRadius, int obstacleLayer)
	{
		Vector3[] rays = new Vector3[5];
		float castDist = _wallAvoidanceRadius;

		Vector3 startPos = boidTransform.position + new Vector3(0, sensorHeight, 0);
		rays[0] = boidTransform.TransformDirection(new Vector3(0, 0.0f, castDist));

		Vector3 fwd = boidTransform.TransformDirection(new Vector3(0, 0, 1000));
		rays[1] = boidTransform.TransformDirection(new Vector3(-castDist * 0.4f, 0, castDist * 0.5f));
		rays[2] = boidTransform.TransformDirection(new Vector3(castDist * 0.4f, 0, castDist * 0.5f));
		rays[3] = new Vector3(0, -castDist, 0);
		rays[4] = boidTransform.TransformDirection(new Vector3(0, castDist, castDist / 2));

		Vector3 normal = Vector3.zero;
		int closestRay = 0;
		Vector3 reflect = Vector3.zero;
		int hitCount = 0;
		for (int i = 0; i < 3; i++) {
			RaycastHit hit = new RaycastHit();

			int layerMask2 = 1 << obstacleLayer;
			if (Physics.Raycast(startPos, rays[i], out hit, castDist, layerMask2)) {
				normal = (hit.point - startPos).normalized;
				// The int cast truncates the hit distance, so the weight falls in whole-unit
				// steps. With castDist 4 and a hit at 2.7 the weight is (1 - 2/4) = 0.5.
				closestRay = (int)(hit.point - startPos).magnitude;
				reflect += (Vector3.Reflect(normal, hit.normal) * (1 - closestRay / castDist) * 1000);

				if (debugDraw) {
					Debug.DrawLine(startPos, hit.point, Color.yellow);
				}
				hitCount++;

				if (debugDraw)
					Debug.DrawLine(hit.point, hit.point + reflect.normalized * castDist, Color.magenta);

			} else {
				if (debugDraw)
					Debug.DrawLine(startPos, startPos + rays[i], Color.yellow);

			}
		}

		if (hitCount == 3) {
			reflect = boidTransform.TransformDirection(new Vector3(0, 0, -100));//teleport boid towards reverse direction
		}

		return reflect.normalized;//make sure that its normalized
	}

	/// <summary>
	/// Seperation the specified seperationRadius.
	/// This behaviour make boid flying close to each other but does not collide
	/// </summary>
	/// <param name="seperationRadius">Seperation radius.</param>
	public virtual Vector3 Seperation(float seperationRadius)
	{
		Vector3 seperVec = closestBoidPosition - pos;
		float distance = seperVec.magnitude;

		// Returns a unit vector toward the closest boid, inside the radius only; zero outside or
		// when positions match. The distance factor is lost when normalising.
		if (distance < seperationRadius && distance > 0) {
			if (debugDraw)
				Debug.DrawLine(pos, closestBoidPosition, Color.red);
			return Vector3.Normalize(seperVec * (1 - distance / seperationRadius));
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Align to average direction of others.
	/// </summary>
	/// <param name="meanVelocity">Mean velocity of the closest 4 boids</param>
	public virtual Vector3 Alignment(Vector3 meanVelocity)
	{
		return meanVelocity.normalized;
	}

	public virtual Vector3 Cohesion(Vector3 boidsCenter, float centerCohesionRadius)
	{
		if (debugDraw)
			Debug.DrawLine(boidsCenter, pos);
		Vector3 vecToBoidCenter = boidsCenter - pos;//calculating direction from boid to neighboor center
		float boidToCenterMag = vecToBoidCenter.magnitude;//distance will be used to skip close and far boids
		// Pulls only when the flock centre lies between centerCohesionRadius and visionDistance,
		// so boids already near the centre or outside their vision are left alone.
		if (boidToCenterMag > centerCohesionRadius && boidToCenterMag < visionDistance)//exclude the boids that are in to close points
			return Seek(boidsCenter);
		return Vector3.zero;

	}

	/// <summary>
	/// Make a boid go towards its own nest position for sake of nesting
	/// </summary>
	/// <param name="_arriveRadius">Arrive radius.</param>
	public virtual Vector3 GoNest(float _arriveRadius)
	{
		return Arrive(closestNestPosition, _arriveRadius);
	}

	/// <summary>
	/// Boid will rest for a certain amount of time before flying again
	/// </summary>
	/// <param name="range">Range.</param>
	/// <param restPeriod="_arriveRadius">Arrive radius.</param>
	/// <param name="restPeriod">Rest period.</param>
	/// <param name="_newWanderTargetWhenArrive">If set to <c>true</c> find new randomp position when arrive.</param>
	public virtual Vector3 Rest(float range, float _arriveRadius, float restPeriod, bool _newWanderTargetWhenArrive)
	{
		//if time is out, find a new wander target and remaining wander time
		wanderTime -= Time.fixedDeltaTime;
		if (_newWanderTargetWhenArrive && CheckDistance(wanderTargetPos) < _arriveRadius)
			wanderTime = 0;

		if (wanderTime <= 0)
		{
			thrustVariation = UnityEngine.Random.Range(0.1f, 10f);
			wanderTime = UnityEngine.Random.Range(0f, restPeriod);
			wanderDuration = wanderTime;

			Vector3 randomPos = pos + UnityEngine.Random.insideUnitSphere * range;
			RaycastHit hit;

			if (Physics.Raycast(randomPos, -Vector3.up, out hit, 100, 1 << LayerMask.NameToLayer("Ground")))
				randomPos.y = hit.point.y;
			else {
				/*if there is not a terrain object in the surroundings set randompos*/

				randomPos.y = GetTerrainHeightAtPoint(randomPos);
			}
			wanderTargetPos = randomPos;
		}

		Vector3 wanderVec = wanderTargetPos - pos;
		float distanceToWanderTarget = CheckDistance(wanderTargetPos);
		return Arrive(wanderTargetPos, _arriveRadius);//arrive to the wander point
	}

	/// <summary>
	/// Random points needed for a path to follow
	/// </summary>
	/// <returns>The point.</returns>
	/// <param name="center">Center.</param>
	/// <param name="range">Range.</param>
	public virtual Vector3 RandomPoint(Vector3 center, float range)
	{
		for (var i = 0; i < 30; i++)
		{
			float maxDistance = 15f;
			Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range; 
			UnityEngine.AI.NavMeshHit hit = new UnityEngine.AI.NavMeshHit();
			int layerMask = 1 << UnityEngine.AI.NavMesh.GetAreaFromName (navMeshAreaName); //range of area to be raycasted
			if (UnityEngine.AI.NavMesh.SamplePosition(randomPoint, out hit, maxDistance, layerMask))
			{
				return hit.position;    
			}
		}

		return outOfNavPathPoint;
	}

	/// <summary>
	/// While stuck, returns the backward direction for stuckResetTime seconds, then clears the
	/// flag; CollisionAvoidance sets the flag on every hit.
	/// </summary>
	public virtual Vector3 AvoidStuck()
	{
		if (isStucked) {
			stuckTimer -= Time.fixedDeltaTime;
			if (stuckTimer < 0) {
				stuckTimer = stuckResetTime;
				isStucked = false;
			}
			Debug.DrawRay(pos, vel, new Color(0.3f, 0.8f, 0.4f), 0.02f);
			return -boidTransform.forward;
		} else
			return Vector3.zero;
	}

	/// <summary>
	/// This method provides fast calculation to direct boids to travel between two points
	/// </summary>
	/// <returns>The target point on the path.</returns>
	/// <param name="futurePos">Future position.</param>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	public virtual Vector3 CalculateTargetPointOnThePath(Vector3 futurePos, Vector3 p1, Vector3 p2)
	{
		Vector3 p1p2 = p2 - p1;
		Vector3 p1pos = futurePos - p1;
		p1p2.Normalize();

		// p1p2 is a unit vector, so the dot product is the distance from p1 to the projected point.
		float p1_to_tn_distance = Vector3.Dot(p1pos, p1p2);

		Vector3 tn = p1 + (p1p2 * p1_to_tn_distance);

		if (!(p1_to_tn_distance <= 0) && !((futurePos - tn).sqrMagnitude <= 2f)) {
			return (p1 + (p1p2 * (p1_to_tn_distance + 0.5f)));
		}
		return p2;
	}

	public virtual void brake()
	{
		mainRigidBody.AddForce(-mainRigidBody.velocity);
	}

	public virtual Vector3 PlacePointOnTerrain(Vector3 positionToBePlaced)
	{
		if (Terrain.activeTerrain == null)
			return positionToBePlaced;
		else {
			positionToBePlaced.y = Terrain.activeTerrain.SampleHeight(positionToBePlaced) + Terrain.activeTerrain.GetPosition().y;

			return positionToBePlaced;
		}
	}

	public virtual float GetTerrainHeightAtPoint(Vector3 point)
	{
		if (Terrain.activeTerrain == null) {
			Debug.Log("Could not find an active terrain!");
			return 0;
		} else
			return Terrain.activeTerrain.SampleHeight(point) + Terrain.activeTerrain.GetPosition().y;
	}

	/// <summary>
	/// This method will be called if a boid have a target to move to.
	/// It will either use NavMesh Path algorithm or A* path finding algorithm.
	/// </summary>
	/// <returns>The follow.</returns>
	/// <param name="_targetPos">_target position.</param>
	/// <param name="_arriveRadius">_arrive radius.</param>
	/// <param name="_mentalState">_mental state.</param>
	public virtual Vector3 PathFollow(Vector3 _targetPos, float _arriveRadius, MentalState _mentalState)//boolean if it is given from outside as target state means that boid have planned to move somewhere
	{
		if (_mentalState == MentalState.flocking) {
			_targetPos = RandomPoint(_targetPos, 5);
		}
		Vector3 predeictedPos = pos + boidTransform.forward * (boidTransform.localScale.z / 2 + 0.2f);

		// True when mentalTimer has just passed a multiple of 0.5 within one fixed step, so the
		// path is replanned about twice a second, not every step.
		if (mentalTimer % 0.5f <= Time.fixedDeltaTime) {
			if (!useAstar) {
				_targetPos = PlacePointOnTerrain(_targetPos);
				// The area index is masked to 0..31 so the shift stays a valid single bit. navPath
				// is made in BoidSystem.AddBoid.
				UnityEngine.AI.NavMesh.CalculatePath(pos, _targetPos, 1 << (UnityEngine.AI.NavMesh.GetAreaFromName(navMeshAreaName) & 31), navPath);
				aStarPath = new UnityScript.Lang.Array(navPath.corners);
			}

			pathCurrentPointNo = 1;
		}

		float maxVariationDistance = 0.2f;//this distance will be reduced until it is equal to arrive radius of all boids
		if (aStarPath == null || aStarPath.length < 2)
			return Vector3.zero;

		if (aStarPath.length == 2)
			maxVariationDistance = _arriveRadius;

		float distanceToPath = 1000000;
		for (int i = 1; i < aStarPath.length; i++) {
			if (debugDraw)
				Debug.DrawLine((Vector3)aStarPath[i - 1], (Vector3)aStarPath[i], Color.magenta);
		}
		pathForce = Arrive((Vector3)aStarPath[pathCurrentPointNo], maxVariationDistance);
		mainTargetPosition = (Vector3)aStarPath[pathCurrentPointNo];
		mainTargetExists = true;

		float distanceToTargetPoint = CheckDistance((Vector3)aStarPath[pathCurrentPointNo]);
		if (distanceToTargetPoint < maxVariationDistance) {
			pathCurrentPointNo += pathDirection;
			if (pathCurrentPointNo >= aStarPath.length)
				pathCurrentPointNo = 0;
			if (pathCurrentPointNo < 0)
				pathCurrentPointNo = aStarPath.length - 1;
		}

		return pathForce;
	}

	/// <summary>
	/// Square Distance between two specified vectors
	/// </summary>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	public virtual float SqrDistance2D(Vector3 start, Vector3 end)
	{
		Vector3 vec = end - start;
		return vec.x * vec.x + vec.z * vec.z;
	}

	public virtual float DotProduct(Vector3 v1, Vector3 v2)
	{
		Vector3 _v1 = v1.normalized;
		Vector3 _v2 = v2.normalized;
		return _v1.x * _v2.x + _v1.y * _v2.y + _v1.z * _v2.z;
	}

	public virtual float DotProduct2D(Vector3 v1, Vector3 v2)
	{
		Vector3 _v1 = v1.normalized;
		Vector3 _v2 = v2.normalized;
		return _v1.x * _v2.x + _v1.z * _v2.z;
	}

	public virtual Vector3 CollisionAvoidance(Vector3 oldVel)
	{
		RaycastHit hit = new RaycastHit();
		Vector3 newVel = Vector3.zero;

		Vector3 centerPos = boidTransform.GetComponent<Collider>().bounds.center;
		float safetyScale = 0.2f;

		float baseLength = (length * (0.5f + safetyScale) + 0.2f);

		// Look-ahead grows with current speed: length 1, radius 2, at full speed gives 0.9 + 2 =
		// 2.9. currentMaxSpeed 0, as while resting, divides by zero.
		float maxDistanceToFront =  baseLength + wallAvoidanceRadius * (realVelocity.magnitude / currentMaxSpeed);
		float sideDistance = sideLength - safetyScale / 2;
		float dot = 0;
		float whichWayToGo = 1f;
		Vector3 hitNormal = Vector3.zero;
		int layerMask = 1 << LayerMask.NameToLayer("BoundaryCube");
		layerMask = ~layerMask;
		collisionAlert = false;

		if (debugDraw) {
			Debug.DrawRay(centerPos + (boidTransform.TransformPoint(Vector3.right) - pos).normalized * (sideDistance), boidTransform.forward * (maxDistanceToFront), Color.blue, 0.02f);
			Debug.DrawRay(centerPos, boidTransform.forward * (maxDistanceToFront), Color.blue, 0.02f);
			Debug.DrawRay(centerPos + (boidTransform.TransformPoint(-Vector3.right) - pos).normalized * (sideDistance), boidTransform.forward * (maxDistanceToFront), Color.blue, 0.02f);
		}

		for (int i = 0; i < 3; i++) {//right, center, left ray collision cast
			// i = 0, 1, 2 offsets the origin by sideDistance, 0 and -sideDistance along the right
			// axis.
			if (Physics.Raycast(centerPos + (boidTransform.TransformPoint(Vector3.right) - pos).normalized * (sideDistance - i * sideDistance), boidTransform.forward, out hit, maxDistanceToFront, layerMask)) {
				if (Terrain.activeTerrain != null && hit.collider.CompareTag("Ground"))
					if (hit.point.y - GetTerrainHeightAtPoint(hit.point) < 0.2f)//if we are not flying above ground and raycast didnt hit a ground object
						continue;
				float angleBetween = Vector3.Angle(new Vector2(boidTransform.forward.x, boidTransform.forward.z), new Vector2(hit.normal.x, hit.normal.z));
				if (hit.transform == boidTransform || angleBetween < 10 || angleBetween > 170)
					continue;
				
				Vector3 rayStart = centerPos + (boidTransform.TransformPoint(Vector3.right) - pos).normalized * (sideDistance - i * sideDistance);
				Vector3 rayDir = (boidTransform.TransformPoint(Vector3.right) - pos).normalized * (sideDistance - i * sideDistance);

				dot = DotProduct2D(rayDir, hit.normal);
				hitNormal = hit.normal;
				if (dot > 0)
					hitNormal = -hit.normal;

				// The weight falls from 0.9 to 0.1 as the hit moves out across the look-ahead zone
				// beyond baseLength, so the clamp keeps some avoidance even at the edges.
				whichWayToGo = Mathf.Clamp(((hit.point - rayStart).magnitude - baseLength) / (maxDistanceToFront - baseLength), 0.1f, 0.9f);
				break;
			}
		}
			
		if (hitNormal == Vector3.zero)
			return oldVel;
		
		collisionAlert = true;
		newVel = (vel.normalized + hitNormal) / 2;

		float noiseFactor = 0.5f;

		float noiseXFactor = 0;
		noiseTimer = Time.time * 0.2f;
		float noiseX = (Mathf.PerlinNoise(noiseTimer, 0) - 0.5f) * noiseFactor;
		float noiseZ = (Mathf.PerlinNoise(0, noiseTimer) - 0.5f) * noiseFactor;

		newVel.x += noiseX;
		newVel.y += noiseX;
		newVel.z += noiseZ;

		if (animalType == AnimalType.walking)
			newVel.y = 0;


		dot = DotProduct(newVel, oldVel);

		isStucked = true;

		if (debugDraw) {
			Debug.DrawLine(pos + new Vector3(0, 0.1f, 0), hit.point, Color.cyan);
			Debug.DrawRay(pos + new Vector3(0, 0.1f, 0), newVel * currentMaxSpeed, Color.yellow);
		}

		return newVel * whichWayToGo * currentMaxSpeed;
	}

	/// <summary>
	/// Four angled forward rays checked in order: two at the reset spread, then two at the widening
	/// spread. The first hit near terrain level chooses a turn to the opposite side. Repeated hits
	/// on the same object widen the spread by 0.1 per step up to 2 and lower turnSpeed. The turn is
	/// used only when it differs enough from the current heading.
	/// </summary>
	public virtual Vector3 betterCollisionAvoidance(Vector3 oldVel)
	{
		RaycastHit hit = new RaycastHit();
		int layerMask = 1 << LayerMask.NameToLayer("BoundaryCube");
		layerMask = ~layerMask;

		bool noCollision = true;

		collisionAlert = false;
		if (debugDraw) {
			Debug.DrawRay(pos + centerPoint, (boidTransform.forward + boidTransform.right * avoidResetValue).normalized * wallAvoidanceRadius, Color.blue);
			Debug.DrawRay(pos + centerPoint, (boidTransform.forward + boidTransform.right * avoidValue * 2.5f).normalized * wallAvoidanceRadius, Color.blue);
			Debug.DrawRay(pos + centerPoint, (boidTransform.forward + boidTransform.right * -avoidResetValue).normalized * wallAvoidanceRadius, Color.blue);
			Debug.DrawRay(pos + centerPoint, (boidTransform.forward + boidTransform.right * -avoidValue * 2.5f).normalized * wallAvoidanceRadius, Color.blue);
		}
		Vector3 newVel = Vector3.zero;
		bool collisionDetected = false;
		if (Physics.Raycast(pos + centerPoint, (boidTransform.forward + boidTransform.right * avoidResetValue).normalized, out hit, wallAvoidanceRadius, layerMask)) {
			// A hit counts only with an active terrain and only when it lies within 0.2 of the
			// terrain surface, so without terrain this method never reports a collision.
			if (Terrain.activeTerrain != null)
				if (hit.point.y - GetTerrainHeightAtPoint(hit.point) < 0.2f) {//if we are not flying above ground and raycast didnt hit a ground object
					collisionDetected = true;
					noCollision = false;
					avoidValue = avoidResetValue;
					turnSpeed = 0.3f;
					// Sideways weight is |1.1 - 2/avoidResetValue|; at 0.15 that is about 12.2, so
					// the new heading is mostly sideways. avoidResetValue 0 divides by zero.
					newVel = (boidTransform.forward + boidTransform.right * -Mathf.Abs(1.1f - 2 / avoidResetValue)).normalized * currentMaxSpeed;
					if (debugDraw)
						Debug.DrawLine(pos + centerPoint, hit.point, Color.cyan);
				}
		}

		if (noCollision) {
			if (Physics.Raycast(pos + centerPoint, (boidTransform.forward + boidTransform.right * -avoidResetValue).normalized, out hit, wallAvoidanceRadius, layerMask)) {
				if (Terrain.activeTerrain != null)
					if (hit.point.y - GetTerrainHeightAtPoint(hit.point) < 0.2f) {//if we are not flying above ground and raycast didnt hit a ground object
						collisionDetected = true;
						noCollision = false;
						avoidValue = avoidResetValue;
						turnSpeed = 0.3f;
						newVel = (boidTransform.forward + boidTransform.right * Mathf.Abs(1.1f - 2 / avoidResetValue)).normalized * currentMaxSpeed;
						if (debugDraw)
							Debug.DrawLine(pos + centerPoint, hit.point, Color.cyan);
					}
			}
		}

		if (noCollision) {
			if (Physics.Raycast(pos + centerPoint, (boidTransform.forward + boidTransform.right * avoidValue * 2.5f).normalized, out hit, wallAvoidanceRadius, layerMask)) {
				if (Terrain.activeTerrain != null)
					if (hit.point.y - GetTerrainHeightAtPoint(hit.point) < 0.2f) {//if we are not flying above ground and raycast didnt hit a ground object
						collisionDetected = true;
						noCollision = false;
						newVel = (boidTransform.forward + boidTransform.right * -Mathf.Abs(1.1f - 2 / avoidValue)).normalized * currentMaxSpeed;
						if (debugDraw)
							Debug.DrawLine(pos + centerPoint, hit.point, Color.cyan);
					}
			}
		}
		if (noCollision) {
			if (Physics.Raycast(pos + centerPoint, (boidTransform.forward + boidTransform.right * -avoidValue * 2.5f).normalized, out hit, wallAvoidanceRadius, layerMask)) {
				if (Terrain.activeTerrain != null)
					if (hit.point.y - GetTerrainHeightAtPoint(hit.point) < 0.2f) {//if we are not flying above ground and raycast didnt hit a ground object
						collisionDetected = true;
						noCollision = false;
						newVel = (boidTransform.forward + boidTransform.right * Mathf.Abs(1.1f - 2 / avoidValue)).normalized * currentMaxSpeed;
						if (debugDraw)
							Debug.DrawLine(pos + centerPoint, hit.point, Color.cyan);
					}
			}
		}
		
		// hit holds the last ray cast, which may not be the one that set collisionDetected, so the
		// same-object test compares against that last hit.
		if (collisionDetected && (prevCollidedTransform == hit.transform || prevCollidedTransform == null)) {
			if (prevCollidedTransform == null)
				prevCollidedTransform = hit.transform;
			avoidValue += 0.1f;
			turnSpeed -= 0.01f;
		} else {
			prevCollidedTransform = null;
			avoidValue = avoidResetValue;
			turnSpeed = 0.3f;
		}

		avoidValue = Mathf.Clamp(avoidValue, avoidResetValue, 2);
		if (avoidValue == 2)
			turnSpeed = Mathf.Clamp(turnSpeed, 0.26f, 0.3f);
		if (newVel != Vector3.zero) {
			float dot = 0;
			dot = DotProduct2D(oldVel, newVel);
			// Returns the avoidance direction only when it differs from the wanted one by more
			// than about 45 degrees (cosine 0.7); smaller corrections keep oldVel.
			if (dot < 0.7f) {
				float minForce = animalType != AnimalType.flying ? 0.3f : 0.5f;

				float collisionForceMagnitude = Mathf.Clamp(((hit.point - (pos + centerPoint)).magnitude - length) / (wallAvoidanceRadius - length), minForce, 0.9f);
				if (debugDraw)
					Debug.DrawRay(pos + centerPoint, newVel.normalized * collisionForceMagnitude * currentMaxSpeed, Color.red);

				collisionAlert = true;
				return newVel.normalized;
			}
		}

		return oldVel;
	}
}
