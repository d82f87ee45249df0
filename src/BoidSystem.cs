/*
 * Runs one species of boids inside a box-shaped world. Init gathers the GameObjects tagged selfTag
 * into BoidType records and copies the species settings into each, with a random per-boid
 * variation. Four repeating calls every 0.1 s refresh the target and predator lists and each
 * boid's nearest target, predator and flock neighbour data. Each FixedUpdate then lets Decision
 * pick a boid's mental state and DoSteer turn that state into a steering vector before the boid
 * moves. Update handles hunger, births, ageing and death, and dead boids leave the shared `boid`
 * list after a decomposition delay.
 */
using System;
using System.Collections;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class BoidSystem : MonoBehaviour
{
	public string selfTag;

	public string speciesName;

	public string autonameSuffix;

	public int obstacleLayer = 8;

	/// <summary>
	/// Number of leading entries of predatorTags that AddPredators reads; it must not exceed
	/// predatorTags.Length.
	/// </summary>
	public int predatorTypeCount;

	public string[] predatorTags = new string[0];

	/// <summary>
	/// Index into this array becomes a target's priority in AddTargets, so entry 0 is the highest
	/// priority.
	/// </summary>
	public string[] targetTag = new string[0];

	/// <summary>
	/// Number of leading entries of targetTag that AddTargets reads; it must not exceed
	/// targetTag.Length.
	/// </summary>
	public int targetCount;

	public string nestTag;

	public bool touchAgresive;

	public PathHolder pathHolder;

	/// <summary>
	/// Its Collider's bounds become worldBounds in Init, so it needs a Collider; its position is
	/// also the spawn centre when spawnPoints is empty.
	/// </summary>
	public Transform boundaryCube;

	public AnimalType animalType = AnimalType.walking;

	/// <summary>
	/// Shared list of every boid record, rebuilt by Init, grown by AddBoid and shrunk by RemoveBoid
	/// and Clear.
	/// </summary>
	public System.Collections.Generic.List<BoidType> boid;

	public string headBoneName = string.Empty;

	public string pelvisBoneName = string.Empty;

	/// <summary>
	/// Scratch result of CalcMeanVelocity and CalculateFlockBehavior; the flocking steer reads the
	/// per-boid meanVelocity instead.
	/// </summary>
	private Vector3 meanVelocity;

	private int boidCount;

	/// <summary>
	/// Each boid's simulated mass is this times 1 + variation, while a Rigidbody added by AddBoid
	/// gets this value unscaled.
	/// </summary>
	public float boidMass = 0.5f;

	/// <summary>
	/// Each boid's variation is drawn uniformly from -sizeVariation to sizeVariation and scales its
	/// size, speeds, mass and vision.
	/// </summary>
	public float sizeVariation;

	public int behaviorSelectionModel = 1;

	/// <summary>
	/// Only the first predatorCount entries are current; slots beyond it may keep transforms from
	/// an earlier refresh.
	/// </summary>
	private Transform[] predatorTransform;

	private Transform[] preyTransform;

	public Vector3 nestPoint;

	private bool nestPointDefined;

	public bool nestSystem;

	/// <summary>
	/// Filled by AddNests and searched by FindClosest when a boid is nesting.
	/// </summary>
	public Transform[] nestTransform;

	public bool alignNestRotation;

	public bool collisionDetection;

	public bool useMultipleRays;

	public float wallAvoidanceForce;

	public bool wallAvoidanceSystem;

	public float wallAvoidanceRadius;

	/// <summary>
	/// Distance at which path waypoints count as reached; also passed to the wander, rest, flirt
	/// and nest arrival steers.
	/// </summary>
	public float arriveRadius = 5f;

	public float centerCohesionWeight;

	public float centerCohesionRadius = 30f;

	public float seperationWeight;

	public float seperationRadius = 5f;

	public bool fleeSystem;

	/// <summary>
	/// Predators farther than this are ignored, and it is the radius handed to the boid's Flee
	/// steer.
	/// </summary>
	public float fleeRadius = 50f;

	public bool flirtSystem;

	private int predatorCount;

	public bool targetSystem;

	public float targetRadius = 5f;

	/// <summary>
	/// TargetObject entries, cleared and rebuilt by AddTargets every 0.1 s.
	/// </summary>
	private Array target = new Array();

	public bool pathSystem;

	public float externalForceWeight;

	/// <summary>
	/// Each durationRange vector holds a minimum in x and a maximum in y, in seconds, from which
	/// SetMentalTime draws a state's duration.
	/// </summary>
	public Vector2 durationRangeGoTarget = new Vector2(1f, 2f);

	public Vector2 durationRangeWander = new Vector2(1f, 2f);

	public Vector2 durationRangePathFollow = new Vector2(1f, 2f);

	public Vector2 durationRangeFlock = new Vector2(1f, 2f);

	public Vector2 durationRangeRest = new Vector2(1f, 2f);

	public Vector2 durationRangeGoNest = new Vector2(1f, 2f);

	public Vector2 durationRangeGoFlirt = new Vector2(1f, 2f);

	public bool wanderSystem;

	public float wanderRadius = 20f;

	public float wanderPeriod = 5f;

	public bool newWanderTargetWhenArrive;

	/// <summary>
	/// NextMentalState falls back to resting when no other state is enabled, even if this is off.
	/// </summary>
	public bool restSystem = true;

	public float restRadius = 10f;

	public float restPeriod = 5f;

	public bool newRestTargetWhenArrive;

	public bool flockingSystem;

	public float alignmentWeight;

	public float alignmentRadius = 15f;

	public float bankingAmount = 0.1f;

	public float movementSpeedThreshold = 0.1f;

	public float targetSpeed = 0.75f;

	public float fleeSpeed = 1f;

	public float walkSpeed = 0.5f;

	public float sneakSpeed = 0.25f;

	public float minFlyingSpeed = 0.05f;

	public float groundOffset = 0.1f;

	public float sensorHeight;

	public float turnSpeed = 0.3f;

	public float turnSpeedZ = 0.3f;

	public float accelaration = 0.1f;

	public float vecSmoothMaxRadiansDelta = 0.1f;

	public float vecSmoothMaxMagnitudeDelta = 0.1f;

	public float movementSmooth = 1f;

	public bool boidRotationEnabled = true;

	public float forceMultiplier = 1f;

	public bool debugDraw;

	public bool initOk;

	public int maxForce = 1;

	public float boidFriction = 0.9f;

	/// <summary>
	/// Added unscaled to every living boid's acceleration each FixedUpdate, after the steering
	/// vector.
	/// </summary>
	public Vector3 externalForce;

	public float targetLove = 0.99f;

	public MovementType movementType = MovementType.characterController;

	/// <summary>
	/// Seconds of fixed time between PathProsess calls when useNavMesh is on.
	/// </summary>
	public float pathFindUpdateDuration = 0.05f;

	public float pathFindUpdateTime;

	public bool force2D;

	public float gravity;

	/// <summary>
	/// Rebuilt on each NextMentalState call; its order matches the enabled-state flags built there.
	/// </summary>
	public MentalState[] mentalArray;

	/// <summary>
	/// When set, a visible priority-0 target makes AddTargets skip the other tags and makes
	/// Decision switch the boid to targeting.
	/// </summary>
	public bool priorTargetTrigger;

	public float rotationOffset;

	/// <summary>
	/// Targets beyond this distance are ignored, and it is the base of each boid's visionDistance.
	/// </summary>
	public float visualRange = 1000f;

	public bool groundNormalAlign;

	public Bounds worldBounds;

	public float flirtFleeRadius = 10f;

	public bool turnWithVelocity;

	public bool immobilize;

	public float randomAmount;

	public float randomFrequency;

	/// <summary>
	/// worldBounds shrunk by groundOffset at top and bottom; WaterLevelCheck keeps boids inside it.
	/// </summary>
	public Bounds waterVolumeBounds;

	/// <summary>
	/// Number of prefab copies InstantiateBoid creates when Init runs.
	/// </summary>
	public int instanceCount;

	public int instanceSpawnRadius;

	public float minLifeTime = 10f;

	public float maxLifeTime = 30f;

	public bool mortal = true;

	public bool birthSystem;

	public float birthTimeMin;

	public float birthTimeMax;

	public bool hungerSystem;

	public float starvationTimeMin;

	public float starvationTimeMax;

	public int maxBoidCount = 100;

	public GameObject[] boidGameObjects;

	public int livingBoidCount;

	public float meanHunger;

	public float decomposeTime = 20f;

	/// <summary>
	/// Next id handed out by AddBoid; it only grows, so ids are not reused after a boid dies.
	/// </summary>
	public int unuiqeID;

	/// <summary>
	/// When empty, births and spawned instances start around boundaryCube instead.
	/// </summary>
	public Transform[] spawnPoints;

	public bool sizeWithLifeSystem;

	public float lifeSizeMin = 0.1f;

	public float lifeSizeMax = 1f;

	/// <summary>
	/// Gate for Update and FixedUpdate; Start calls Init only when this is already set.
	/// </summary>
	public bool active;

	/// <summary>
	/// Filled in Start and read by CreateNewName, so boids can only be added after Start has run.
	/// </summary>
	public Array syllables;

	public bool useNavMesh;

	public Texture2D image;

	/// <summary>
	/// Only pauses Update and FixedUpdate; the repeating refresh calls started by Init keep
	/// running.
	/// </summary>
	public virtual void Stop()
	{
		active = false;
	}

	/// <summary>
	/// Init rebuilds the boid list from tagged objects, so calling Play again re-adds every tagged
	/// boid as a fresh record.
	/// </summary>
	public virtual void Play()
	{
		active = true;
		Init();
	}

	/// <summary>
	/// Destroys each boid's GameObject and empties the list; the repeating refresh calls are not
	/// cancelled.
	/// </summary>
	public virtual void Clear()
	{
		active = false;
		if (boid == null)
		{
			return;
		}
		foreach (BoidType current in boid)
		{
			if (current != null && current.boidTransform)
			{
				UnityEngine.Object.Destroy(current.boidTransform.gameObject);
			}
		}
		boid.Clear();
	}

	/// <summary>
	/// Starts each boid at the waypoint nearest to it; if FindClosestPathPoint finds none, the boid
	/// keeps its previous point number.
	/// </summary>
	public virtual void InitPath()
	{
		foreach (BoidType current in boid)
		{
			FindClosestPathPoint(current);
			current.pathCurrentPointNo = current.pathClosestPointNo;
		}
	}

	/// <summary>
	/// Copies species settings into one boid, scaling several by its variation; with variation 0.2
	/// and defaults, mass becomes 0.5 + 0.1 = 0.6, targetSpeed 0.75 * 0.9 = 0.675, walkSpeed 0.5 *
	/// 1.1 = 0.55 and visionDistance (int)(1000 * 1.2) = 1200.
	/// </summary>
	public virtual void UpdateParameters(BoidType _boid)
	{
		_boid.forceSimulationto2D = force2D;
		_boid.gravity = gravity;
		_boid.useNavMesh = useNavMesh;
		_boid.mass = boidMass + boidMass * _boid.variation;
		_boid.targetSpeed = targetSpeed * (1f - _boid.variation / 2f);
		_boid.walkSpeed = walkSpeed * (1f + _boid.variation / 2f);
		_boid.fleeSpeed = fleeSpeed * (1f + _boid.variation / 2f);
		_boid.sneakSpeed = sneakSpeed * (1f - _boid.variation / 2f);
		_boid.movementSpeedThreshold = movementSpeedThreshold;
		_boid.visionDistance = (int)(visualRange * (1f + _boid.variation));
		_boid.minFlyingSpeed = minFlyingSpeed;
		_boid.turnSpeed = turnSpeed * (1f - _boid.variation / 2f);
		_boid.turnSpeedZ = turnSpeedZ;
		_boid.accelaration = accelaration;
		_boid.groundOffset = groundOffset;
		_boid.debugDraw = debugDraw;
		_boid.movementSmooth = movementSmooth * (1f - _boid.variation / 2f);
		_boid.wallAvoidanceRadius = wallAvoidanceRadius;
		_boid.randomFrequency = randomFrequency * (1f - _boid.variation / 2f);
		_boid.randomAmount = randomAmount * (1f - _boid.variation / 2f);
		_boid.collisionDetection = collisionDetection;
		_boid.useMultipleRays = useMultipleRays;
		_boid.movementType = movementType;
		_boid.bankAmount = bankingAmount;
		_boid.alignNestRotation = alignNestRotation;
		_boid.animalType = animalType;
		_boid.noiseTimer = UnityEngine.Random.Range(0f, 100f);
		_boid.rotationOffset = rotationOffset;
		_boid.groundNormalAlign = groundNormalAlign;
		_boid.flirtFleeRadius = flirtFleeRadius;
		_boid.boidRotationEnabled = boidRotationEnabled;
		_boid.turnWithVelocity = turnWithVelocity;
		// Lifetime, starvation time and birth interval are drawn here, so each call gives the boid
		// new random values.
		_boid.lifeTime = UnityEngine.Random.Range(minLifeTime, maxLifeTime);
		_boid.starvationTime = UnityEngine.Random.Range(starvationTimeMin, starvationTimeMax);
		_boid.birthDuration = UnityEngine.Random.Range(birthTimeMin, birthTimeMax);
		_boid.birthTimer = 0f;
		// Hunger starts at 60 to 80 percent of starvationTime, above the 0.5 ratio Update uses, so
		// with hungerSystem on a new boid starts out hungry.
		_boid.hunger = _boid.starvationTime * UnityEngine.Random.Range(0.6f, 0.8f);
		_boid.mortal = mortal;
		_boid.alive = true;
		if (_boid.mainCollider != null)
		{
			_boid.mainCollider.isTrigger = false;
		}
	}

	/// <summary>
	/// Started by Update once a parent's birthTimer passes its birthDuration; a hungry parent or a
	/// full population leaves the timer untouched, so Update starts this again each frame until it
	/// can succeed.
	/// </summary>
	public virtual IEnumerator Birth(BoidType boid)
	{
		if (active && !boid.hungry && livingBoidCount < maxBoidCount)
		{
			Vector3 pos = ((spawnPoints.Length == 0) ? boundaryCube.transform.position : spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].transform.position);
			boid.birthDuration = UnityEngine.Random.Range(birthTimeMin, birthTimeMax);
			boid.birthTimer = 0f;
			// livingBoidCount is raised at once so several births in one frame count against
			// maxBoidCount; Update recounts it from the list each frame, and InstatiateBoidObject
			// counts the child when it adds it, so children placed in the same frame do too.
			livingBoidCount++;
			// Waiting one frame means the new boid is added after Update's loop over the boid list
			// has finished; adding to the list during that enumeration would throw.
			yield return null;
			InstatiateBoidObject(pos + UnityEngine.Random.onUnitSphere * instanceSpawnRadius);
		}
		yield return null;
	}

	/// <summary>
	/// Spawned copies are not added here; Init adds them afterwards only if they carry selfTag,
	/// since it collects boids by tag.
	/// </summary>
	public virtual void InstantiateBoid()
	{
		for (int i = 0; i < instanceCount; i++)
		{
			Vector3 worldPosition = ((spawnPoints.Length != 0) ? spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].transform.position : boundaryCube.transform.position);
			GameObject obj = UnityEngine.Object.Instantiate<GameObject>(boidGameObjects[UnityEngine.Random.Range(0, boidGameObjects.Length)], worldPosition + UnityEngine.Random.onUnitSphere * instanceSpawnRadius, Quaternion.identity);
			obj.SetActive(true);
			obj.transform.parent = transform;
		}
	}

	/// <summary>
	/// Adds the new object to the list directly, unlike InstantiateBoid, and respects maxBoidCount.
	/// </summary>
	public virtual void InstatiateBoidObject(Vector3 pos)
	{
		if (livingBoidCount < maxBoidCount)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(boidGameObjects[UnityEngine.Random.Range(0, boidGameObjects.Length)], pos, Quaternion.identity);
			gameObject.SetActive(true);
			gameObject.transform.parent = transform;
			AddBoid(gameObject);
			livingBoidCount++;
		}
	}

	/// <summary>
	/// Builds a boid record for an existing GameObject, attaches a FishID component linking the
	/// object back to the record and this system, and registers the record.
	/// </summary>
	public virtual void AddBoid(GameObject go)
	{
		BoidType boidType = new BoidType();
		boidType.navPath = new UnityEngine.AI.NavMeshPath();
		boidType.name = CreateNewName() + autonameSuffix;
		boidType.variation = UnityEngine.Random.Range(0f - sizeVariation, sizeVariation);
		boidType.boidTransform = go.transform;
		FishID fishID = go.AddComponent<FishID>();
		fishID.boid = boidType;
		fishID.species = transform.GetComponent<BoidSystem>();
		// The object's scale is multiplied by 1 + variation and the result is stored as
		// defaultScale, which the life-size scaling later multiplies.
		boidType.boidTransform.localScale *= 1f + boidType.variation;
		boidType.defaultScale = boidType.boidTransform.localScale;
		if (sizeWithLifeSystem)
		{
			// lifeTime is only set by UpdateParameters below, so this reads its value before that
			// call; the 0.01 keeps the division defined when lifeTime is zero.
			boidType.boidTransform.localScale = boidType.defaultScale * Mathf.Lerp(lifeSizeMin, lifeSizeMax, boidType.life / (boidType.lifeTime + 0.01f));
		}
		boidType.sensorHeight = sensorHeight * (1f + boidType.variation);
		boidType.pos = go.transform.position;
		boidType.wantedVel = new Vector3(0f, 0f, 0f);
		boidType.mentalState = MentalState.resting;
		boidType.defaultPos = boidType.boidTransform.position;
		boidType.vel = Vector3.zero;
		boidType.mainCollider = boidType.boidTransform.GetComponent<Collider>();
		UpdateParameters(boidType);
		// These three movement types need a Rigidbody and a Collider; the Collider is read without
		// a null check.
		if (movementType == MovementType.rigidbody || movementType == MovementType.pbCharacterController || movementType == MovementType.pbCharacterController2)
		{
			if (boidType.boidTransform.GetComponent<Rigidbody>() == null)
			{
				boidType.boidTransform.gameObject.AddComponent<Rigidbody>();
			}
			boidType.mainRigidBody = boidType.boidTransform.GetComponent<Rigidbody>();
			boidType.boidTransform.GetComponent<Rigidbody>().mass = boidMass;
			boidType.boidTransform.GetComponent<Rigidbody>().drag = 1f;
			boidType.boidTransform.GetComponent<Rigidbody>().angularDrag = 1.5f;
			boidType.mainRigidBody.interpolation = RigidbodyInterpolation.Interpolate;
			boidType.boidTransform.GetComponent<Collider>().isTrigger = false;
			// centerPoint becomes the collider's bounds centre relative to the object; height,
			// sideLength and length are half-extents, so bounds from y 0 to 2 give a centre y of 1
			// and a height of 1.
			boidType.centerPoint.x = (boidType.boidTransform.GetComponent<Collider>().bounds.max.x + boidType.boidTransform.GetComponent<Collider>().bounds.min.x) / 2f;
			boidType.centerPoint.y = (boidType.boidTransform.GetComponent<Collider>().bounds.max.y + boidType.boidTransform.GetComponent<Collider>().bounds.min.y) / 2f;
			boidType.centerPoint.z = (boidType.boidTransform.GetComponent<Collider>().bounds.max.z + boidType.boidTransform.GetComponent<Collider>().bounds.min.z) / 2f;
			boidType.height = boidType.centerPoint.y - boidType.boidTransform.GetComponent<Collider>().bounds.min.y;
			boidType.sideLength = boidType.centerPoint.x - boidType.boidTransform.GetComponent<Collider>().bounds.min.x;
			boidType.length = boidType.centerPoint.z - boidType.boidTransform.GetComponent<Collider>().bounds.min.z;
			boidType.centerPoint -= boidType.boidTransform.position;
		}
		if (movementType == MovementType.characterController)
		{
			boidType.characterController = boidType.boidTransform.gameObject.GetComponent<CharacterController>();
			if (boidType.characterController == null)
			{
				boidType.characterController = boidType.boidTransform.gameObject.AddComponent<CharacterController>();
			}
		}
		// Relies on mainRigidBody set in the Rigidbody branch above, which runs for this type too;
		// only X and Z rotation are frozen so the character can still turn.
		if (movementType == MovementType.pbCharacterController)
		{
			boidType.pbCharacterController = boidType.boidTransform.gameObject.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter2>();
			if (boidType.pbCharacterController == null)
			{
				boidType.pbCharacterController = boidType.boidTransform.gameObject.AddComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter2>();
			}
			boidType.mainRigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
		if (movementType == MovementType.pbCharacterController2)
		{
			boidType.pbCharacterController2 = boidType.boidTransform.gameObject.GetComponent<CController>();
			if (boidType.pbCharacterController2 == null)
			{
				boidType.pbCharacterController2 = boidType.boidTransform.gameObject.AddComponent<CController>();
			}
			boidType.mainRigidBody.constraints = RigidbodyConstraints.FreezeRotation;
		}
		// In pseudo-physics the collider only reports overlaps and does not block movement.
		if (movementType == MovementType.pseudoPhysics && boidType.boidTransform.GetComponent<Collider>() != null)
		{
			boidType.boidTransform.GetComponent<Collider>().isTrigger = true;
		}
		boidType.id = unuiqeID;
		boid.Add(boidType);
		boidCount++;
		unuiqeID++;
	}

	/// <summary>
	/// Joins one or two random syllables (the upper bound of Random.Range is exclusive for ints)
	/// and capitalises the first letter, so "ka" then "mu" gives "Kamu"; repeated entries in
	/// syllables are picked more often.
	/// </summary>
	public virtual string CreateNewName()
	{
		string syllableText = string.Empty;
		int syllableCount = UnityEngine.Random.Range(1, 3);
		for (int i = 0; i < syllableCount; i++)
		{
			syllableText += syllables[UnityEngine.Random.Range(0, syllables.length)];
		}
		string firstLetter = syllableText.Substring(0, 1);
		syllableText = syllableText.Remove(0, 1);
		firstLetter = firstLetter.ToUpper();
		return firstLetter + syllableText;
	}

	public virtual void Init()
	{
		// These four repeat every 0.1 s from the first frame, so neighbour, predator and target
		// data can be up to 0.1 s old during FixedUpdate. Those of an earlier Init are cancelled
		// first, so calling Play again does not repeat them twice.
		CancelInvoke();
		InvokeRepeating("FindClosestPredatorCoroutine", 0f, 0.1f);
		InvokeRepeating("CalculateFlockingCoroutine", 0f, 0.1f);
		InvokeRepeating("FindClosestTargetCoroutine", 0f, 0.1f);
		InvokeRepeating("UpdateTargets", 0f, 0.1f);
		// With worldBounds y from 0 to 10 and groundOffset 0.1, the water volume spans y from 0.1
		// to 9.9; x and z are unchanged.
		worldBounds = boundaryCube.GetComponent<Collider>().bounds;
		waterVolumeBounds = worldBounds;
		waterVolumeBounds.max -= new Vector3(0f, groundOffset, 0f);
		waterVolumeBounds.min += new Vector3(0f, groundOffset, 0f);
		if (instanceCount > 0)
		{
			InstantiateBoid();
		}
		GameObject[] selfObjects = GameObject.FindGameObjectsWithTag(selfTag);
		boidCount = selfObjects.Length;
		// The new list drops any earlier records without destroying their objects.
		boid = new System.Collections.Generic.List<BoidType>();
		// Predators are stored in an array of 150; AddPredators grows it when the tagged predators
		// together exceed that count.
		predatorTransform = new Transform[150];
		foreach (GameObject go in selfObjects)
		{
			AddBoid(go);
		}
		if (pathSystem)
		{
			InitPath();
		}
		if (nestSystem && nestTag != null)
		{
			AddNests();
		}
		initOk = true;
	}

	/// <summary>
	/// Gathers the transforms of all predator tags into one array, growing it when the total
	/// exceeds its length; FindClosestPredatorCoroutine reads only the first predatorCount entries.
	/// </summary>
	public virtual void AddPredators()
	{
		predatorCount = 0;
		for (int i = 0; i < predatorTypeCount; i++)
		{
			GameObject[] predators = GameObject.FindGameObjectsWithTag(predatorTags[i]);
			if (predatorCount + predators.Length > predatorTransform.Length)
				System.Array.Resize(ref predatorTransform, predatorCount + predators.Length);
			int index = predatorCount;
			foreach (GameObject gameObject in predators)
			{
				predatorTransform[index] = gameObject.transform;
				index++;
			}
			predatorCount += predators.Length;
		}
	}

	/// <summary>
	/// Objects with a Renderer are listed only when it is enabled; objects without one are always
	/// listed.
	/// </summary>
	public virtual void AddTargets()
	{
		bool requiredEnabled = true;
		target.Clear();
		for (int i = 0; i < targetCount; i++)
		{
			GameObject[] targets = GameObject.FindGameObjectsWithTag(targetTag[i]);
			foreach (GameObject gameObject in targets)
			{
				var targetObject = new TargetObject
				{
					priority = i,
					_transform = gameObject.transform
				};
				if (gameObject.transform.GetComponent<Renderer>() != null)
				{
					if (gameObject.transform.GetComponent<Renderer>().enabled == requiredEnabled)
					{
						target.Add(targetObject);
					}
				}
				else
				{
					target.Add(targetObject);
				}
			}
			// Once the first tag yields any target, the lower-priority tags are skipped, so only
			// priority-0 targets remain.
			if (priorTargetTrigger && i == 0 && target.length > 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Picks for each boid the nearest visible target inside worldBounds and within visualRange;
	/// priority plays no part in the choice.
	/// </summary>
	public virtual void FindClosestTargetCoroutine()
	{
		foreach (BoidType current in boid)
		{
			float maxDistanceSqr = visualRange * visualRange;
			// The integer cap of 1,000,000 squared also excludes targets 1000 units or more away,
			// whatever visualRange is.
			int closestDistanceSqr = 1000000;
			int defaultPriority = 1000;
			current.closestTargetFound = false;
			int closestPriority = defaultPriority;
			Vector3 closestTargetPosition = default(Vector3);
			Transform closestTargetTransform = null;
			Renderer targetRenderer = null;
			for (int j = 0; j < target.Count; j++)
			{
				bool visible = true;
				TargetObject targetObject = target[j] as TargetObject;
				if (targetObject._transform != null)
				{
					targetRenderer = targetObject._transform.GetComponent<Renderer>();
					if (targetRenderer != null && !targetRenderer.enabled)
					{
						visible = false;
					}
				}
				else
				{
					visible = false;
				}
				if (visible && IsInBorders(targetObject._transform.position))
				{
					float sqrMagnitude = (current.pos - targetObject._transform.position).sqrMagnitude;
					if (!(sqrMagnitude >= maxDistanceSqr) && !(sqrMagnitude >= closestDistanceSqr))
					{
						closestDistanceSqr = (int)sqrMagnitude;
						closestTargetPosition = targetObject._transform.position;
						closestTargetTransform = targetObject._transform;
						closestPriority = targetObject.priority;
						current.closestTargetFound = true;
					}
				}
			}
			// When nothing qualifies, the flag is cleared but the previous target position and
			// transform stay on the boid.
			if (current.closestTargetFound)
			{
				current.closestTargetPosition = closestTargetPosition;
				current.closestTargetTransform = closestTargetTransform;
				current.closestTargetPriority = closestPriority;
			}
		}
	}

	public virtual void AddNests()
	{
		GameObject[] nests = GameObject.FindGameObjectsWithTag(nestTag);
		int nestCount = nests.Length;
		nestTransform = new Transform[nestCount];
		int index = 0;
		foreach (GameObject gameObject in nests)
		{
			nestTransform[index] = gameObject.transform;
			index++;
		}
	}

	/// <summary>
	/// Averages the velocities of other boids strictly inside alignmentRadius into the shared
	/// meanVelocity field; returns false, leaving it zero, when there are none.
	/// </summary>
	public virtual bool CalcMeanVelocity(BoidType _boid)
	{
		meanVelocity = Vector3.zero;
		int neighbourCount = 0;
		foreach (BoidType other in boid)
		{
			if (other != _boid && !((other.pos - _boid.pos).sqrMagnitude >= alignmentRadius * alignmentRadius))
			{
				meanVelocity += other.vel;
				neighbourCount++;
			}
		}
		if (neighbourCount != 0)
		{
			meanVelocity /= neighbourCount;
		}
		return neighbourCount != 0;
	}

	/// <summary>
	/// Averages the positions of other boids strictly inside this boid's visionDistance; returns
	/// false, leaving the centre at zero, when there are none.
	/// </summary>
	public virtual bool FindBoidsCenter(BoidType _boid)
	{
		_boid.neighboorBoidCenter = Vector3.zero;
		int neighbourCount = 0;
		foreach (BoidType other in boid)
		{
			if (other == _boid)
			{
				continue;
			}
			Vector3 offset = _boid.pos - other.pos;
			if (!(offset.sqrMagnitude >= _boid.visionDistance * _boid.visionDistance))
			{
				_boid.neighboorBoidCenter += other.pos;
				neighbourCount++;
			}
		}
		if (neighbourCount != 0)
		{
			_boid.neighboorBoidCenter /= neighbourCount;
		}
		return neighbourCount != 0;
	}

	/// <summary>
	/// Does both averages in one pass, writing the centre to the boid and the mean velocity to the
	/// shared field.
	/// </summary>
	public virtual void CalculateFlockBehavior(BoidType _boid)
	{
		_boid.neighboorBoidCenter = Vector3.zero;
		meanVelocity = Vector3.zero;
		int centerCount = 0;
		int alignmentCount = 0;
		float alignmentRadiusSqr = alignmentRadius * alignmentRadius;
		int visionDistanceSqr = _boid.visionDistance * _boid.visionDistance;
		foreach (BoidType other in boid)
		{
			if (other == _boid)
			{
				continue;
			}
			float sqrMagnitude = (_boid.pos - other.pos).sqrMagnitude;
			if (!(sqrMagnitude >= visionDistanceSqr))
			{
				_boid.neighboorBoidCenter += other.pos;
				centerCount++;
			}
			if (!(sqrMagnitude >= alignmentRadiusSqr))
			{
				meanVelocity += other.vel;
				alignmentCount++;
			}
		}
		if (centerCount != 0)
		{
			_boid.neighboorBoidCenter /= centerCount;
		}
		if (alignmentCount != 0)
		{
			meanVelocity /= alignmentCount;
		}
	}

	/// <summary>
	/// Boids closer than minDistance always count and those beyond maxDistance never do; between
	/// the two, the neighbour must lie inside a cone around my's forward, so cosMaxAngle 0.5 admits
	/// directions within 60 degrees.
	/// </summary>
	public virtual bool IsInNeighborhood(int my, int other, float minDistance, float maxDistance, float cosMaxAngle)
	{
		Vector3 offset = boid[other].pos - boid[my].pos;
		float sqrMagnitude = offset.sqrMagnitude;
		float minDistanceSqr = minDistance * minDistance;
		float maxDistanceSqr = maxDistance * maxDistance;
		bool result;
		if (!(sqrMagnitude >= minDistanceSqr))
		{
			result = true;
		}
		else if (!(sqrMagnitude <= maxDistanceSqr))
		{
			result = false;
		}
		else
		{
			offset /= Mathf.Sqrt(sqrMagnitude);
			Vector3 forward = boid[my].boidTransform.forward;
			float dot = Vector3.Dot(forward, offset);
			result = dot > cosMaxAngle;
		}
		return result;
	}

	/// <summary>
	/// Runs every 0.1 s and compares every pair of boids, so the work grows with the square of the
	/// boid count.
	/// </summary>
	public virtual void CalculateFlockingCoroutine()
	{
		float alignmentRadiusSqr = alignmentRadius * alignmentRadius;
		float seperationRadiusSqr = seperationRadius * seperationRadius;
		foreach (BoidType current in boid)
		{
			int visionDistanceSqr = current.visionDistance * current.visionDistance;
			current.closestNeighboorId = null;
			int seperationCount = 0;
			int closestDistanceSqr = 1000000;
			Vector3 seperation = Vector3.zero;
			Vector3 velocitySum = Vector3.zero;
			Vector3 positionSum = Vector3.zero;
			int centerCount = 0;
			int alignmentCount = 0;
			foreach (BoidType neighbour in boid)
			{
				Vector3 offset = current.pos - neighbour.pos;
				float sqrMagnitude = offset.sqrMagnitude;
				if (neighbour == current)
				{
					continue;
				}
				// A zero distance is nudged to 0.0001 so the strict comparisons below still count
				// a boid sitting exactly on this one; its zero offset normalizes to zero and adds
				// nothing to separation.
				if (sqrMagnitude == 0f)
				{
					sqrMagnitude = 0.0001f;
				}
				if (!(sqrMagnitude >= seperationRadiusSqr))
				{
					// Separation is a sum of unit vectors pointing away from each close neighbour,
					// so three neighbours can give a length up to 3.
					seperation += offset.normalized;
					if (debugDraw)
					{
						Debug.DrawLine(current.pos, neighbour.pos, Color.red);
					}
					seperationCount++;
				}
				// The closest neighbour is only recorded within 1000 units; closestNeighboorId
				// stays null when no other boid is that close.
				if (!(sqrMagnitude >= closestDistanceSqr))
				{
					closestDistanceSqr = (int)sqrMagnitude;
					current.closestNeighboorPosition = neighbour.pos;
					current.closestNeighboorId = neighbour;
				}
				if (!(sqrMagnitude >= visionDistanceSqr))
				{
					positionSum += neighbour.pos;
					centerCount++;
				}
				if (!(sqrMagnitude >= alignmentRadiusSqr))
				{
					velocitySum += neighbour.vel;
					alignmentCount++;
				}
			}
			current.seperationForce = seperation;
			current.neighboorBoidCenter = ((centerCount != 0) ? (positionSum / centerCount) : Vector3.zero);
			current.meanVelocity = ((alignmentCount != 0) ? (velocitySum / alignmentCount) : Vector3.zero);
		}
	}

	/// <summary>
	/// Records the nearest waypoint index within 1000 units; returns false when there is no
	/// pathHolder, no waypoint, or none that close.
	/// </summary>
	public virtual bool FindClosestPathPoint(BoidType _boid)
	{
		if (pathHolder == null)
		{
			return false;
		}
		int closestDistanceSqr = 1000000;
		if (pathHolder.waypoints.Length > 0)
		{
			for (int i = 0; i < pathHolder.waypoints.Length; i++)
			{
				float sqrMagnitude = (_boid.pos - pathHolder.waypoints[i].position).sqrMagnitude;
				if (!(sqrMagnitude >= closestDistanceSqr))
				{
					closestDistanceSqr = (int)sqrMagnitude;
					_boid.pathClosestPointNo = i;
				}
			}
		}
		return closestDistanceSqr < 1000000;
	}

	/// <summary>
	/// Records the nearest predator within fleeRadius and 1000 units, skipping destroyed ones;
	/// without one the flag is cleared and the old position kept.
	/// </summary>
	public virtual void FindClosestPredatorCoroutine()
	{
		foreach (BoidType current in boid)
		{
			int closestDistanceSqr = 1000000;
			Vector3 closestPredatorPosition = default(Vector3);
			current.closestPredatorFound = false;
			for (int i = 0; i < predatorCount; i++)
			{
				if (!(predatorTransform[i] != null))
				{
					continue;
				}
				float sqrMagnitude = (current.pos - predatorTransform[i].position).sqrMagnitude;
				if (!(sqrMagnitude >= closestDistanceSqr) && !(sqrMagnitude >= fleeRadius * fleeRadius))
				{
					closestDistanceSqr = (int)sqrMagnitude;
					closestPredatorPosition = predatorTransform[i].position;
					current.closestPredatorFound = true;
				}
			}
			if (current.closestPredatorFound)
			{
				current.closestPredatorPosition = closestPredatorPosition;
			}
		}
	}

	/// <summary>
	/// closestDistance starts at 1,000,000 and drops below fleeRadius when a predator is found, so
	/// for fleeRadius up to 10,000 the result is true only when one was found.
	/// </summary>
	public virtual bool FindClosestPredator(BoidType _boid)
	{
		int closestDistance = 1000000;
		for (int i = 0; i < predatorCount; i++)
		{
			Vector3 offset = _boid.pos - predatorTransform[i].position;
			float magnitude = offset.magnitude;
			if (!(magnitude >= closestDistance) && !(magnitude >= fleeRadius))
			{
				closestDistance = (int)magnitude;
				_boid.closestPredatorPosition = predatorTransform[i].position;
			}
		}
		return closestDistance < 10000;
	}

	/// <summary>
	/// Orders by ascending priority, then by distance; the distance difference is truncated to int,
	/// so 2.7 against 2.2 gives 0 and counts as equal.
	/// </summary>
	public virtual int TargetSort(TargetObject a, TargetObject b)
	{
		return (a.priority == b.priority) ? (int)(a.distance - b.distance) : (a.priority - b.priority);
	}

	/// <summary>
	/// Flying animals use the landing-point claiming in FindClosestNest; others take the nearest
	/// non-null transform and copy its position and rotation.
	/// </summary>
	public virtual bool FindClosest(BoidType _boid, Transform[] targetTransform)
	{
		if (animalType == AnimalType.flying)
		{
			return FindClosestNest(_boid, targetTransform);
		}
		int closestDistance = 1000000;
		if (targetTransform != null)
		{
			for (int i = 0; i < targetTransform.Length; i++)
			{
				if (!(targetTransform[i] != null))
				{
					continue;
				}
				Vector3 offset = _boid.pos - targetTransform[i].position;
				float magnitude = offset.magnitude;
				if (!(magnitude >= closestDistance))
				{
					closestDistance = (int)magnitude;
					_boid.closestNestPosition = targetTransform[i].position;
					_boid.targetRotation = targetTransform[i].eulerAngles;
				}
			}
		}
		return closestDistance < 1000000;
	}

	/// <summary>
	/// Every transform must carry a LandingPoint. Any point this boid already holds is released
	/// first, so its own point counts as free; the nearest free point is then claimed, leaving the
	/// boid holding at most one.
	/// </summary>
	public virtual bool FindClosestNest(BoidType _boid, Transform[] targetTransform)
	{
		int closestDistance = 1000000;
		LandingPoint closestLandingPoint = null;
		if (targetTransform != null)
		{
			for (int i = 0; i < targetTransform.Length; i++)
			{
				Vector3 offset = _boid.pos - targetTransform[i].position;
				float magnitude = offset.magnitude;
				if (targetTransform[i].GetComponent<LandingPoint>().nestingBird == _boid.boidTransform)
				{
					targetTransform[i].GetComponent<LandingPoint>().nestingBird = null;
				}
				if (!(magnitude >= closestDistance) && targetTransform[i].GetComponent<LandingPoint>().nestingBird == null)
				{
					closestDistance = (int)magnitude;
					_boid.closestNestPosition = targetTransform[i].position;
					_boid.targetRotation = targetTransform[i].eulerAngles;
					closestLandingPoint = targetTransform[i].GetComponent<LandingPoint>();
				}
			}
		}
		if (closestDistance < 1000000)
		{
			closestLandingPoint.nestingBird = _boid.boidTransform;
		}
		return closestDistance < 1000000;
	}

	public virtual void SetBoid2MainTarget(BoidType _boid, Vector3 pos)
	{
		_boid.mainTargetPosition = pos;
		_boid.mainTargetExists = true;
	}

	public virtual void SetBoid2NoTarget(BoidType _boid)
	{
		_boid.mainTargetExists = false;
	}

	/// <summary>
	/// When the boid has left the water volume, it is snapped to the nearest point inside and the
	/// unit direction towards the volume's centre is returned; inside the volume the result is
	/// zero.
	/// </summary>
	public virtual Vector3 WaterLevelCheck(BoidType _boid)
	{
		if (!_boid.boidTransform)
		{
			return default(Vector3);
		}
		bool outside = false;
		Vector3 correction = Vector3.zero;
		float push = 1f;
		Vector3 currentPos = _boid.boidTransform.position;
		Vector3 clampedPos = _boid.boidTransform.position;
		if (!(currentPos.y <= waterVolumeBounds.max.y))
		{
			clampedPos.y = waterVolumeBounds.max.y;
			correction += new Vector3(0f, 0f - push, 0f);
			outside = true;
		}
		if (!(currentPos.y >= waterVolumeBounds.min.y))
		{
			correction += new Vector3(0f, push, 0f);
			outside = true;
			clampedPos.y = waterVolumeBounds.min.y;
		}
		if (!(currentPos.x >= waterVolumeBounds.min.x))
		{
			outside = true;
			correction += new Vector3(push, 0f, 0f);
			clampedPos.x = waterVolumeBounds.min.x;
		}
		if (!(currentPos.x <= waterVolumeBounds.max.x))
		{
			outside = true;
			correction += new Vector3(0f - push, 0f, 0f);
			clampedPos.x = waterVolumeBounds.max.x;
		}
		if (!(currentPos.z >= waterVolumeBounds.min.z))
		{
			outside = true;
			correction += new Vector3(0f, 0f, push);
			clampedPos.z = waterVolumeBounds.min.z;
		}
		if (!(currentPos.z <= waterVolumeBounds.max.z))
		{
			correction += new Vector3(0f, 0f, 0f - push);
			outside = true;
			clampedPos.z = waterVolumeBounds.max.z;
		}
		if (outside)
		{
			correction = waterVolumeBounds.center - _boid.boidTransform.position;
			_boid.boidTransform.position = clampedPos;
			_boid.pos = clampedPos;
			if (debugDraw)
			{
				Debug.DrawLine(_boid.pos, _boid.pos + correction * 1f, Color.red);
			}
		}
		return correction.normalized;
	}

	/// <summary>
	/// Each axis of the destination that lies outside worldBounds is replaced by a point 10 percent
	/// of the offset back from the boid; with the boid at x 5, a destination at x 25 and max x 20,
	/// the offset is 20 and x becomes 5 - 2 = 3.
	/// </summary>
	public virtual Vector3 WaterDestinationCorrect(BoidType _boid, Vector3 posNeedsToBeFixed)
	{
		Bounds bounds = worldBounds;
		float factor = 0.1f;
		Vector3 offset = posNeedsToBeFixed - _boid.boidTransform.position;
		Vector3 currentPos = _boid.boidTransform.position;
		Vector3 result = posNeedsToBeFixed;
		if (!(result.y <= bounds.max.y))
		{
			result.y = currentPos.y - offset.y * factor;
		}
		if (!(result.y >= bounds.min.y))
		{
			result.y = currentPos.y - offset.y * factor;
		}
		if (!(result.x >= bounds.min.x))
		{
			result.x = currentPos.x - offset.x * factor;
		}
		if (!(result.x <= bounds.max.x))
		{
			result.x = currentPos.x - offset.x * factor;
		}
		if (!(result.z >= bounds.min.z))
		{
			result.z = currentPos.z - offset.z * factor;
		}
		if (!(result.z <= bounds.max.z))
		{
			result.z = currentPos.z - offset.z * factor;
		}
		return result;
	}

	/// <summary>
	/// Pushes back in proportion to how far the boid has entered a one-unit margin inside the water
	/// volume; with max x 10 and x 9.5, force.x is -(9.5 - 10 + 1) = -0.5.
	/// </summary>
	public virtual Vector3 StayInTheEcosystem(BoidType _boid)
	{
		Vector3 force = Vector3.zero;
		float strength = 1f;
		float margin = 1f;
		if (!(_boid.pos.x <= waterVolumeBounds.max.x - margin))
		{
			force.x = (0f - strength) * (_boid.pos.x - waterVolumeBounds.max.x + margin);
		}
		if (!(_boid.pos.x >= waterVolumeBounds.min.x + margin))
		{
			force.x = (0f - strength) * (_boid.pos.x - waterVolumeBounds.min.x - margin);
		}
		if (!(_boid.pos.y <= waterVolumeBounds.max.y - margin))
		{
			force.y = (0f - strength) * (_boid.pos.y - waterVolumeBounds.max.y + margin) / strength;
		}
		if (!(_boid.pos.y >= waterVolumeBounds.min.y + margin))
		{
			force.y = (0f - strength) * (_boid.pos.y - waterVolumeBounds.min.y - margin) / strength;
		}
		if (!(_boid.pos.z <= waterVolumeBounds.max.z - margin))
		{
			force.z = (0f - strength) * (_boid.pos.z - waterVolumeBounds.max.z + margin) / strength;
		}
		if (!(_boid.pos.z >= waterVolumeBounds.min.z + margin))
		{
			force.z = (0f - strength) * (_boid.pos.z - waterVolumeBounds.min.z - margin) / strength;
		}
		if (debugDraw && force != Vector3.zero)
		{
			Debug.DrawLine(waterVolumeBounds.center, _boid.pos, Color.grey, 0.02f);
		}
		return force;
	}

	/// <summary>
	/// Bounds are inclusive on every face, so a point exactly on the boundary counts as inside.
	/// </summary>
	public virtual bool IsInBorders(Vector3 position)
	{
		if (!(position.x <= worldBounds.max.x))
		{
			return false;
		}
		if (!(position.x >= worldBounds.min.x))
		{
			return false;
		}
		if (!(position.y <= worldBounds.max.y))
		{
			return false;
		}
		if (!(position.y >= worldBounds.min.y))
		{
			return false;
		}
		if (!(position.z <= worldBounds.max.z))
		{
			return false;
		}
		if (!(position.z >= worldBounds.min.z))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs every FixedUpdate. A seen predator overrides everything, and because it sets a 1 s flee
	/// each step, the boid keeps fleeing until 1 s after the last sighting, when Mentalist moves it
	/// on.
	/// </summary>
	public virtual void Decision(BoidType _boid)
	{
		if (fleeSystem && _boid.closestPredatorFound)
		{
			ChangeMentalState(_boid, MentalState.fleeing, 1f);
			return;
		}
		if (targetSystem)
		{
			// With no visible target a targeting boid is moved off targeting at once, to a random
			// enabled state other than targeting; the others go on with the timed rotation.
			if (!_boid.closestTargetFound)
			{
				if (_boid.mentalState == MentalState.targeting)
				{
					NextMentalState(MentalState.targeting, _boid);
					return;
				}
				Mentalist(_boid);
				return;
			}
			// Past half the starvation time a boid with a visible target targets for 3 s, renewed
			// each step; once fed below that, a targeting boid is moved on.
			if (hungerSystem)
			{
				if (!(_boid.hunger / _boid.starvationTime <= 0.5f))
				{
					ChangeMentalState(_boid, MentalState.targeting, 3f);
					return;
				}
				if (_boid.mentalState == MentalState.targeting)
				{
					NextMentalState(MentalState.targeting, _boid);
					return;
				}
			}
			if (priorTargetTrigger && _boid.closestTargetPriority == 0)
			{
				ChangeMentalState(_boid, MentalState.targeting, 3f);
				return;
			}
		}
		Mentalist(_boid);
	}

	/// <summary>
	/// Builds a unit steering vector from the boid's mental state. A boundary correction, fleeing
	/// or targeting returns at once, so later forces, including the external one, are skipped in
	/// those cases.
	/// </summary>
	public virtual Vector3 DoSteer(BoidType _boid)
	{
		if (!initOk)
		{
			return default(Vector3);
		}
		Vector3 steer = Vector3.zero;
		ResetForces(_boid);
		_boid.boundaryCheckForce = WaterLevelCheck(_boid);
		steer = _boid.boundaryCheckForce;
		if (steer != Vector3.zero)
		{
			return steer;
		}
		if (_boid.mentalState == MentalState.fleeing)
		{
			SetBoid2MainTarget(_boid, _boid.closestPredatorPosition);
			_boid.fleeForce = _boid.Flee(_boid.closestPredatorPosition, fleeRadius);
			steer += _boid.fleeForce.normalized;
			return steer;
		}
		if (_boid.mentalState == MentalState.targeting)
		{
			SetBoid2MainTarget(_boid, _boid.closestTargetPosition);
			_boid.targetForce = _boid.Arrive(_boid.closestTargetPosition, targetRadius);
			steer += _boid.targetForce;
			return steer;
		}
		// Resting produces a steer only for flying animals; other resting boids get no force from
		// this block.
		if (_boid.mentalState == MentalState.resting && animalType == AnimalType.flying)
		{
			SetBoid2MainTarget(_boid, _boid.wanderTargetPos);
			_boid.restForce = _boid.Rest(restRadius, arriveRadius, restPeriod, newRestTargetWhenArrive);
			_boid.wanderTargetPos = WaterDestinationCorrect(_boid, _boid.wanderTargetPos);
			steer += _boid.restForce.normalized;
		}
		// Needs a pathHolder with waypoints, since the waypoint is indexed without a check. The
		// index steps by pathDirection on arrival and wraps both ways, so with 4 waypoints 3 + 1
		// becomes 0 and 0 - 1 becomes 3.
		if (_boid.mentalState == MentalState.pathFollowing)
		{
			if (FindClosestPathPoint(_boid))
			{
				SetBoid2MainTarget(_boid, pathHolder.waypoints[_boid.pathCurrentPointNo].position);
			}
			_boid.pathForce = _boid.Arrive(pathHolder.waypoints[_boid.pathCurrentPointNo].position, arriveRadius);
			steer += _boid.pathForce.normalized;
			float distance = _boid.CheckDistance(pathHolder.waypoints[_boid.pathCurrentPointNo].position);
			if (!(distance >= arriveRadius))
			{
				_boid.pathCurrentPointNo += _boid.pathDirection;
				if (_boid.pathCurrentPointNo >= pathHolder.waypoints.Length)
				{
					_boid.pathCurrentPointNo = 0;
				}
				if (_boid.pathCurrentPointNo < 0)
				{
					_boid.pathCurrentPointNo = pathHolder.waypoints.Length - 1;
				}
			}
		}
		float weightSum;
		if (_boid.mentalState == MentalState.flocking)
		{
			// Weights are shared out by their sum, so weights 1, 2 and 1 give cohesion a quarter
			// of the result before normalizing.
			weightSum = centerCohesionWeight + seperationWeight + alignmentWeight;
			if (!(centerCohesionWeight <= 0f))
			{
				_boid.cohesionForce = centerCohesionWeight * _boid.Cohesion(_boid.neighboorBoidCenter, centerCohesionRadius) / weightSum;
			}
			if (!(alignmentWeight <= 0f))
			{
				_boid.alignmentForce = alignmentWeight * _boid.Alignment(_boid.meanVelocity) / weightSum;
			}
			// seperationForce holds the raw sum from CalculateFlockingCoroutine; only its weighted
			// share is steered by, so the sum stays as refreshed.
			Vector3 seperationShare = Vector3.zero;
			if (!(seperationWeight <= 0f))
			{
				seperationShare = seperationWeight * _boid.seperationForce / weightSum;
			}
			SetBoid2NoTarget(_boid);
			steer += (seperationShare + _boid.alignmentForce + _boid.cohesionForce).normalized;
		}
		if (_boid.mentalState == MentalState.wandering)
		{
			_boid.wanderTargetPos = WaterDestinationCorrect(_boid, _boid.wanderTargetPos);
			SetBoid2MainTarget(_boid, _boid.wanderTargetPos);
			_boid.wanderForce = _boid.Wander(wanderPeriod, wanderRadius, arriveRadius, newWanderTargetWhenArrive);
			steer += _boid.wanderForce.normalized;
		}
		// A neutral boid pairs with its closest neighbour if that one is also neutral, becoming
		// the active chaser while the neighbour becomes the passive one with the same duration;
		// otherwise it gives up and picks another state.
		if (_boid.mentalState == MentalState.flirting && _boid.closestNeighboorId != null)
		{
			if (_boid.flirtType == FlirtType.neutral)
			{
				BoidType closestNeighboorId = _boid.closestNeighboorId;
				if (closestNeighboorId != _boid && closestNeighboorId.flirtType == FlirtType.neutral)
				{
					_boid.flirtType = FlirtType.active;
					_boid.flirtingPartnerID = closestNeighboorId;
					closestNeighboorId.flirtType = FlirtType.passive;
					closestNeighboorId.mentalState = MentalState.flirting;
					closestNeighboorId.currentMentalDuration = _boid.currentMentalDuration;
					closestNeighboorId.mentalTimer = 0f;
					closestNeighboorId.flirtingPartnerID = _boid;
				}
				else
				{
					_boid.flirtType = FlirtType.neutral;
					NextMentalState(MentalState.flirting, _boid);
				}
			}
			else if (_boid.flirtType == FlirtType.active)
			{
				// The active boid keeps its partner passive and copies its own timer and duration
				// to it, so both leave flirting together.
				SetBoid2MainTarget(_boid, _boid.flirtingPartnerID.pos);
				steer += _boid.Arrive(_boid.flirtingPartnerID.pos, arriveRadius);
				BoidType flirtingPartnerID = _boid.flirtingPartnerID;
				_boid.closestTargetPosition = flirtingPartnerID.pos;
				flirtingPartnerID.flirtType = FlirtType.passive;
				flirtingPartnerID.mentalState = MentalState.flirting;
				flirtingPartnerID.currentMentalDuration = _boid.currentMentalDuration;
				flirtingPartnerID.mentalTimer = _boid.mentalTimer;
				flirtingPartnerID.flirtingPartnerID = _boid;
				if (debugDraw)
				{
					Debug.DrawLine(_boid.pos, _boid.flirtingPartnerID.pos, Color.magenta);
				}
			}
			else if (_boid.flirtType == FlirtType.passive)
			{
				// The passive partner flees the chaser within flirtFleeRadius.
				_boid.fleeForce = _boid.Flee(_boid.flirtingPartnerID.pos, flirtFleeRadius);
				steer += _boid.fleeForce.normalized;
			}
		}
		else
		{
			// Any boid not flirting with a known neighbour is reset to neutral, which frees it for
			// a new pairing later.
			_boid.flirtType = FlirtType.neutral;
		}
		if (_boid.mentalState == MentalState.nesting && FindClosest(_boid, nestTransform))
		{
			SetBoid2MainTarget(_boid, _boid.closestNestPosition);
			steer += _boid.GoNest(arriveRadius).normalized;
		}
		if (externalForceWeight > 0f)
		{
			// Any nonzero external force switches the boid into the external state, which
			// NextMentalState never picks.
			_boid.externalForce = externalForceWeight * _boid.CalculateExternalForce();
			steer += externalForceWeight * _boid.CalculateExternalForce();
			if (_boid.externalForce != Vector3.zero)
			{
				_boid.mentalState = MentalState.external;
			}
		}
		return steer.normalized;
	}

	/// <summary>
	/// Only these forces are cleared each step; path, rest, cohesion and alignment forces keep
	/// their last values until reassigned.
	/// </summary>
	public virtual void ResetForces(BoidType _boid)
	{
		_boid.fleeForce = Vector3.zero;
		_boid.targetForce = Vector3.zero;
		_boid.obstacleAvoidanceForce = Vector3.zero;
		_boid.wallAvoidanceForce = Vector3.zero;
		_boid.boundaryCheckForce = Vector3.zero;
		_boid.wanderForce = Vector3.zero;
		_boid.externalForce = Vector3.zero;
	}

	/// <summary>
	/// Sets an explicit duration and restarts the timer, bypassing the configured duration ranges.
	/// </summary>
	public virtual void ChangeMentalState(BoidType _boid, MentalState _mentalState, float _time)
	{
		_boid.mentalState = _mentalState;
		_boid.mentalTimer = 0f;
		_boid.currentMentalDuration = _time;
	}

	/// <summary>
	/// Picks at random among the enabled states other than the current one; with only wandering and
	/// flocking enabled, a wandering boid always goes to flocking, and with no candidate it rests.
	/// </summary>
	public virtual void NextMentalState(MentalState currentMentalState, BoidType _boid)
	{
		mentalArray = new MentalState[7];
		mentalArray[0] = MentalState.targeting;
		mentalArray[1] = MentalState.wandering;
		mentalArray[2] = MentalState.pathFollowing;
		mentalArray[3] = MentalState.flocking;
		mentalArray[4] = MentalState.resting;
		mentalArray[5] = MentalState.nesting;
		mentalArray[6] = MentalState.flirting;
		bool[] enabledStates = new bool[7];
		enabledStates[0] = targetSystem;
		enabledStates[1] = wanderSystem;
		enabledStates[2] = pathSystem;
		enabledStates[3] = flockingSystem;
		enabledStates[4] = restSystem;
		enabledStates[5] = nestSystem;
		enabledStates[6] = flirtSystem;
		Array candidates = new Array();
		for (int i = 0; i < mentalArray.Length; i++)
		{
			if (enabledStates[i] && currentMentalState != mentalArray[i])
			{
				candidates.Push(i);
			}
		}
		int[] candidateIndices = candidates.ToBuiltin(typeof(int)) as int[];
		if (candidateIndices.Length > 0)
		{
			int chosen = candidateIndices[UnityEngine.Random.Range(0, candidateIndices.Length)];
			_boid.mentalState = mentalArray[chosen];
		}
		else
		{
			_boid.mentalState = MentalState.resting;
		}
		SetMentalTime(_boid);
	}

	/// <summary>
	/// Fleeing and external are not listed, so a boid in either keeps its previous duration.
	/// </summary>
	public virtual void SetMentalTime(BoidType _boid)
	{
		_boid.mentalTimer = 0f;
		if (_boid.mentalState == MentalState.targeting)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeGoTarget.x, durationRangeGoTarget.y);
		}
		else if (_boid.mentalState == MentalState.wandering)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeWander.x, durationRangeWander.y);
		}
		else if (_boid.mentalState == MentalState.pathFollowing)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangePathFollow.x, durationRangePathFollow.y);
		}
		else if (_boid.mentalState == MentalState.flocking)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeFlock.x, durationRangeFlock.y);
		}
		else if (_boid.mentalState == MentalState.nesting)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeGoNest.x, durationRangeGoNest.y);
		}
		else if (_boid.mentalState == MentalState.resting)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeRest.x, durationRangeRest.y);
		}
		else if (_boid.mentalState == MentalState.flirting)
		{
			_boid.currentMentalDuration = UnityEngine.Random.Range(durationRangeGoFlirt.x, durationRangeGoFlirt.y);
		}
	}

	/// <summary>
	/// Advances the state timer by the fixed step, since Decision runs from FixedUpdate, and
	/// switches state once the duration is reached.
	/// </summary>
	public virtual void Mentalist(BoidType _boid)
	{
		_boid.mentalTimer += Time.fixedDeltaTime;
		if (!(_boid.mentalTimer < _boid.currentMentalDuration))
		{
			NextMentalState(_boid.mentalState, _boid);
			SetMentalTime(_boid);
		}
	}

	public virtual void PathProsess()
	{
		for (int i = 0; i < boidCount; i++)
		{
		}
	}

	/// <summary>
	/// The alive flag makes repeat calls do nothing, so a boid dying of hunger and age in the same
	/// frame is handled once.
	/// </summary>
	public virtual void KillBoid(BoidType _boid, string causeOfDeath, float _decomposeTime)
	{
		if (!_boid.alive)
		{
			return;
		}
		_boid.alive = false;
		if (!_boid.boidTransform)
		{
			return;
		}
		// Dead swimmers float with all constraints removed; other animals fall under gravity.
		// Boids without a Rigidbody die without these body settings.
		Rigidbody body = _boid.boidTransform.GetComponent<Rigidbody>();
		if (body)
		{
			if (_boid.animalType == AnimalType.swimming)
			{
				body.useGravity = false;
				body.constraints = RigidbodyConstraints.None;
			}
			else
			{
				body.useGravity = true;
			}
			body.drag = 1f;
			body.angularDrag = 1f;
		}
		_boid.causeOfDeath = causeOfDeath;
		StartCoroutine(RemoveBoid(_boid, _decomposeTime));
	}

	/// <summary>
	/// Waits the decomposition time plus one frame, then destroys the object and removes the record
	/// from the shared list.
	/// </summary>
	public virtual IEnumerator RemoveBoid(BoidType _boid, float _decomposeTime)
	{
		yield return new WaitForSeconds(_decomposeTime);
		yield return null;
		if (_boid.boidTransform)
		{
			UnityEngine.Object.Destroy(_boid.boidTransform.gameObject);
		}
		if (_boid != null)
		{
			boid.Remove(_boid);
		}
		yield return null;
	}

	/// <summary>
	/// Recounts living boids first, so births queued this frame compare against a fresh count.
	/// </summary>
	public virtual void Update()
	{
		if (!active)
		{
			return;
		}
		livingBoidCount = 0;
		meanHunger = 0f;
		foreach (BoidType current in boid)
		{
			if (current.alive)
			{
				livingBoidCount++;
			}
		}
		foreach (BoidType current in boid)
		{
			if (!current.alive)
			{
				continue;
			}
			if (hungerSystem)
			{
				// Hunger grows by real seconds; with starvationTime 100 and a starting hunger of
				// 70, the boid is hungry at once and dies after 30 s unless hunger is lowered
				// elsewhere.
				current.hunger += Time.deltaTime;
				meanHunger += current.hunger / current.starvationTime;
				if (!(current.hunger / current.starvationTime <= 0.5f))
				{
					current.hungry = true;
				}
				else
				{
					current.hungry = false;
				}
				if (!(current.hunger < current.starvationTime))
				{
					KillBoid(current, "hunger", decomposeTime);
				}
			}
			if (birthSystem)
			{
				current.birthTimer += Time.deltaTime;
				if (!(current.birthTimer < current.birthDuration))
				{
					StartCoroutine(Birth(current));
				}
			}
			if (current.mortal)
			{
				current.life += Time.deltaTime;
				if (!(current.life < current.lifeTime))
				{
					KillBoid(current, "natural", decomposeTime);
				}
				if (sizeWithLifeSystem && current.boidTransform != null)
				{
					// The factor 2 makes the scale reach lifeSizeMax at half the lifetime, after
					// which Lerp clamps; with lifeTime 20 and life 5 the boid is about halfway
					// between the two sizes.
					current.boidTransform.localScale = current.defaultScale * Mathf.Lerp(lifeSizeMin, lifeSizeMax, 2f * current.life / (current.lifeTime + 0.01f));
				}
			}
		}
		// meanHunger is the average hunger-to-starvation ratio of the living boids, and stays 0
		// when hungerSystem is off.
		if (livingBoidCount > 0)
		{
			meanHunger /= livingBoidCount;
		}
	}

	public virtual void SetTransforms(BoidType _boid)
	{
		if (!_boid.boidTransform)
		{
			return;
		}
		// Move runs before the realVelocity sample, so the new position minus lastPos spans
		// exactly one physics step; this points along travel and is capped at currentMaxSpeed.
		_boid.Move();
		// Worked example: a boid moving from x = 0 to x = 0.2 in a 0.02 s step gives (0.2 - 0) /
		// 0.02 = 10 on x before clamping.
		_boid.realVelocity = Vector3.ClampMagnitude((_boid.boidTransform.position - _boid.lastPos) / Time.fixedDeltaTime, _boid.currentMaxSpeed);
		_boid.lastPos = _boid.boidTransform.position;
	}

	/// <summary>
	/// For each living boid in order: choose a state, steer, add the species external force, then
	/// simulate and move; immobilize keeps the decisions but skips movement.
	/// </summary>
	public virtual void FixedUpdate()
	{
		if (!active || !initOk)
		{
			return;
		}
		if (useNavMesh)
		{
			pathFindUpdateTime += Time.fixedDeltaTime;
			if (!(pathFindUpdateTime <= pathFindUpdateDuration))
			{
				PathProsess();
				pathFindUpdateTime = 0f;
			}
		}
		foreach (BoidType current in boid)
		{
			if (current.alive)
			{
				Decision(current);
				Vector3 steering = DoSteer(current);
				current.acc = steering;
				current.acc += externalForce;
				if (!immobilize)
				{
					current.UpdateSim();
					SetTransforms(current);
				}
			}
		}
	}

	public virtual void Start()
	{
		syllables = new Array();
		syllables.Push("an");
		syllables.Push("ka");
		syllables.Push("gog");
		syllables.Push("mu");
		syllables.Push("han");
		syllables.Push("dang");
		syllables.Push("hu");
		syllables.Push("kun");
		syllables.Push("du");
		syllables.Push("ka");
		syllables.Push("ki");
		syllables.Push("qu");
		syllables.Push("boo");
		syllables.Push("ma");
		syllables.Push("na");
		syllables.Push("yan");
		syllables.Push("ga");
		syllables.Push("shi");
		syllables.Push("znak");
		syllables.Push("har");
		syllables.Push("mam");
		syllables.Push("tang");
		syllables.Push("ki");
		if (active)
		{
			Init();
		}
	}

	/// <summary>
	/// Invoked every 0.1 s from Init; until its first run the target list is empty and
	/// predatorCount is zero.
	/// </summary>
	public virtual void UpdateTargets()
	{
		AddTargets();
		AddPredators();
	}
}
