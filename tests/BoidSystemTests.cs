/*
 * Tests the boid species controller end to end. Each test builds a new scene with the Host and
 * Scene helpers, adds a boundary volume and one or more species with tagged creatures, runs
 * simulated time, and then checks the BoidType records each species keeps in its boid list.
 * Species settings are always assigned before the first frame runs. Some tests pause a species, or
 * build a bare BoidType, and call decision, steering or correction methods directly to check one
 * rule at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoidSystemTests
{
	/// <summary>
	/// Runs before every test, so each test starts from a new, empty scene.
	/// </summary>
	public BoidSystemTests() { Host.NewScene(); }

	/// <summary>
	/// The volume is centred at (0,10,0) with size 60x20x60, so it spans -30 to 30 on x and z and 0
	/// to 20 on y; later tests place creatures against these edges.
	/// </summary>
	static GameObject Cube() { return Scene.Boundary(new Vector3(0, 10, 0), new Vector3(60, 20, 60)); }

	// A species whose chosen state lasts the whole test once picked, with creatures at the given points.
	static BoidSystem Kind(string tag, GameObject cube, MovementType movement, AnimalType animal, params Vector3[] at)
	{
		BoidSystem s = Scene.Species(tag, cube, movement, animal);
		s.walkSpeed = s.targetSpeed = s.fleeSpeed = 3;
		s.movementSmooth = 0.2f;
		Vector2 forever = new Vector2(100, 100);
		s.durationRangeWander = s.durationRangeFlock = s.durationRangePathFollow = s.durationRangeGoNest = s.durationRangeGoFlirt = forever;
		// Each creature gets the species tag, so the species registers it on its first frame.
		foreach (Vector3 p in at)
			Scene.Creature(tag, p);
		return s;
	}

	static BoidSystem Fish(GameObject cube, params Vector3[] at) { return Kind("fish", cube, MovementType.rigidbody, AnimalType.swimming, at); }

	static void Near(Vector3 want, Vector3 got, float tolerance = 0.001f)
	{
		// Compares by distance rather than exact equality so small float drift still passes; the
		// message shows both vectors.
		Assert.True((want - got).magnitude < tolerance, want + " != " + got);
	}

	static float Gap(BoidType a, Vector3 b) { return (a.boidTransform.position - b).magnitude; }

	[Fact]
	public void StartRegistersTaggedObjectsAndSteersEachByItsMentalState()
	{
		GameObject cube = Cube();
		Scene.Ground();
		BoidSystem flock = Kind("flock", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(-10, 10, -6), new Vector3(-10, 10, 6));
		flock.flockingSystem = true;
		flock.centerCohesionWeight = 1;
		flock.centerCohesionRadius = 3;
		flock.sizeVariation = 0.2f;
		// The waypoints sit at z -20, 0 and 10, and the path boid starts at z 1, nearest the
		// middle one.
		Transform[] points = { Scene.Object("p0", new Vector3(10, 10, -20)).transform, Scene.Object("p1", new Vector3(10, 10, 0)).transform, Scene.Object("p2", new Vector3(10, 10, 10)).transform };
		BoidSystem path = Kind("path", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(10, 10, 1));
		path.pathSystem = true;
		path.pathHolder = Scene.Object("path", Vector3.zero).AddComponent<PathHolder>();
		path.pathHolder.waypoints = points;
		// The nester starts 10 units from the nest object, so ending within 8 shows it moved
		// toward the nest.
		BoidSystem nest = Kind("nester", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(20, 5, -20));
		nest.nestSystem = true;
		nest.nestTag = "nest";
		Scene.Object("nest", new Vector3(20, 5, -10)).tag = "nest";
		// The two flirt boids start 3 units apart; the test expects one active and one passive
		// partner that point at each other.
		BoidSystem flirt = Kind("flirt", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(-20, 15, 10), new Vector3(-20, 15, 13));
		flirt.flirtSystem = true;
		BoidSystem walker = Kind("walker", cube, MovementType.characterController, AnimalType.walking, new Vector3(-20, 1, -20));
		BoidSystem crawler = Kind("crawler", cube, MovementType.pseudoPhysics, AnimalType.walking, new Vector3(20, 0.5f, 20));
		walker.wanderSystem = crawler.wanderSystem = true;
		// Every assertion below is taken after 1.5 simulated seconds.
		Scene.Run(1.5f);

		Assert.Equal(2, flock.boid.Count);
		foreach (BoidType b in flock.boid)
		{
			// Generated names start with a capital letter.
			Assert.True(char.IsUpper(b.name[0]));
			FishID id = b.boidTransform.GetComponent<FishID>();
			Assert.Same(b, id.boid);
			Assert.Same(flock, id.species);
			Assert.InRange(b.variation, -0.2f, 0.2f);
			// With sizeVariation 0.2 each boid's x scale is 1 plus its variation, for example 1.15
			// for a variation of 0.15.
			Assert.Equal(1 + b.variation, b.boidTransform.localScale.x, 4);
			Assert.Equal(MentalState.flocking, b.mentalState);
			// Flocking sets no main target.
			Assert.False(b.mainTargetExists);
		}
		// The flock boids start 12 apart (z -6 and 6), so a gap under 10 shows that cohesion
		// pulled them together.
		Assert.True(Gap(flock.boid[0], flock.boid[1].boidTransform.position) < 10);
		BoidType follower = path.boid[0];
		Assert.Equal(MentalState.pathFollowing, follower.mentalState);
		// The follower has moved on from the middle waypoint to index 2, and its z is past 2.
		Assert.Equal(2, follower.pathCurrentPointNo);
		Assert.True(follower.pos.z > 2);
		Assert.Equal(MentalState.nesting, nest.boid[0].mentalState);
		Assert.True(Gap(nest.boid[0], new Vector3(20, 5, -10)) < 8);
		BoidType chaser = flirt.boid.Single(b => b.flirtType == FlirtType.active);
		BoidType chased = flirt.boid.Single(b => b.flirtType == FlirtType.passive);
		Assert.Same(chased, chaser.flirtingPartnerID);
		Assert.Same(chaser, chased.flirtingPartnerID);
		Assert.True(flirt.boid.All(b => b.mentalState == MentalState.flirting));
		Assert.Equal(MentalState.wandering, walker.boid[0].mentalState);
		// A move of more than 0.02 shows that the walker actually moved while wandering, not just
		// that it chose the state.
		Assert.True(Gap(walker.boid[0], new Vector3(-20, 1, -20)) > 0.02f);
		Assert.Equal(MentalState.wandering, crawler.boid[0].mentalState);
		Assert.True(Gap(crawler.boid[0], new Vector3(20, 0.5f, 20)) > 0.02f);
		// Every boid of every species must still be inside the boundary collider's bounds.
		Bounds room = cube.GetComponent<Collider>().bounds;
		foreach (BoidSystem s in new[] { flock, path, nest, flirt, walker, crawler })
			Assert.All(s.boid, b => Assert.True(room.Contains(b.boidTransform.position), s.selfTag + b.boidTransform.position));
	}

	[Fact]
	public void HungryBoidsGoForFoodAndStarvingOnesDieAndAreRemoved()
	{
		BoidSystem fish = Fish(Cube(), new Vector3(0, 10, 0));
		// Food is 15 units ahead on z, so the hungry fish must turn toward it, and z > 0.3 shows
		// it moved that way.
		fish.wanderSystem = fish.targetSystem = fish.hungerSystem = true;
		fish.targetTag = new[] { "food" };
		fish.targetCount = 1;
		fish.starvationTimeMin = fish.starvationTimeMax = 3;
		fish.decomposeTime = 2;
		GameObject food = Scene.Object("food", new Vector3(0, 10, 15));
		food.tag = "food";
		Scene.Run(0.5f);
		BoidType b = fish.boid[0];
		Assert.True(b.hungry);
		Assert.Equal(MentalState.targeting, b.mentalState);
		Assert.Same(food.transform, b.closestTargetTransform);
		Assert.True(b.pos.z > 0.3f);
		// At 1.3 s in total the fish has died of hunger but is still listed while it decomposes.
		Scene.Run(0.8f);
		Assert.False(b.alive);
		Assert.Equal("hunger", b.causeOfDeath);
		Assert.Contains(b, fish.boid);
		// After the 2 s decompose time (3.5 s in total) it is removed from the list and its object
		// destroyed.
		Scene.Run(2.2f);
		Assert.Empty(fish.boid);
		// Uses == null because Unity's overloaded equality reports a destroyed object as null.
		Assert.True(b.boidTransform == null);
	}

	[Fact]
	public void FlockWithOnlyCohesionDrawsTogetherAndEachAlignsWithItsOwnNeighbours()
	{
		GameObject cube = Cube();
		// The two boids start 4 apart with a cohesion radius of 3, and must end closer than 2.
		BoidSystem flock = Kind("flock", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(0, 10, -2), new Vector3(0, 10, 2));
		flock.flockingSystem = true;
		flock.centerCohesionWeight = 1;
		flock.centerCohesionRadius = 3;
		Scene.Run(0.75f);
		Assert.True(Gap(flock.boid[0], flock.boid[1].pos) < 2);
		// Two pairs far apart, each pair heading its own way.
		BoidSystem school = Kind("school", cube, MovementType.rigidbody, AnimalType.swimming, new Vector3(-20, 10, 0), new Vector3(-20, 10, 2), new Vector3(20, 10, 0), new Vector3(20, 10, 2));
		school.flockingSystem = true;
		school.alignmentWeight = 1;
		// One frame registers the four school boids, then active = false stops the species
		// updating them, so the hand-set velocities below hold.
		Host.Frame(0.02f);
		school.active = false;
		for (int i = 0; i < 4; i++)
		{
			// The pair at x -20 heads right and the pair at x 20 heads forward; the pairs are 40
			// apart, so each boid's neighbour is only its partner.
			school.boid[i].vel = i < 2 ? Vector3.right : Vector3.forward;
			school.boid[i].mentalState = MentalState.flocking;
		}
		// Recomputes neighbours by hand before steering each boid.
		school.CalculateFlockingCoroutine();
		for (int i = 0; i < 4; i++)
		{
			school.DoSteer(school.boid[i]);
			// The alignment force follows the boid's own pair's heading, not an average over all
			// four boids.
			Assert.True(Vector3.Angle(school.boid[i].vel, school.boid[i].alignmentForce) < 1);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BoidsFleePredatorsWithinFleeRadius(bool useNavMesh)
	{
		// Runs once without a nav mesh and once with one.
		BoidSystem fish = Fish(Cube(), new Vector3(0, 10, 0), new Vector3(20, 10, 0));
		fish.useNavMesh = useNavMesh;
		fish.fleeSystem = true;
		fish.predatorTags = new[] { "shark" };
		fish.predatorTypeCount = 1;
		fish.fleeRadius = 10;
		// The shark is 5 units from the near fish, inside the 10-unit flee radius, and about 20.6
		// from the far fish, outside it.
		GameObject shark = Scene.Object("shark", new Vector3(0, 10, -5));
		shark.tag = "shark";
		Scene.Run(1);
		BoidType near = fish.boid.Single(b => b.pos.x < 10), far = fish.boid.Single(b => b.pos.x >= 10);
		Assert.Equal(MentalState.fleeing, near.mentalState);
		// Ending more than 6 away shows the near fish moved away from the shark.
		Assert.True(Gap(near, shark.transform.position) > 6);
		Assert.Equal(MentalState.resting, far.mentalState);
	}

	[Fact]
	public void PopulationSpawnsBreedsAgesDiesAndClears()
	{
		GameObject cube = Cube();
		GameObject prefab = Scene.Creature("fish", new Vector3(0, 10, 0));
		// The prefab is deactivated, so only the three spawned instances are counted after the
		// first frame.
		prefab.SetActive(false);
		BoidSystem fish = Scene.Species("fish", cube);
		fish.boidGameObjects = new[] { prefab };
		fish.instanceCount = 3;
		// With a spawn radius of 2, each spawned boid's default position lies exactly 2 from the
		// volume centre (0,10,0).
		fish.instanceSpawnRadius = 2;
		fish.birthSystem = true;
		fish.birthTimeMin = fish.birthTimeMax = 0.5f;
		fish.maxBoidCount = 5;
		fish.minLifeTime = fish.maxLifeTime = 1.2f;
		fish.decomposeTime = 0.1f;
		fish.sizeWithLifeSystem = true;
		// With size-with-life on and lifeSizeMin 0.5, newborns start under 0.55 scale.
		fish.lifeSizeMin = 0.5f;
		Host.Frame(0.02f);
		Assert.Equal(3, fish.boid.Count);
		foreach (BoidType b in fish.boid)
		{
			Assert.NotSame(prefab, b.boidTransform.gameObject);
			Assert.Same(fish.transform, b.boidTransform.parent);
			Assert.Equal(2, (b.defaultPos - cube.transform.position).magnitude, 3);
			Assert.True(b.boidTransform.localScale.x < 0.55f);
		}
		var first = new List<BoidType>(fish.boid);
		// By 0.82 s, births every 0.5 s have filled the population to its cap of 5, and the first
		// boid reports full scale 1.
		Scene.Run(0.8f);
		Assert.Equal(5, fish.boid.Count);
		Near(Vector3.one, first[0].boidTransform.localScale);
		// At 1.52 s the first three are past their 1.2 s life plus 0.1 s decompose time, so they
		// died of age and were removed.
		Scene.Run(0.7f);
		foreach (BoidType b in first)
		{
			Assert.Equal("natural", b.causeOfDeath);
			Assert.DoesNotContain(b, fish.boid);
			Assert.True(b.boidTransform == null);
		}
		Assert.InRange(fish.boid.Count, 1, 5);
		Assert.All(fish.boid, b => Assert.True(b.alive));
		// After Stop, a boid's life value no longer changes over 0.5 s.
		fish.Stop();
		float life = fish.boid[0].life;
		Scene.Run(0.5f);
		Assert.Equal(life, fish.boid[0].life);
		// Clear removes every boid and destroys every object tagged fish.
		fish.Clear();
		Host.Frame(0.02f);
		Assert.Empty(fish.boid);
		Assert.Empty(GameObject.FindGameObjectsWithTag("fish"));
	}

	[Fact]
	public void BirthsAFrameApartHoldTheCap()
	{
		BoidSystem fish = Fish(Cube(), new Vector3(-6, 10, 0), new Vector3(-2, 10, 0), new Vector3(2, 10, 0), new Vector3(6, 10, 0));
		GameObject prefab = Scene.Creature("fish", new Vector3(0, 10, 0));
		prefab.SetActive(false);
		fish.boidGameObjects = new[] { prefab };
		fish.birthSystem = true;
		fish.birthTimeMin = fish.birthTimeMax = 1;
		fish.maxBoidCount = 7;
		Host.Frame(0.02f);
		for (int i = 0; i < 4; i++)
			fish.boid[i].birthTimer = fish.boid[i].birthDuration - (i < 2 ? 0.01f : 0.03f);
		for (int frame = 0; frame < 5; frame++)
		{
			Host.Frame(0.02f);
			// The count must never pass the cap on any frame, even with births on consecutive
			// frames.
			Assert.InRange(fish.boid.Count(b => b.alive), 4, 7);
		}
		Assert.Equal(7, fish.boid.Count(b => b.alive));
	}

	[Fact]
	public void WalkersWithoutARigidbodyDieOfAgeAndAreRemoved()
	{
		Scene.Ground();
		BoidSystem deer = Kind("deer", Cube(), MovementType.characterController, AnimalType.walking, new Vector3(0, 1, 0));
		// A 0.5 s life plus 0.1 s decompose ends well before 0.82 s, so the walker without a
		// rigidbody must be gone by then.
		deer.minLifeTime = deer.maxLifeTime = 0.5f;
		deer.decomposeTime = 0.1f;
		Host.Frame(0.02f);
		BoidType b = deer.boid[0];
		Scene.Run(0.8f);
		Assert.Equal("natural", b.causeOfDeath);
		Assert.Empty(deer.boid);
	}

	[Fact]
	public void DecisionPutsFleeingBeforeTargetsAndTargetsBeforeTheStateRotation()
	{
		BoidSystem s = Scene.Species("fish", Cube());
		s.fleeSystem = s.targetSystem = s.hungerSystem = s.wanderSystem = true;
		// A predator and a target are both found, with hunger 6 against a starvation time of 10.
		var b = new BoidType { closestPredatorFound = true, closestTargetFound = true, starvationTime = 10, hunger = 6, mentalState = MentalState.wandering };
		// A found predator wins over everything, so the boid flees.
		s.Decision(b);
		Assert.Equal(MentalState.fleeing, b.mentalState);
		b.closestPredatorFound = false;
		// With no predator, the found target and hunger 6 give targeting with a duration of 3.
		s.Decision(b);
		Assert.Equal(MentalState.targeting, b.mentalState);
		Assert.Equal(3, b.currentMentalDuration);
		b.hunger = 4;
		// At hunger 4 the same target no longer holds the targeting state.
		s.Decision(b);
		Assert.NotEqual(MentalState.targeting, b.mentalState);
		b.mentalState = MentalState.targeting;
		b.hunger = 6;
		b.closestTargetFound = false;
		// Losing the target also ends targeting.
		s.Decision(b);
		Assert.NotEqual(MentalState.targeting, b.mentalState);
		// A 0.05 wander duration survives two more Decision calls and is replaced on the third.
		s.ChangeMentalState(b, MentalState.wandering, 0.05f);
		s.Decision(b);
		s.Decision(b);
		Assert.Equal(MentalState.wandering, b.mentalState);
		s.Decision(b);
		Assert.NotEqual(MentalState.wandering, b.mentalState);
		s.hungerSystem = false;
		// Without hunger, priorTargetTrigger lets only a priority 0 target break into a long
		// wander; priority 1 does not.
		s.priorTargetTrigger = true;
		b.closestTargetFound = true;
		b.closestTargetPriority = 1;
		s.ChangeMentalState(b, MentalState.wandering, 100);
		s.Decision(b);
		Assert.Equal(MentalState.wandering, b.mentalState);
		b.closestTargetPriority = 0;
		s.Decision(b);
		Assert.Equal(MentalState.targeting, b.mentalState);
	}

	[Fact]
	public void NextMentalStateNeverRepeatsTheCurrentOneAndFallsBackToResting()
	{
		BoidSystem s = Scene.Species("fish", Cube());
		s.wanderSystem = true;
		s.durationRangeWander = new Vector2(2, 3);
		var b = new BoidType();
		// From resting, with only wandering enabled, the next state is always wandering with a
		// duration in the 2 to 3 range.
		for (int i = 0; i < 50; i++)
		{
			s.NextMentalState(MentalState.resting, b);
			Assert.Equal(MentalState.wandering, b.mentalState);
			Assert.InRange(b.currentMentalDuration, 2, 3);
		}
		s.restSystem = false;
		// With rest disabled and no other option, leaving wandering still falls back to resting.
		s.NextMentalState(MentalState.wandering, b);
		Assert.Equal(MentalState.resting, b.mentalState);
	}

	[Fact]
	public void BoidOutsideTheVolumeIsPutBackOntoItAndTurnedToTheCentre()
	{
		// One boid starts at (0,25,40), above the top (y 20) and past the z face (30), and the
		// other starts inside.
		BoidSystem fish = Fish(Cube(), new Vector3(0, 25, 40), new Vector3(0, 10, 0));
		Host.Frame(0.02f);
		BoidType outside = fish.boid.Single(b => b.pos.z > 10), inside = fish.boid.Single(b => b.pos.z < 10);
		// The outside boid is put back just inside the top, at y 19.9, and on the z face at 30.
		Near(new Vector3(0, 19.9f, 30), outside.boidTransform.position, 0.02f);
		// Its boundary force is the unit direction from (0,25,40) to the centre (0,10,0), that is
		// (0,-15,-40) normalized.
		Near(new Vector3(0, -15, -40).normalized, outside.boundaryCheckForce);
		Near(Vector3.zero, inside.boundaryCheckForce);
	}

	[Fact]
	public void ArriveStopsInsideItsRadiusAndWalkersIgnoreHeight()
	{
		var swimmer = new BoidType { animalType = AnimalType.swimming };
		// A target 3 away is inside the radius of 5, so the result is zero and arrived is set.
		Near(Vector3.zero, swimmer.Arrive(new Vector3(0, 3, 0), 5));
		Assert.True(swimmer.arrived);
		Near(Vector3.forward, swimmer.Arrive(new Vector3(0, 0, 10), 5));
		Assert.False(swimmer.arrived);
		// For a swimmer the height counts, so (3,100,0) is far away and the result is a unit
		// vector.
		Assert.Equal(1, swimmer.Arrive(new Vector3(3, 100, 0), 5).magnitude, 4);
		Assert.False(swimmer.arrived);
		var walker = new BoidType { animalType = AnimalType.walking };
		// A walker ignores y, so (3,100,0) is only 3 away horizontally and counts as arrived.
		Near(Vector3.zero, walker.Arrive(new Vector3(3, 100, 0), 5));
		Assert.True(walker.arrived);
		Near(Vector3.right, walker.Arrive(new Vector3(10, 100, 0), 5));
	}

	[Fact]
	public void NewNamesAreOneOrTwoSyllablesWithACapital()
	{
		BoidSystem s = Scene.Species("fish", Cube());
		Host.Frame(0.02f);
		string[] syllables = s.syllables.Cast<string>().ToArray();
		// Builds the set of every single syllable and every ordered pair of syllables.
		var twice = new HashSet<string>(syllables.SelectMany(a => syllables.Select(b => a + b)).Concat(syllables));
		for (int i = 0; i < 200; i++)
		{
			string name = s.CreateNewName();
			Assert.True(char.IsUpper(name[0]));
			// Each name, with its first letter lowered, must be one of those one- or two-syllable
			// forms.
			Assert.Contains(char.ToLower(name[0]) + name.Substring(1), twice);
		}
	}

	[Fact]
	public void WanderTargetsOutsideTheWorldAreBroughtBackTowardTheBoid()
	{
		// The low boid sits near the floor and the +x wall, and the high boid near the ceiling and
		// the -x wall.
		BoidSystem fish = Fish(Cube(), new Vector3(28, 1, 0), new Vector3(-28, 19, 0));
		Host.Frame(0.02f);
		BoidType low = fish.boid.Single(b => b.pos.y < 10), high = fish.boid.Single(b => b.pos.y > 10);
		// Each offset pushes a raw destination out through a different face of the world.
		foreach (var (b, far) in new[] { (low, new Vector3(0, -31, 0)), (high, new Vector3(0, 31, 0)), (low, new Vector3(40, 0, 0)), (high, new Vector3(0, 0, -70)) })
		{
			Vector3 at = b.boidTransform.position, fixedPos = fish.WaterDestinationCorrect(b, at + far);
			Assert.True(fish.worldBounds.Contains(fixedPos), far + " gave " + fixedPos);
			// The corrected point lies inside the world bounds and closer to the boid than the raw
			// point was.
			Assert.True((fixedPos - at).magnitude < far.magnitude);
		}
		// (23,6,5) is already inside, so it comes back unchanged.
		Vector3 inside = low.boidTransform.position + new Vector3(-5, 5, 5);
		Near(inside, fish.WaterDestinationCorrect(low, inside));
	}

	[Fact]
	public void TargetsWithADisabledRendererAreSkippedSoLowerPrioritiesCount()
	{
		BoidSystem fish = Fish(Cube(), new Vector3(0, 10, 0));
		fish.targetSystem = fish.priorTargetTrigger = true;
		// A tag's index in targetTag is its priority, so food is 0 and bait is 1.
		fish.targetTag = new[] { "food", "bait" };
		fish.targetCount = 2;
		GameObject food = Scene.Object("food", new Vector3(0, 10, 3));
		food.tag = "food";
		Renderer look = food.AddComponent<Renderer>();
		// The food is only 3 away, but its renderer is disabled, so it is skipped and the more
		// distant bait is chosen.
		look.enabled = false;
		GameObject bait = Scene.Object("bait", new Vector3(0, 10, 20));
		bait.tag = "bait";
		Scene.Run(0.2f);
		BoidType b = fish.boid[0];
		Assert.Same(bait.transform, b.closestTargetTransform);
		Assert.Equal(1, b.closestTargetPriority);
		// Once the renderer is enabled again, the closer priority 0 food replaces the bait.
		look.enabled = true;
		Scene.Run(0.3f);
		Assert.Same(food.transform, b.closestTargetTransform);
		Assert.Equal(0, b.closestTargetPriority);
	}

	[Fact]
	public void PathFollowingStartsAtTheClosestPointAndWrapsAtBothEnds()
	{
		BoidSystem fish = Fish(Cube(), new Vector3(0, 10, 9), new Vector3(0, 10, -9));
		fish.pathSystem = true;
		fish.pathHolder = Scene.Object("path", Vector3.zero).AddComponent<PathHolder>();
		// The waypoints lie at z -10, 0 and 10.
		fish.pathHolder.waypoints = new[] { -10, 0, 10 }.Select(z => Scene.Object("p", new Vector3(0, 10, z)).transform).ToArray();
		Host.Frame(0.02f);
		BoidType last = fish.boid.Single(b => b.pos.z > 0), first = fish.boid.Single(b => b.pos.z < 0);
		// The boid at z 9 is nearest the last point and its current point wraps forward to index
		// 0.
		Assert.Equal(2, last.pathClosestPointNo);
		Assert.Equal(0, last.pathCurrentPointNo);
		// The boid at z -9 is nearest index 0 and heads on to index 1.
		Assert.Equal(0, first.pathClosestPointNo);
		Assert.Equal(1, first.pathCurrentPointNo);
		// Going backward from index 0 wraps to the last index, 2.
		first.pathDirection = -1;
		first.pathCurrentPointNo = 0;
		Host.Frame(0.02f);
		Assert.Equal(2, first.pathCurrentPointNo);
		// A position far from every waypoint finds no closest point.
		Assert.False(fish.FindClosestPathPoint(new BoidType { pos = new Vector3(0, 0, 2000) }));
	}
}
