/*
 * Tests the add-on components around the boid species: head turning and look-target selection,
 * eyes, jaw, sound and bite, food objects, a terrain path walker, the debugger, target markers,
 * the graph and the body stabilizer. Most tests build an immobile pseudo-physics species, let it
 * start for one frame and then pause it, so the test can set mental states and targets by hand
 * before running simulated time. Results are read from transforms, component fields, audio sources
 * or the GUI calls recorded by Host. Prey and GraphView are small helper components used only by
 * these tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Adds up every value passed to Hit, so a test can read the total damage an object received.
/// </summary>
class Prey : MonoBehaviour
{
	public float taken;
	public void Hit(float points) { taken += points; }
}

/// <summary>
/// Drives a Graph from the engine loop: init once in Start, then one value added and one draw on
/// every OnGUI call.
/// </summary>
class GraphView : MonoBehaviour
{
	public Graph graph = new Graph();
	public void Start() { graph.init(10, 0, 0, 200, 100); }
	public void OnGUI() { graph.addValue(1, 3, 4); graph.draw(false); }
}

public class ComponentTests
{
	public ComponentTests() { Host.NewScene(); }

	static BoidSystem Fish(string tag = "fish")
	{
		// The 300x40x300 volume keeps boids far from its walls, and immobilize keeps them where
		// the test put them, so set distances hold.
		BoidSystem s = Scene.Species(tag, Scene.Boundary(new Vector3(0, 10, 0), new Vector3(300, 40, 300)), MovementType.pseudoPhysics);
		s.immobilize = true;
		return s;
	}

	static void F() { Host.Frame(0.02f); }

	// Starts the species, then holds it so the test sets the boids' states.
	static void Pause(BoidSystem s) { F(); s.active = false; }

	/// <summary>
	/// Returns a 10-unit vector turned by yaw around y; positive pitch tilts it upward because
	/// Unity's positive x rotation points forward downward.
	/// </summary>
	static Vector3 Dir(float yaw, float pitch) { return Quaternion.Euler(-pitch, yaw, 0) * Vector3.forward * 10; }

	static Transform Head(BoidType b) { return BoneType.findBone(b.boidTransform, "Head"); }

	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

	/// <summary>
	/// Passes when the two directions are less than 1 degree apart.
	/// </summary>
	static void Turned(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Angle(expected, actual) < 1, expected + " vs " + actual); }

	/// <summary>
	/// The MainCamera tag lets code find this camera as the main camera; a pitch of 90 looks
	/// straight down.
	/// </summary>
	static Camera Camera(Vector3 at, float pitch)
	{
		GameObject cam = Scene.Object("Camera", at);
		cam.transform.rotation = Quaternion.Euler(pitch, 0, 0);
		cam.tag = "MainCamera";
		return cam.AddComponent<Camera>();
	}

	static HeadLookController Looker(Vector3 at)
	{
		GameObject go = Scene.Creature("fish", at);
		go.AddComponent<EchoSystemSmartLook>();
		return go.AddComponent<HeadLookController>();
	}

	static HeadLookController Watcher(Vector3 at)
	{
		GameObject w = Scene.Object("Watcher", at);
		// The watcher's nearest-boid component drives the head controller that is returned.
		return w.AddComponent<NearestEchoSystemBoid>().headController = w.AddComponent<HeadLookController>();
	}

	[Fact]
	public void HeadsTurnTowardLookPointWithinLimits()
	{
		BoidSystem s = Fish();
		// This controller uses the right axis as the head's forward direction.
		s.gameObject.AddComponent<EchoSystemHeadController>().headForwardVector = Vector3.right;
		// A second controller with no head bone name turns no heads.
		s.gameObject.AddComponent<EchoSystemHeadController>().headBoneName = "";
		// Yaw and pitch pairs per boid: ±45 lies within the limits, ±100 yaw is past them, pitch
		// ±60 is past them while 40 is within.
		var look = new[] { new Vector2(-45, 0), new Vector2(-45, 0), new Vector2(100, 0), new Vector2(-100, 0), new Vector2(30, 60), new Vector2(30, -60), new Vector2(30, 40), new Vector2(0, 0) };
		for (int i = 0; i < look.Length; i++)
			Scene.Creature("fish", new Vector3(i * 5, 5, 0));
		Pause(s);
		// Boid 7's body is pitched up 10 degrees while its target lies straight ahead.
		s.boid[7].boidTransform.rotation = Quaternion.Euler(-10, 0, 0);
		for (int i = 0; i < look.Length; i++)
		{
			Vector3 at = Head(s.boid[i]).position;
			s.boid[i].closestTargetPosition = at + Dir(look[i].x, look[i].y);
			s.boid[i].wanderTargetPos = at + Dir(45, 0);
		}
		// The wandering boid looks at its wander target at +45 rather than its closest target at
		// -45; the flocking boid looks at the closest target.
		s.boid[0].mentalState = MentalState.wandering;
		s.boid[1].mentalState = MentalState.flocking;
		Scene.Run(2);
		Transform[] h = s.boid.Select(Head).ToArray();
		Turned(Dir(45, 0), h[0].forward);
		Turned(Dir(-45, 0), h[1].forward);
		// Yaws of ±100 leave the head facing forward.
		Turned(Vector3.forward, h[2].forward);
		Turned(Vector3.forward, h[3].forward);
		// Pitches of ±60 are dropped while the 30 yaw is kept; a 40 pitch is kept.
		Turned(Dir(30, 0), h[4].forward);
		Turned(Dir(30, 0), h[5].forward);
		Turned(Dir(30, 40), h[6].forward);
		Turned(Vector3.forward, h[7].forward);
	}

	[Fact]
	public void SmartLookAimsByStateOrCyclesInTestMode()
	{
		BoidSystem s = Fish();
		HeadLookController[] l = Enumerable.Range(0, 8).Select(i => Looker(new Vector3(i * 5, 5, 0))).ToArray();
		// Test mode makes the last looker cycle through fixed directions, whatever its state.
		l[7].GetComponent<EchoSystemSmartLook>().testMode = true;
		Pause(s);
		BoidType[] b = s.boid.ToArray();
		b[0].mentalState = MentalState.nesting;
		b[0].mainTargetPosition = new Vector3(1, 2, 3);
		b[1].mentalState = b[2].mentalState = MentalState.flirting;
		b[1].flirtingPartnerID = b[4];
		b[2].vel = new Vector3(1, 0, 0);
		b[3].mentalState = MentalState.resting;
		b[4].mentalState = MentalState.pathFollowing;
		b[5].mentalState = MentalState.flocking;
		b[6].mentalState = MentalState.targeting;
		b[6].mainTargetPosition = new Vector3(3, 6, 9);
		Scene.Run(2.1f);
		// Nesting and targeting look at the main target, and flirting with a partner looks at the
		// partner.
		Assert.Equal(b[0].mainTargetPosition, l[0].target);
		Assert.Equal(b[4].pos, l[1].target);
		// Flirting with no partner looks 100 units along the velocity, here (1,0,0).
		Near(b[2].pos + new Vector3(100, 0, 0), l[2].target);
		// Resting looks at some point no more than 100 from the boid.
		Assert.True((l[3].target - b[3].pos).magnitude <= 100.01f);
		Assert.Equal(b[4].pos + Vector3.forward * 1000, l[4].target);
		// Flocking looks at the closest neighbour or 1000 ahead, with smoothing between 0.3 and
		// 0.9; targeting uses smoothing 0.25.
		Assert.True(l[5].target == b[5].closestNeighboorPosition || l[5].target == b[5].pos + Vector3.forward * 1000);
		Assert.InRange(l[5].smoothing, 0.3f, 0.9f);
		Assert.Equal(b[6].mainTargetPosition, l[6].target);
		Assert.Equal(0.25f, l[6].smoothing, 4);
		foreach (Vector3 dir in new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.up })
		{
			// Test mode steps every 2.1 s through up, down, left, right and back to up, always
			// 1000 units from the boid.
			Assert.Equal(b[7].pos + dir * 1000, l[7].target);
			Scene.Run(2.1f);
		}
	}

	[Fact]
	public void NearestBoidInViewIsLookedAt()
	{
		BoidSystem s = Fish();
		Scene.Creature("fish", new Vector3(0, 5, 10));
		Scene.Creature("fish", new Vector3(0, 5, 30));
		HeadLookController look = Watcher(new Vector3(0, 5, 0));
		Pause(s);
		// The watcher looks at the nearer of the two boids in front of it, at z 10 rather than z
		// 30.
		Assert.Equal(new Vector3(0, 5, 10), look.target);
		look.transform.rotation = Quaternion.Euler(0, 180, 0);
		F();
		// Turned away so that no boid is in view, it looks 100 units straight ahead instead.
		Near(new Vector3(0, 5, -100), look.target);
	}

	[Fact]
	public void EyesJumpTogetherAfterTheirTimer()
	{
		GameObject go = new GameObject("Creature");
		Transform l = Scene.Object("eye", Vector3.left, go.transform).transform, r = Scene.Object("eye(mirrored)", Vector3.right, go.transform).transform;
		// The mirrored right eye starts with a 30 degree yaw offset.
		r.localRotation = Quaternion.Euler(0, 30, 0);
		var eyes = go.AddComponent<EyeController>();
		// A fixed 0.5 s timer: no jump at 0.42 s, a jump by 0.62 s.
		eyes.nextREMTimeMin = eyes.nextREMTimeMax = 0.5f;
		F();
		Quaternion first = l.localRotation;
		Scene.Run(0.4f);
		Assert.Equal(first, l.localRotation);
		Scene.Run(0.2f);
		Assert.NotEqual(first, l.localRotation);
		// The right eye jumps with the left one and keeps its 30 degree offset.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0) * l.localRotation, r.localRotation) < 0.01f);
		Assert.True(Quaternion.Angle(l.localRotation, Quaternion.identity) < 29);
	}

	static LipController Lip(int i)
	{
		GameObject fish = Scene.Creature("fish", new Vector3(i * 5, 5, 0));
		var lip = fish.AddComponent<LipController>();
		// The jaw bone is a child placed 0.5 ahead of the creature.
		lip.jawBone = Scene.Object("Jaw", new Vector3(i * 5, 5, 0.5f), fish.transform).transform;
		return lip;
	}

	/// <summary>
	/// Shut needs both the closed status and a jaw that is back within 0.5 degrees of rest.
	/// </summary>
	static bool Shut(LipController lip) { return lip.mouthStatus == MouthStatus.closed && Quaternion.Angle(lip.jawBone.localRotation, Quaternion.identity) < 0.5f; }

	[Fact]
	public void JawOpensNearTargetShutsAndBitesAtRandom()
	{
		BoidSystem s = Fish();
		LipController[] lips = { Lip(0), Lip(1), Lip(2) };
		// Only the first lip gets a ready distance of 5 and a bite distance of 1.
		lips[0].biteTargetMouthReadyDistance = 5;
		lips[0].biteTargetMouthBiteDistance = 1;
		foreach (LipController lip in lips)
		{
			lip.minBiteTime = lip.maxBiteTime = 3;
			lip.lipBoneOpenWaitTimeRange = Vector2.zero;
		}
		lips[2].randomBite = false;
		Pause(s);
		BoidType b = s.boid[0];
		b.mentalState = MentalState.targeting;
		Transform jaw = lips[0].jawBone;
		b.closestTargetPosition = jaw.position + new Vector3(0, 0, 3);
		// A target 3 away is inside the ready distance, so the jaw opens to 40 degrees around z.
		Scene.Run(0.4f);
		Assert.True(Quaternion.Angle(jaw.localRotation, Quaternion.Euler(0, 0, 40)) < 0.5f);
		// At 0.5 away, inside the bite distance, the jaw snaps shut.
		b.closestTargetPosition = jaw.position + new Vector3(0, 0, 0.5f);
		Scene.Run(0.2f);
		Assert.True(Shut(lips[0]));
		// At 2.92 s the random biter is still shut; at 3.52 s, past its 3 s bite time, it is
		// opening, and the lip with random bites off stays shut.
		Scene.Run(2.3f);
		Assert.True(Shut(lips[1]));
		Scene.Run(0.6f);
		Assert.Equal(MouthStatus.opening, lips[1].mouthStatus);
		Assert.True(Quaternion.Angle(lips[1].jawBone.localRotation, Quaternion.identity) > 5);
		Assert.True(Shut(lips[2]));
		Scene.Run(2);
		Assert.True(Shut(lips[1]));
	}

	[Fact]
	public void JawSoundsAsItOpensByMentalState()
	{
		BoidSystem s = Fish();
		GameObject prefab = new GameObject("Voice");
		prefab.AddComponent<AudioSource>();
		LipController lip = Lip(0);
		lip.soundSystem = true;
		lip.attackSound = AudioClip.Create("attack", 50, 1, 100, false);
		lip.idleSound = AudioClip.Create("idle", 50, 1, 100, false);
		lip.pitchRange = new Vector2(1, 1.2f);
		lip.customAudioSourcePrefab = prefab;
		lip.biteTargetMouthReadyDistance = 5;
		lip.minBiteTime = lip.maxBiteTime = 1;
		Pause(s);
		BoidType b = s.boid[0];
		// The voice is the last child added to the boid, made from the custom prefab.
		AudioSource voice = b.boidTransform.GetChild(b.boidTransform.childCount - 1).GetComponent<AudioSource>();
		b.mentalState = MentalState.targeting;
		b.closestTargetPosition = lip.jawBone.position + new Vector3(0, 0, 3);
		F();
		Assert.True(lip.mouthStatus == MouthStatus.opening && voice.clip == lip.attackSound && voice.isPlaying);
		// The attack sound plays at a pitch in the 1 to 1.2 range while targeting.
		Assert.InRange(voice.pitch, 1, 1.2f);
		b.mentalState = MentalState.fleeing;
		Scene.Run(1.1f);
		Assert.True(voice.clip == lip.idleSound && voice.isPlaying);
		// While fleeing, the idle sound's asserted pitch range is the 1 to 1.2 range times 1.5.
		Assert.InRange(voice.pitch, 1.5f, 1.8f);
	}

	[Fact]
	public void BiteHitsOnlyPreyTag()
	{
		GameObject biter = Scene.Box("Mouth", Vector3.zero, Vector3.one);
		// The mouth is a trigger with a kinematic rigidbody, so it gets trigger contacts with both
		// overlapping boxes.
		biter.GetComponent<BoxCollider>().isTrigger = true;
		biter.AddComponent<Rigidbody>().isKinematic = true;
		biter.AddComponent<BiteController>();
		GameObject food = Scene.Box("Prey", new Vector3(0, 0, 0.8f), Vector3.one), rock = Scene.Box("Rock", new Vector3(0, 0, -0.8f), Vector3.one);
		food.tag = "food";
		// Tags match case-sensitively, so "Food" takes no damage and only "food" takes 30.
		rock.tag = "Food";
		Prey prey = food.AddComponent<Prey>(), other = rock.AddComponent<Prey>();
		Scene.Run(0.2f);
		Assert.True(prey.taken == 30 && other.taken == 0);
	}

	static foodScript Food(Vector3 at, float life, float wait)
	{
		GameObject go = Scene.Object("Food", at);
		go.tag = "food";
		go.AddComponent<Renderer>();
		go.AddComponent<Rigidbody>().useGravity = false;
		var food = go.AddComponent<foodScript>();
		food.foodLife = life;
		food.minTimeForNextFood = wait;
		// The respawn wait is drawn between wait and twice wait.
		food.maxTimeForNextFood = wait * 2;
		return food;
	}

	[Fact]
	public void FoodHidesAndRespawnsInRange()
	{
		foodScript food = Food(new Vector3(0, 5, 0), 3, 1);
		Renderer r = food.GetComponent<Renderer>();
		// After its 3 s life the food is hidden and untagged, so boids no longer find it.
		Scene.Run(3.1f);
		Assert.True(!r.enabled && food.tag == "Untagged");
		// At 3.9 s the shortest 1 s wait has not yet passed, so it is still hidden.
		Scene.Run(0.8f);
		Assert.False(r.enabled);
		Scene.Run(1.3f);
		Assert.True(r.enabled && food.tag == "food");
		Vector3 p = food.transform.position;
		// The respawn lies within 20 of the start on x and z and up to 20 above it.
		Assert.True(Mathf.Abs(p.x) <= 20 && Mathf.Abs(p.z) <= 20 && p.y >= 5 && p.y <= 25);
	}

	[Fact]
	public void FoodDoubleClickPlacesIt()
	{
		Scene.Ground();
		Camera(new Vector3(0, 20, 0), 90);
		foodScript food = Food(new Vector3(30, 5, 30), 0.5f, 5);
		food.mouseClick = true;
		// The camera looks down from above the origin, and this mouse point hits the ground at the
		// origin.
		Host.MoveMouse(new Vector3(640, 360, 0));
		Scene.Run(0.6f);
		Assert.False(food.GetComponent<Renderer>().enabled);
		Host.ReleaseMouse(0);
		// Two clicks 0.4 s apart do not place the food, but the next click one frame later does.
		Scene.Run(0.4f);
		Host.ReleaseMouse(0);
		F();
		Assert.Equal(new Vector3(30, 5, 30), food.transform.position);
		Host.ReleaseMouse(0);
		F();
		Near(Vector3.zero, food.transform.position);
		// Placing the food also shows it, revives it and tags it again.
		Assert.True(food.GetComponent<Renderer>().enabled && food.alive && food.tag == "food");
		// The spawn that was waiting when the food was placed does not move it.
		food.foodLife = 100;
		Scene.Run(10);
		Near(Vector3.zero, food.transform.position);
	}

	[Fact]
	public void FoodIsPushedByNearBoids()
	{
		BoidSystem s = Fish();
		Scene.Creature("fish", new Vector3(2, 5, 0));
		// One boid is 2 away on +x and the other 6 away on +z.
		Scene.Creature("fish", new Vector3(0, 5, 6));
		foodScript food = Food(new Vector3(0, 5, 0), 100, 1);
		food.echoSystemScripts = new[] { s };
		Pause(s);
		Scene.Run(0.2f);
		Vector3 v = food.GetComponent<Rigidbody>().velocity;
		// The food moves only along -x, pushed away from the near boid and not at all by the far
		// one.
		Assert.True(v.x < -0.01f && v.y == 0 && v.z == 0);
	}

	// A 100 x 100 terrain whose height is x / 10.
	static void Slope()
	{
		var terrain = new GameObject("Terrain").AddComponent<Terrain>();
		terrain.terrainData = new TerrainData { size = new Vector3(100, 10, 100) };
		terrain.terrainData.SetHeights(0, 0, new float[,] { { 0, 1 }, { 0, 1 } });
	}

	[Fact]
	public void OldFoodFollowsHeldClickAndRespawns()
	{
		Slope();
		Scene.Ground();
		Camera cam = Camera(new Vector3(0, 20, 0), 90);
		var food = Scene.Object("Food", new Vector3(50, 0, 50)).AddComponent<foodScript_old>();
		// limit2D is set and the food follows a held mouse button.
		food.mouseClick = food.limit2D = true;
		food.minTimeForNextFood = food.maxTimeForNextFood = 1;
		F();
		Host.MoveMouse(new Vector3(640, 360, 0));
		Host.PressMouse(0);
		F();
		// Pressing the mouse button moves the food straight to the ground point under the mouse,
		// here the origin.
		Near(Vector3.zero, food.transform.position);
		Host.MoveMouse(cam.WorldToScreenPoint(new Vector3(5, 0, 3)));
		F();
		// Dragging while held keeps the food under the cursor.
		Near(new Vector3(5, 0, 3), food.transform.position);
		Host.ReleaseMouse(0);
		Host.MoveMouse(new Vector3(640, 360, 0));
		Scene.Run(0.8f);
		// After release it stays put until its 1 s respawn wait runs out.
		Near(new Vector3(5, 0, 3), food.transform.position);
		Scene.Run(0.2f);
		Vector3 p = food.transform.position;
		Assert.True(Mathf.Abs(p.x - 50) <= 20 && Mathf.Abs(p.z - 50) <= 20);
		// The respawn lands within 20 of the start on x and z, at the terrain height x / 10.
		Assert.Equal(p.x / 10, p.y, 3);
	}

	[Fact]
	public void WalkerLoopsPathOnTerrainPacingWalk()
	{
		Slope();
		GameObject walker = new GameObject("Walker");
		walker.AddComponent<Animation>().AddClip(new AnimationClip { length = 1 }, "Walk");
		var path = walker.AddComponent<pathfinder>();
		path.obj = walker;
		// The two waypoints lie 50 apart along x.
		path.waypoints = new[] { Scene.Object("A", new Vector3(10, 0, 10)).transform, Scene.Object("B", new Vector3(60, 0, 10)).transform };
		Scene.Run(1);
		// After 1 s the walker sits on the slope at height 15 / 10 = 1.5, facing +x.
		Near(new Vector3(15, 1.5f, 10), walker.transform.position);
		Turned(Vector3.right, walker.transform.forward);
		AnimationState walk = walker.GetComponent<Animation>()["Walk"];
		Assert.True(walk.enabled && walk.layer == 1 && walk.wrapMode == WrapMode.Loop);
		// The walk clip loops on layer 1 and plays at speed 2.5.
		Assert.Equal(2.5f, walk.speed, 2);
		Scene.Run(10);
		// After eleven seconds it is back between 10 and 20 on x, so the path repeats instead of
		// stopping at B.
		Assert.InRange(walker.transform.position.x, 10, 20);
	}

	[Fact]
	public void PathHolderDrawsOnlyWithTwoWaypoints()
	{
		var holder = new GameObject("Path").AddComponent<PathHolder>();
		// Drawing runs with two waypoints, with a single waypoint, and with gizmos turned off.
		holder.waypoints = new[] { holder.transform, holder.transform };
		holder.OnDrawGizmos();
		holder.waypoints = new[] { holder.transform };
		holder.OnDrawGizmos();
		holder.drawGizmos = false;
		holder.OnDrawGizmos();
	}

	static EchoSystemDebugger Debugger(out BoidSystem fish, out BoidSystem birds, out Camera cam)
	{
		// The camera looks along +z from 20 units behind the fish line.
		cam = Camera(new Vector3(0, 5, -20), 0);
		fish = Fish();
		for (int i = 0; i < 3; i++)
			Scene.Creature("fish", new Vector3(i * 8 - 8, 5, 0));
		birds = Fish("bird");
		Scene.Creature("bird", new Vector3(0, 15, 20));
		// The rock is a non-boid collider in front of the camera, used to check that clicking it
		// keeps the current selection.
		Scene.Box("Rock", new Vector3(-4, 5, -10), Vector3.one);
		return new GameObject("Debugger").AddComponent<EchoSystemDebugger>();
	}

	static bool Trail(BoidType b) { return b.boidTransform.GetComponent<TrailRenderer>() != null; }

	static void Key(string key) { Host.PressKey(key); F(); }

	[Fact]
	public void DebuggerKeysCycleBoidsTrailAndCamera()
	{
		EchoSystemDebugger dbg = Debugger(out BoidSystem fish, out BoidSystem birds, out Camera cam);
		// The eel species has no creatures.
		Fish("eel");
		dbg.mainCamType = 2;
		Scene.Run(1.1f);
		SmoothCameraOrbit orbit = cam.GetComponent<SmoothCameraOrbit>();
		SmoothLookAt look = cam.GetComponent<SmoothLookAt>();
		// Camera type 2 uses the look-at script on the selected boid, and only that boid has a
		// trail.
		Assert.True(dbg.activeBoid == fish.boid[0] && Trail(fish.boid[0]) && look.enabled && !orbit.enabled && orbit.distance == 20);
		// The eel system has no boids, so selecting it selects none.
		foreach (var (key, boid) in new[] { ("up", fish.boid[1]), ("down", fish.boid[0]), ("down", fish.boid[2]), ("right", birds.boid[0]), ("right", null), ("", fish.boid[0]), ("left", null), ("left", birds.boid[0]) })
		{
			if (key == "")
				Host.ReleaseMouse(1);
			Key(key);
			Assert.True(dbg.activeBoid == boid && look.target == boid?.boidTransform);
			// Exactly the selected boid, and no other, has a trail renderer.
			Assert.Equal(boid == null ? new BoidType[0] : new[] { boid }, fish.boid.Concat(birds.boid).Where(Trail));
		}
		dbg.mainCamType = 1;
		Key("up");
		// Camera type 1 uses the orbit script on the selected boid instead.
		Assert.True(orbit.enabled && !look.enabled && orbit.target == birds.boid[0].boidTransform);
		dbg.mainCamType = 0;
		Key("up");
		Assert.True(!orbit.enabled && !look.enabled);
		// Camera type 0 turns both scripts off and puts the camera back at its start.
		Near(new Vector3(0, 5, -20), cam.transform.position);
	}

	[Fact]
	public void DebuggerPicksClickedBoidAndShowsOverlay()
	{
		EchoSystemDebugger dbg = Debugger(out BoidSystem fish, out _, out Camera cam);
		Scene.Run(1.1f);
		foreach (Vector3 at in new[] { fish.boid[2].pos, new Vector3(-4, 5, -10) })
		{
			Host.MoveMouse(cam.WorldToScreenPoint(at));
			Host.PressMouse(0);
			F();
			// Clicking the rock leaves the fish that was clicked before still selected.
			Assert.Same(fish.boid[2], dbg.activeBoid);
		}
		Assert.Empty(Host.LastGui);
		// The o key toggles a label showing the boid's name and its mental state.
		Key("o");
		Assert.Contains(Host.LastGui, d => d.kind == "Label" && d.text.Contains(fish.boid[2].name) && d.text.Contains("mentalStat: resting"));
		Key("o");
		Assert.Empty(Host.LastGui);
	}

	[Fact]
	public void NavMeshBoidFollowsItsPathAndTheOverlayCountsItsPoints()
	{
		EchoSystemDebugger dbg = Debugger(out BoidSystem fish, out _, out _);
		fish.useNavMesh = true;
		Scene.Run(1.1f);
		BoidType b = dbg.activeBoid;
		b.mentalTimer = 0;
		Vector3 goal = b.pos + new Vector3(10, 0, 0);
		// With the nav mesh on, path following steers with a positive component toward a goal 10
		// units away along x.
		Assert.True(Vector3.Dot(b.PathFollow(goal, 1, MentalState.targeting), goal - b.pos) > 0);
		Key("o");
		Assert.Contains(Host.LastGui, d => d.kind == "Label" && d.text.Contains("navPoints 2"));
	}

	static TargetManagerGUI Markers(Vector3 at, out GUITexture[] marks)
	{
		// The three markers sit 2 units left, right and above the centre.
		marks = new[] { Vector3.left * 2, Vector3.right * 2, Vector3.up * 2 }.Select(p => Scene.Object("Mark", at + p).AddComponent<GUITexture>()).ToArray();
		var gui = Scene.Object("Targets", at).AddComponent<TargetManagerGUI>();
		gui.targetTransform = marks;
		gui.audioSource = gui.gameObject.AddComponent<AudioSource>();
		gui.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		gui.audioClip = new[] { AudioClip.Create("show", 10, 1, 100, false), AudioClip.Create("hide", 10, 1, 100, false) };
		return gui;
	}

	[Fact]
	public void MarkersShowAndHideWithSounds()
	{
		Vector3 at = new Vector3(10, 5, 0);
		TargetManagerGUI gui = Markers(at, out GUITexture[] marks);
		AudioSource a = gui.audioSource;
		Vector3[] shown = marks.Select(m => m.transform.position).ToArray();
		F();
		// After the first frame the markers are pulled in to 0.5 to 2 units from the centre.
		Assert.All(marks, m => Assert.InRange((m.transform.position - at).magnitude, 0.5f, 2));
		Scene.Run(1);
		for (int i = 0; i < 3; i++)
			Near(shown[i], marks[i].transform.position);
		Assert.All(marks, m => Assert.Equal(1, m.color.a, 2));
		gui.Hide();
		Assert.True(a.clip == gui.audioClip[1] && a.isPlaying);
		F();
		// guiAlpha restarts at 0 after Hide and rises to 1 over 1 s.
		Assert.Equal(0, gui.guiAlpha);
		Scene.Run(1);
		Assert.Equal(1, gui.guiAlpha, 2);
		for (int i = 0; i < 3; i++)
			Near(shown[i] + (shown[i] - at - Vector3.up * 2 / 3) * 1.5f, marks[i].transform.position);
		Assert.All(marks, m => Assert.Equal(0, m.color.a, 2));
		gui.Show();
		Assert.Same(gui.audioClip[0], a.clip);
		Scene.Run(1);
		gui.StartCoroutine(gui.HideAndShow());
		// HideAndShow hides at once with the hide clip and shows again within 0.3 s with the show
		// clip.
		Assert.True(gui.targetState == TargetState.hide && a.clip == gui.audioClip[1]);
		Scene.Run(0.3f);
		Assert.True(gui.targetState == TargetState.show && a.clip == gui.audioClip[0] && a.isPlaying);
	}

	[Fact]
	public void GraphPlotsBothSeriesAndWrapsWhenFull()
	{
		Graph g = new GameObject("Graph").AddComponent<GraphView>().graph;
		Host.Run(6, 0.02f);
		// After six frames five values have been counted.
		Assert.Equal(5, g.count);
		Assert.Equal(Color.red, g.bgImage.GetPixel(30, 64));
		Assert.Equal(Color.green, g.bgImage.GetPixel(120, 192));
		Assert.Equal(new Color(0, 0, 0, 0), g.bgImage.GetPixel(30, 100));
		Host.Run(5, 0.02f);
		// After eleven frames the count has wrapped to 0 and the red pixel is cleared.
		Assert.Equal(0, g.count);
		Assert.Equal(new Color(0, 0, 0, 0), g.bgImage.GetPixel(30, 64));
	}

	[Fact]
	public void StabilizerUprightsATiltedBody()
	{
		GameObject go = new GameObject("Body");
		go.transform.rotation = Quaternion.Euler(60, 0, 0);
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<RigidBodyStabilizer>();
		// Starting tilted 60 degrees, the body is upright after 4 s and stays within 15 degrees of
		// upright for the next 100 frames.
		Scene.Run(4);
		for (int f = 0; f < 100; f++)
		{
			F();
			Assert.InRange(Vector3.Angle(go.transform.up, Vector3.up), 0, 15);
		}
	}
}
