/*
 * Tests of walking, flying and colliding boids. The constructor resets the world, and helpers
 * build a ground, a boundary, a species and tagged creatures through Scene. Tests then either run
 * whole frames with Host.Frame, or freeze the system with Held and call single BoidType steps
 * (Move, SetRotations, UpdateSim, CheckPreCollision) to check exact results.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MovementTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from an empty scene.
	/// </summary>
	public MovementTests() { Host.NewScene(); }

	/// <summary>
	/// Uses the character controller's bounds when the boid has one, else the main collider's;
	/// tests compare this lowest point with the ground top at y 0.
	/// </summary>
	static float Bottom(BoidType b) { return (b.characterController ? (Collider)b.characterController : b.mainCollider).bounds.min.y; }

	/// <summary>
	/// A tolerance of 1e-3 on the distance absorbs float rounding from the 0.02 s steps.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual); }

	static BoidSystem Walkers(MovementType movement, params Vector3[] positions)
	{
		Scene.Ground();
		// The boundary spans y -1 to 11 around the ground. Creatures are tagged "deer" so that
		// they match this species' selfTag.
		BoidSystem system = Scene.Species("deer", Scene.Boundary(new Vector3(0, 5, 0), new Vector3(60, 12, 60)), movement, AnimalType.walking);
		foreach (Vector3 p in positions)
			Scene.Creature("deer", p);
		return system;
	}

	// One frame builds the boid list; immobilize keeps the frame loop from moving it afterwards.
	static BoidType Held(BoidSystem system)
	{
		system.immobilize = true;
		Host.Frame(0.02f);
		// Callers of Held spawn one creature, so index 0 is that creature.
		return system.boid[0];
	}

	[Theory]
	[InlineData(MovementType.rigidbody)]
	[InlineData(MovementType.pseudoPhysics)]
	[InlineData(MovementType.characterController)]
	[InlineData(MovementType.pbCharacterController)]
	[InlineData(MovementType.pbCharacterController2)]
	public void WanderingWalkersMoveAndStayOnTheGround(MovementType movement)
	{
		BoidSystem system = Walkers(movement, new Vector3(-6, 1.2f, 0), new Vector3(0, 1.2f, 0), new Vector3(6, 1.2f, 0));
		system.wanderSystem = true;
		system.restSystem = false;
		system.durationRangeWander = new Vector2(10, 10);
		system.walkSpeed = 2;
		system.movementSmooth = 0.1f;
		system.groundOffset = 0.5f;
		system.gravity = -9.81f;
		// The minimum is tracked over every boid and every frame, so sinking through the ground
		// for a single frame fails the test, not only the end state.
		float lowest = float.PositiveInfinity;
		// 100 frames of 0.02 s make 2 s simulated.
		for (int i = 0; i < 100; i++)
		{
			Host.Frame(0.02f);
			lowest = Mathf.Min(lowest, system.boid.Min(Bottom));
		}
		Assert.Equal(3, system.boid.Count);
		Assert.True(lowest > -0.1f, "sank to " + lowest);
		foreach (BoidType b in system.boid)
		{
			Vector3 moved = b.boidTransform.position - b.defaultPos;
			float distance = new Vector2(moved.x, moved.z).magnitude;
			// walkSpeed 2 for 2 s allows at most 4 units.
			Assert.True(distance > 0.05f && distance < 4.5f, movement + " moved " + distance);
			// A spawn at y 1.2 with a 0.5-high box puts the bottom near 0.95, so a value under 0.3
			// shows the boid came down.
			Assert.True(Bottom(b) < 0.3f, movement + " did not come down: " + Bottom(b));
			Assert.True(Vector3.Dot(b.realVelocity, b.boidTransform.forward) > 0, movement + " realVelocity against travel");
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CollisionDetectionTurnsAWalkerAwayFromAWall(bool multipleRays)
	{
		Scene.Object("Terrain", new Vector3(-50, 0, -50)).AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(100, 10, 100) };
		// The wall's near face is at z 1.5 and the food at z 10 lies behind it, so the straight
		// path to the target runs into the wall.
		Scene.Box("Wall", new Vector3(0, 1, 2), new Vector3(10, 2, 1));
		Scene.Object("Food", new Vector3(0, 0.1f, 10)).tag = "food";
		BoidSystem system = Walkers(MovementType.pseudoPhysics, new Vector3(0, 0.1f, 0));
		system.targetSystem = true;
		system.targetTag = new[] { "food" };
		system.targetCount = 1;
		system.priorTargetTrigger = true;
		system.targetSpeed = 2;
		system.collisionDetection = true;
		system.useMultipleRays = multipleRays;
		system.wallAvoidanceRadius = 3;
		Host.Frame(0.02f);
		BoidType b = system.boid[0];
		// Gives the target search up to 20 more frames to settle into targeting.
		for (int i = 0; i < 20 && !(b.closestTargetFound && b.mentalState == MentalState.targeting); i++)
			Host.Frame(0.02f);
		Assert.Equal(MentalState.targeting, b.mentalState);
		Assert.True(b.collisionAlert);
		// A dot product below 0.7 means the wanted velocity points more than about 45 degrees away
		// from straight at the wall.
		Assert.True(Vector3.Dot(b.wantedVel.normalized, Vector3.forward) < 0.7f, "still heading at the wall: " + b.wantedVel);
		for (int i = 0; i < 100; i++)
		{
			Host.Frame(0.02f);
			Assert.True(b.boidTransform.position.z < 1, "walked into the wall");
		}
	}

	[Fact]
	public void FlyingBoidsNestOnSeparateLandingPoints()
	{
		Scene.Ground();
		BoidSystem system = Scene.Species("bird", Scene.Boundary(new Vector3(0, 5, 0), new Vector3(40, 10, 40)), MovementType.rigidbody, AnimalType.flying);
		system.nestSystem = true;
		system.nestTag = "nest";
		system.durationRangeGoNest = new Vector2(100, 100);
		system.arriveRadius = 0.5f;
		var nests = new LandingPoint[3];
		for (int i = 0; i < 3; i++)
		{
			// Nests sit at x -5, 0 and 5, ahead of birds spawned near x 0 at z -5.
			GameObject nest = Scene.Object("Nest", new Vector3(i * 5 - 5, 2, 5));
			nest.tag = "nest";
			nests[i] = nest.AddComponent<LandingPoint>();
		}
		for (int i = 0; i < 3; i++)
			Scene.Creature("bird", new Vector3(i - 1, 6, -5));
		// 3 s of 0.02 s frames are 150 frames.
		Scene.Run(3);
		// Three distinct nest positions mean no two birds chose the same landing point.
		Assert.Equal(3, system.boid.Select(b => b.closestNestPosition).Distinct().Count());
		foreach (BoidType b in system.boid)
		{
			Assert.Equal(MentalState.nesting, b.mentalState);
			LandingPoint own = nests.Single(n => n.transform.position == b.closestNestPosition);
			Assert.True(own.nestingBird == b.boidTransform);
			Assert.True((b.pos - b.closestNestPosition).magnitude < (b.defaultPos - b.closestNestPosition).magnitude - 1, b.name + " did not approach its nest");
		}
	}

	[Fact]
	public void PseudoPhysicsSnapsGroundedBoidsAndLetsAirborneOnesFall()
	{
		BoidSystem system = Walkers(MovementType.pseudoPhysics, new Vector3(0, 3, 0));
		system.groundOffset = 0.5f;
		system.gravity = -5;
		BoidType b = Held(system);
		b.vel = new Vector3(1, 0, 0);
		b.rotation = Quaternion.identity;
		b.Move();
		Assert.False(b.isGrounded);
		// The test expects x to gain 0.02 (speed 1 for one 0.02 s step) and y to drop 0.1 (gravity
		// 5 times 0.02).
		Near(new Vector3(0.02f, 2.9f, 0), b.boidTransform.position);
		// Placed at y 0.3, below the 0.5 ground offset, so each Move is expected to snap y to 0.5
		// while x advances 0.02.
		b.boidTransform.position = b.pos = new Vector3(0, 0.3f, 0);
		for (int i = 1; i <= 5; i++)
		{
			b.Move();
			Assert.True(b.isGrounded);
			Near(new Vector3(0.02f * i, 0.5f, 0), b.boidTransform.position);
		}
	}

	[Fact]
	public void CharacterControllerFallsWhenAirborneAndWalksWhenGrounded()
	{
		BoidSystem system = Walkers(MovementType.characterController, new Vector3(0, 5, 0));
		system.gravity = -5;
		BoidType b = Held(system);
		b.vel = new Vector3(1, 0, 0);
		b.Move();
		Assert.False(b.isGrounded);
		Near(new Vector3(0.02f, 4.9f, 0), b.boidTransform.position);
		b.boidTransform.position = new Vector3(0, 2, 0);
		// Up to 50 steps are allowed for the fall from y 2.
		for (int i = 0; i < 50 && !b.isGrounded; i++)
			b.Move();
		Assert.True(b.isGrounded);
		Vector3 landed = b.boidTransform.position;
		Assert.Equal(1, landed.y, 2);
		b.Move();
		b.Move();
		Assert.True(b.isGrounded);
		// Two grounded steps at speed 1 are expected to add 0.04 in x with y unchanged.
		Near(landed + new Vector3(0.04f, 0, 0), b.boidTransform.position);
	}

	[Fact]
	public void SetRotationsTurnsTowardTheVelocityAboveTheThreshold()
	{
		BoidType b = Held(Walkers(MovementType.characterController, new Vector3(0, 1, 0)));
		// The 300 repeated calls let the turn converge; (1,0,1) gives yaw 45.
		for (int i = 0; i < 300; i++)
			b.SetRotations(new Vector3(1, 0, 1));
		Assert.Equal(45, b.rotation.eulerAngles.y, 1);
		Assert.Equal(0, b.rotation.eulerAngles.x, 1);
		for (int i = 0; i < 300; i++)
			b.SetRotations(new Vector3(0.05f, 0, -0.05f));
		Assert.Equal(45, b.rotation.eulerAngles.y, 1);
		for (int i = 0; i < 300; i++)
			b.SetRotations(new Vector3(-1, 1, 0));
		// Facing -x gives yaw 270, and the upward component gives pitch 315, which is -45, since
		// in Unity a positive x rotation tips the nose down.
		Assert.Equal(270, b.rotation.eulerAngles.y, 1);
		Assert.Equal(315, b.rotation.eulerAngles.x, 1);
	}

	[Fact]
	public void UpdateSimTakesTheSpeedLimitFromTheMentalState()
	{
		BoidSystem system = Walkers(MovementType.characterController, new Vector3(0, 1, 0));
		system.walkSpeed = 0.5f;
		system.targetSpeed = 0.8f;
		system.fleeSpeed = 1.5f;
		BoidType b = Held(system);
		var expected = new[] { (MentalState.resting, 0f), (MentalState.wandering, 0.5f), (MentalState.targeting, 0.8f), (MentalState.fleeing, 1.5f) };
		foreach (var (state, speed) in expected)
		{
			b.mentalState = state;
			b.UpdateSim();
			Assert.Equal(speed, b.currentMaxSpeed);
		}
	}

	[Fact]
	public void CollisionChecksKeepTheWantedVelocityWithoutAHit()
	{
		Scene.Box("Wall", new Vector3(0, 1, 2), new Vector3(10, 2, 1));
		BoidSystem system = Walkers(MovementType.pseudoPhysics, new Vector3(0, 0.1f, 0));
		system.wallAvoidanceRadius = 3;
		BoidType b = Held(system);
		b.currentMaxSpeed = 1;
		// Moving away from the wall comes back with the vertical part dropped and no alert.
		Assert.Equal(new Vector3(0, 0, -1), b.CheckPreCollision(new Vector3(0, 0.5f, -1)));
		Assert.False(b.collisionAlert);
		// Heading forward at the wall 1.5 units away and inside the radius of 3 is expected to be
		// reversed and to raise the alert.
		Assert.Equal(-1, b.CheckPreCollision(Vector3.forward).z, 0);
		Assert.True(b.collisionAlert);
		Assert.Equal(Vector3.forward, b.betterCollisionAvoidance(Vector3.forward));
		Assert.False(b.collisionAlert);
		// This sets the boid's own radius, not the system's; at 0 the wall is out of reach and
		// forward passes unchanged.
		b.wallAvoidanceRadius = 0;
		Assert.Equal(Vector3.forward, b.CheckPreCollision(Vector3.forward));
		Assert.False(b.collisionAlert);
	}
}
