/*
 * Tests of the project's animation scripts, run on the stub player loop. Each test starts from an
 * empty scene, builds creatures, boid systems and bone chains through the Scene helpers, then
 * advances frames and checks clip names, normalized times, Animator parameters and bone rotations.
 * The helpers set up a deer herd that targets food, a deer with legacy clips or with an Animator,
 * wandering schools of birds or fish, and chains of nested bones. Several tests run a frame of
 * zero length followed by a normal frame, then check that no NaN shows up in the script's fields
 * or bone rotations.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static AnimalType;
using static MentalState;

public class AnimationTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with an empty scene and with
	/// time, input and GUI reset.
	/// </summary>
	public AnimationTests() { Host.NewScene(); }

	// Walking deer that run to anything tagged "food".
	static BoidSystem Herd()
	{
		Scene.Ground();
		// The boundary is centred at y 4.5 and is 11 high, so it spans y from -1 to 10.
		BoidSystem system = Scene.Species("deer", Scene.Boundary(new Vector3(0, 4.5f, 0), new Vector3(60, 11, 60)), MovementType.rigidbody, walking);
		system.groundOffset = 0.5f;
		system.targetSystem = system.priorTargetTrigger = true;
		system.targetTag = new[] { "food" };
		system.targetCount = 1;
		return system;
	}

	static EchoSytemAnimation Deer(bool mecanim = false)
	{
		GameObject deer = Scene.Creature("deer", new Vector3(0, 0.25f, 0));
		EchoSytemAnimation a = deer.AddComponent<EchoSytemAnimation>();
		a.mechanim = mecanim;
		// With mecanim the deer has an Animator playing "Blend Tree". Otherwise it gets six legacy
		// clips whose names match the *AnimName fields set below, so Playing can report them by
		// name.
		if (mecanim)
			deer.AddComponent<Animator>().Play("Blend Tree");
		else
		{
			Animation animation = deer.AddComponent<Animation>();
			foreach (string clip in new[] { "Idle", "Walk", "Run", "Attack", "Die", "Jump" })
				animation.AddClip(new AnimationClip(), clip);
		}
		a.idleAnimName = "Idle"; a.walkAnimName = "Walk"; a.runAnimName = "Run";
		a.attackAnimName = "Attack"; a.dieAnimName = "Die"; a.jumpAnimName = "Jump";
		return a;
	}

	// One frame, then the species stops, so the boid keeps the state the test gives it.
	static BoidType Frozen(BoidSystem system)
	{
		Frame();
		system.active = false;
		return system.boid[0];
	}

	static void Frame() { Host.Frame(0.02f); }

	static void Food() { Scene.Object("food", new Vector3(20, 0.25f, 0)).tag = "food"; }

	/// <summary>
	/// Joins the names of every enabled state in order. "Run" therefore means Run is the only
	/// enabled clip, while two enabled clips would read, for example, "Idle,Run".
	/// </summary>
	static string Playing(Component c) { return string.Join(",", c.GetComponent<Animation>().states.Where(s => s.enabled).Select(s => s.name)); }

	/// <summary>
	/// Horizontal speed with y ignored; for example, realVelocity (3, -1, 4) gives 5.
	/// </summary>
	static float Ground(BoidType boid) { return new Vector2(boid.realVelocity.x, boid.realVelocity.z).magnitude; }

	/// <summary>
	/// Wraps the local yaw into -180..180; for example, 350 degrees reads as -10, so range checks
	/// can cover swings to both sides.
	/// </summary>
	static float Yaw(Transform t) { return Mathf.DeltaAngle(0, t.localEulerAngles.y); }

	/// <summary>
	/// The angle in degrees from the given rotation, or from identity when none is given, so 0
	/// means the bone is at rest.
	/// </summary>
	static float Turned(Quaternion q, Quaternion? from = null) { return Quaternion.Angle(q, from ?? Quaternion.identity); }

	/// <summary>
	/// Builds count nested children named name1, name2 and so on, each offset by step from its
	/// parent. With count 4 and withRoot false it returns Spine1..Spine4; with withRoot true the
	/// root comes first.
	/// </summary>
	static Transform[] Chain(Transform root, string name, int count, Vector3 step, bool withRoot = false)
	{
		var bones = new Transform[count + 1];
		bones[0] = root;
		for (int i = 1; i <= count; i++)
			bones[i] = Scene.Object(name + i, bones[i - 1].position + step, bones[i - 1]).transform;
		return bones.Skip(withRoot ? 0 : 1).ToArray();
	}

	[Fact]
	public void DeerIdlesThenRunsToFood()
	{
		BoidSystem system = Herd();
		EchoSytemAnimation deer = Deer();
		Scene.Run(0.3f);
		Assert.Equal("Idle", Playing(deer));
		Food();
		Scene.Run(2);
		Assert.Equal("Run", Playing(deer));
		AnimationState run = deer.GetComponent<Animation>()["Run"];
		float phase = run.normalizedTime;
		Frame();
		// The run phase is expected to grow by ground speed × runAnimCoefficient × 0.02 per frame,
		// using the speed from the frame just run; for example, speed 5 with a coefficient of 0.2
		// adds 0.02.
		Assert.Equal(phase + Ground(system.boid[0]) * deer.runAnimCoefficient * 0.02f, run.normalizedTime, 1e-5f);
	}

	/// <summary>
	/// Each row lists alive, grounded, mental state, arrived, x speed, and the one clip expected. A
	/// dead deer plays Die, an airborne one plays Jump, and a grounded targeting deer plays Attack
	/// or Idle when slow, depending on arrived, or Walk at 0.3. A wandering deer at 0.8 plays Run.
	/// </summary>
	[Theory]
	[InlineData(false, true, resting, false, 0f, "Die")]
	[InlineData(true, false, resting, false, 0.3f, "Jump")]
	[InlineData(true, true, targeting, true, 0.05f, "Attack")]
	[InlineData(true, true, targeting, false, 0.05f, "Idle")]
	[InlineData(true, true, targeting, true, 0.3f, "Walk")]
	[InlineData(true, true, wandering, false, 0.8f, "Run")]
	public void LegacyClipFollowsState(bool alive, bool grounded, MentalState state, bool arrived, float speed, string clip)
	{
		BoidSystem system = Herd();
		EchoSytemAnimation deer = Deer();
		BoidType boid = Frozen(system);
		boid.alive = alive;
		boid.isGrounded = grounded;
		boid.mentalState = state;
		boid.arrived = arrived;
		boid.realVelocity = new Vector3(speed, 0, 0);
		Scene.Run(0.4f);
		Assert.Equal(clip, Playing(deer));
		// playAnimations is expected to follow alive.
		Assert.Equal(alive, deer.playAnimations);
	}

	[Fact]
	public void RunningDeerStepsOncePerHalfCycle()
	{
		Herd();
		EchoSytemAnimation deer = Deer();
		deer.soundSystem = true;
		deer.customAudioSourcePrefab = Scene.Object("step source", Vector3.zero);
		deer.customAudioSourcePrefab.AddComponent<AudioSource>();
		// The step clip is 441 samples at 44100 Hz, which is 0.01 s.
		deer.walkSound = AudioClip.Create("step", 441, 1, 44100, false);
		Food();
		Scene.Run(2);
		AudioSource source = deer.boidAnim.walkAudioSource;
		Assert.Same(deer.transform, source.transform.parent);
		AnimationState run = deer.GetComponent<Animation>()["Run"];
		bool was = run.normalizedTime % 1 >= 0.5f;
		int steps = 0;
		for (int i = 0; i < 150; i++)
		{
			Frame();
			bool now = run.normalizedTime % 1 >= 0.5f;
			// The step source must play exactly on frames where the run phase crosses the
			// half-cycle mark, going either from below 0.5 to above it or wrapping past 1, and on
			// no other frame.
			Assert.Equal(now != was, source.isPlaying);
			was = now;
			steps += source.isPlaying ? 1 : 0;
		}
		// 150 frames of 0.02 s cover 3 s of running.
		Assert.InRange(steps, 2, 3);
	}

	[Fact]
	public void MecanimFollowsRestThenRunAndDeath()
	{
		BoidSystem system = Herd();
		// A fixed 3 s lifetime: 0.5 + 2 + 0.6 = 3.1 s of frames run past it, so Die is expected at
		// the end.
		system.minLifeTime = system.maxLifeTime = 3;
		Animator animator = Deer(true).GetComponent<Animator>();
		Scene.Run(0.5f);
		Assert.Equal(resting, system.boid[0].mentalState);
		Assert.Equal(0f, animator.GetFloat("Forward"));
		Assert.Equal(0f, animator.speed);
		Assert.True(animator.GetBool("OnGround"));
		Food();
		Scene.Run(2);
		BoidType boid = system.boid[0];
		// Forward is expected to be horizontal speed over currentMaxSpeed and to lie in 0.5..1.
		// Turn is the atan2, in radians, of the velocity in the boid's local frame, so straight
		// ahead gives 0. Animator speed is expected to be half of Forward.
		float forward = Ground(boid) / boid.currentMaxSpeed;
		Assert.InRange(forward, 0.5f, 1);
		Assert.Equal(forward, animator.GetFloat("Forward"), 1e-5f);
		Vector3 local = boid.boidTransform.InverseTransformDirection(boid.realVelocity);
		Assert.Equal(Mathf.Atan2(local.x, local.z), animator.GetFloat("Turn"), 1e-5f);
		Assert.Equal(forward * 0.5f, animator.speed, 1e-5f);
		Assert.False(animator.GetBool("Eat") || animator.GetBool("Die"));
		animator.Play("Idle");
		animator.speed = 3;
		Scene.Run(0.6f);
		// Once the deer is dead, the speed of 3 set by the test is expected to stay as it is.
		Assert.Equal(3, animator.speed);
		Assert.True(animator.GetBool("Die"));
	}

	// Wanderers that rest a second after each second of wandering.
	static BoidSystem School(string tag, AnimalType animal, int count)
	{
		BoidSystem system = Scene.Species(tag, Scene.Boundary(new Vector3(0, 10, 0), new Vector3(40, 20, 40)), MovementType.rigidbody, animal);
		system.wanderSystem = true;
		// Min and max are both 1, so each wander and each rest lasts exactly 1 s.
		system.durationRangeWander = system.durationRangeRest = new Vector2(1, 1);
		for (int i = 0; i < count; i++)
			Scene.Creature(tag, new Vector3(i * 3, 10, 0)).AddComponent<Animation>().AddClip(new AnimationClip(), "Fly");
		return system;
	}

	[Fact]
	public void BirdsFlapEachOnItsOwnFasterInSharpTurnsAndWrap()
	{
		BoidSystem system = School("bird", flying, 2);
		var flight = system.gameObject.AddComponent<EchoSytemFligtAnimation>();
		flight.flightAnimName = "Fly";
		// The first frame comes before boidAnimArray is read.
		Frame();
		AnimationState[] fly = flight.boidAnimArray.Select(b => b.flightAnim).ToArray();
		int wraps = 0;
		for (int frame = 0; frame < 20; frame++)
		{
			float[] before = fly.Select(s => s.normalizedTime).ToArray();
			Frame();
			for (int i = 0; i < 2; i++)
			{
				// Each frame is expected to add 0.3 to the flap phase, plus 0.002 when the turn
				// exceeds 25 degrees either way, and to wrap past 1; for example, 0.85 + 0.3 =
				// 1.15 reads as 0.15. At 0.3 per frame, 20 frames make about six wraps per bird.
				float expected = before[i] + 0.3f + (Mathf.Abs(system.boid[i].deltaTurn) > 25 ? 0.002f : 0);
				wraps += expected > 1 ? 1 : 0;
				Assert.Equal(expected > 1 ? expected - 1 : expected, fly[i].normalizedTime, 1e-4f);
			}
		}
		Assert.True(wraps >= 8);
		system.active = false;
		// The rows show the following. Turns of 30 and -30 both add 0.302. A turn of 20 adds only
		// 0.3. Starting at 0.8, the phase wraps to 0.1. A dive at 200 units per second down moves
		// the phase from 0.75 back to 0.74.
		foreach ((float turn, float dive, float from, float to) in new[] { (30f, 0f, 0.1f, 0.402f), (-30f, 0f, 0.1f, 0.402f), (20f, 0f, 0.1f, 0.4f), (0f, 0f, 0.8f, 0.1f), (0f, 200f, 0.75f, 0.74f) })
		{
			system.boid[0].deltaTurn = turn;
			system.boid[0].vel = new Vector3(0, -dive, 0);
			fly[0].normalizedTime = from;
			Frame();
			Assert.Equal(to, fly[0].normalizedTime, 1e-4f);
		}
	}

	[Fact]
	public void FishSwingTailAndHeadWhileSwimmingAndAgainAfterRest()
	{
		BoidSystem system = School("fish", swimming, 2);
		var animator = system.gameObject.AddComponent<ProceduralFishAnimator>();
		// With 1 s of wandering then 1 s of rest, the checks come at 0.3 s (wandering), 1.5 s
		// (resting) and 2.5 s (wandering again).
		foreach ((float seconds, MentalState state) in new[] { (0.3f, wandering), (1.2f, resting), (1f, wandering) })
		{
			Scene.Run(seconds);
			for (int i = 0; i < 2; i++)
			{
				BoidFish fish = animator.boidFishArray[i];
				Assert.Equal(state, system.boid[i].mentalState);
				float tail = Yaw(fish.tailBone);
				Frame();
				// The tail must move over a frame only while wandering, must stay within ±10
				// degrees, and the head yaw must be 0.6 of the tail yaw; for example, a tail at 10
				// gives a head at 6.
				Assert.Equal(state == wandering, tail != Yaw(fish.tailBone));
				Assert.InRange(Yaw(fish.tailBone), -10, 10);
				Assert.Equal(0.6f * Yaw(fish.tailBone), Yaw(fish.headBone), 1e-3f);
			}
		}
	}

	[Fact]
	public void NewbornsAreAnimatedAndRemovedBoidsLeaveNoEntry()
	{
		BoidSystem system = School("fish", swimming, 0);
		GameObject prefab = Scene.Creature("fish", new Vector3(0, 10, 0));
		// The inactive creature serves as the template in boidGameObjects.
		prefab.SetActive(false);
		system.boidGameObjects = new[] { prefab };
		system.instanceCount = 2;
		system.durationRangeWander = new Vector2(100, 100);
		system.birthSystem = true;
		// Births come every 0.5 s, up to 4 boids. Each boid lives 1 s, with a decomposeTime of
		// 0.2.
		system.birthTimeMin = system.birthTimeMax = 0.5f;
		system.maxBoidCount = 4;
		system.minLifeTime = system.maxLifeTime = 1;
		system.decomposeTime = 0.2f;
		var animator = system.gameObject.AddComponent<ProceduralFishAnimator>();
		var heads = system.gameObject.AddComponent<EchoSystemHeadController>();
		Frame();
		BoidType[] first = system.boid.ToArray();
		// The two newborns live on alone once the first two are removed.
		system.minLifeTime = system.maxLifeTime = 100;
		Scene.Run(0.7f);
		system.birthSystem = false;
		Scene.Run(0.7f);
		// By 1.4 s none of the first boids remain and exactly two do, so index i in system.boid
		// and in both animators' arrays must refer to the same newborn.
		Assert.Empty(first.Intersect(system.boid));
		Assert.Equal(2, system.boid.Count);
		// Held still, each newborn keeps swimming in place and looks 45 degrees to its right.
		system.active = false;
		foreach (BoidType b in system.boid)
			b.wanderTargetPos = b.pos + b.boidTransform.TransformDirection(new Vector3(5, 0, 5));
		float[] least = new float[system.boid.Count], most = new float[system.boid.Count], head = new float[system.boid.Count];
		for (int frame = 0; frame < 20; frame++)
		{
			Frame();
			for (int i = 0; i < system.boid.Count; i++)
			{
				Transform boid = system.boid[i].boidTransform;
				BoidFish fish = animator.boidFishArray[i];
				Assert.True(fish.tailBone.IsChildOf(boid) && heads.boidFishArray[i].headTransform.IsChildOf(boid));
				// The rest rotations recorded for each newborn's tail and head bones must be
				// identity, to 3 decimals.
				Assert.Equal(0, Turned(fish.tailBoneDefaultRotation) + Turned(heads.boidFishArray[i].headBoneDefaultRotation), 3);
				Assert.InRange(Yaw(fish.tailBone), -10, 10);
				least[i] = Mathf.Min(least[i], Yaw(fish.tailBone));
				most[i] = Mathf.Max(most[i], Yaw(fish.tailBone));
				head[i] = Mathf.Max(head[i], Turned(fish.headBone.localRotation));
			}
		}
		// Over 20 frames, each tail must swing more than 2 degrees in total, and each head must
		// turn more than 30 degrees toward the target set above.
		Assert.All(most.Zip(least, (a, b) => a - b), swing => Assert.True(swing > 2));
		Assert.All(head, turn => Assert.True(turn > 30));
	}

	[Fact]
	public void RotatorShakesEachBoidsFirstChild()
	{
		BoidSystem system = School("fish", swimming, 2);
		system.gameObject.AddComponent<EchoSystemBoidRotator>();
		Transform[] meshes = GameObject.FindGameObjectsWithTag("fish").Select(f => f.transform.GetChild(0)).ToArray();
		float[] most = new float[2];
		for (int frame = 0; frame < 50; frame++)
		{
			Frame();
			for (int i = 0; i < 2; i++)
			{
				// The first child of every tagged fish must stay within 15 degrees of rest (15.01
				// allows for rounding) and, at some point in 50 frames, turn more than 2 degrees.
				Assert.InRange(Turned(meshes[i].localRotation), 0, 15.01f);
				most[i] = Mathf.Max(most[i], Turned(meshes[i].localRotation));
			}
		}
		Assert.All(most, m => Assert.True(m > 2));
	}

	static FishSinusMovement Sinus(GameObject fish, Transform[] bones)
	{
		var sinus = fish.AddComponent<FishSinusMovement>();
		sinus.rootBone = fish.transform;
		sinus.bones = bones;
		sinus.idleSwimming = 1;
		return sinus;
	}

	[Fact]
	public void SineWaveRunsDownTheGivenBones()
	{
		GameObject fish = Scene.Object("fish", Vector3.zero);
		FishSinusMovement sinus = Sinus(fish, Chain(fish.transform, "Spine", 4, Vector3.back));
		Scene.Run(0.6f);
		// The test counts the 0.6 s run as 30 frames of 0.02 s. Bone i is expected at amplitude ×
		// rotationCoefficient × sin(π(i/3 − t)), so the phase lag runs from 0 at Spine1 to π at
		// Spine4.
		float amplitude = sinus.amplitude * sinus.rotationCoefficient, time = 30 * 0.02f * sinus.frequency;
		for (int i = 0; i < 4; i++)
		{
			Quaternion turn = Quaternion.Inverse(fish.transform.rotation) * sinus.bones[i].rotation;
			Assert.Equal(amplitude * Mathf.Sin(Mathf.PI * (i / 3f - time)), Mathf.DeltaAngle(0, turn.eulerAngles.y), 0.01f);
		}
		// A paused frame leaves the wave as it is.
		Host.Frame(0);
		Frame();
		// The NaN check comes after a normal frame that follows the paused one.
		Assert.False(float.IsNaN(sinus.rotationCoefficient) || float.IsNaN(sinus.bones[3].localRotation.y));
	}

	[Fact]
	public void AutoFindTakesTheNumberedChainAfterTheObjectItself()
	{
		GameObject fish = Scene.Object("fish", Vector3.zero);
		Transform[] chain = Chain(fish.transform, "Bone", 3, Vector3.back, true);
		// Bone9 hangs under Bone3 but breaks the numbering, so the expected bones are the object
		// itself plus Bone1..Bone3.
		Scene.Object("Bone9", Vector3.zero, chain[3]);
		FishSinusMovement sinus = Sinus(fish, null);
		sinus.autoFindStartTransform = fish.transform;
		sinus.autoFindBone = true;
		Frame();
		Assert.Equal(chain, sinus.bones);
	}

	[Fact]
	public void TentaclesSwayByNoiseAroundTheirRestPose()
	{
		GameObject squid = Scene.Object("squid", new Vector3(0, 5, 0));
		var tentacles = squid.AddComponent<Tentacles>();
		Transform[] bones = tentacles.bones = Chain(squid.transform, "Tentacle", 2, Vector3.down);
		tentacles.noiseFrequency = 10;
		// Sway is only about local x with an amount of 4. The checks below require the local right
		// axis to stay within 0.1 degrees, the x angle to move by more than 1 degree over 50
		// frames, and the x angle to stay within ±10.01.
		tentacles.amountVector = new Vector3(4, 0, 0);
		var sway = new float[2, 50];
		for (int frame = 0; frame < 50; frame++)
		{
			Frame();
			for (int i = 0; i < 2; i++)
			{
				sway[i, frame] = Mathf.DeltaAngle(0, bones[i].localEulerAngles.x);
				Assert.True(Vector3.Angle(bones[i].localRotation * Vector3.right, Vector3.right) < 0.1f);
			}
		}
		for (int i = 0; i < 2; i++)
		{
			float[] x = Enumerable.Range(0, 50).Select(f => sway[i, f]).ToArray();
			Assert.True(x.Max() - x.Min() > 1 && x.Max() < 10.01f && x.Min() > -10.01f);
		}
		Host.Frame(0);
		Frame();
		Assert.False(float.IsNaN(bones[1].localRotation.x));
	}

	[Fact]
	public void FinsFlapOnlyOnTurnsAboveTheThreshold()
	{
		GameObject fish = Scene.Object("fish", Vector3.zero);
		var flapper = fish.AddComponent<Flapper>();
		Transform left = flapper.leftBone = Scene.Object("left fin", Vector3.left, fish.transform).transform;
		Transform right = flapper.rightBone = Scene.Object("right fin", Vector3.right, fish.transform).transform;
		// Rotates the fish about world y by rate degrees per second, for 0.02 s per frame; for
		// example, 150 gives 3 degrees per frame.
		Action<float, int> turn = (rate, frames) =>
		{
			for (int frame = 0; frame < frames; frame++)
			{
				fish.transform.Rotate(new Vector3(0, rate * 0.02f, 0), Space.World);
				Frame();
			}
		};
		turn(20, 20);
		// At 20 degrees per second neither fin moves. At 150 only the left fin flaps; after 30
		// still frames, at -150 the right fin flaps.
		Assert.Equal(0, Turned(left.localRotation) + Turned(right.localRotation));
		turn(150, 10);
		Assert.True(Turned(left.localRotation) > 5);
		Assert.Equal(0, Turned(right.localRotation));
		turn(0, 30);
		turn(-150, 10);
		Assert.True(Turned(right.localRotation) > 5);
		Host.Frame(0);
		turn(0, 1);
		// A frame of zero length, then one frame without turning, must leave speed and the fin
		// rotation as numbers rather than NaN.
		Assert.False(float.IsNaN(flapper.speed) || float.IsNaN(right.localRotation.x));
	}

	// How far the first child turns while the root moves sideways, and is off its rest at the end.
	static (float moving, float after) Sway(Transform[] bones)
	{
		Scene.Run(0.4f);
		Vector3 rest = bones[1].right;
		for (int frame = 0; frame < 10; frame++)
		{
			bones[0].position += new Vector3(0, 0, 0.2f);
			Frame();
		}
		float moving = Vector3.Angle(bones[1].right, rest);
		Scene.Run(3);
		Vector3 settled = bones[1].right;
		Frame();
		Assert.InRange(Vector3.Angle(bones[1].right, settled), 0, 1);
		return (moving, Vector3.Angle(bones[1].right, rest));
	}

	/// <summary>
	/// Returns the root, Tail1 and Tail2, laid out along +x, so bones[1] is Tail1.
	/// </summary>
	static Transform[] Tail() { return Chain(Scene.Object("root", Vector3.zero).transform, "Tail", 2, Vector3.right, true); }

	[Fact]
	public void SpringBonesTrailTheMovingRootAndSettleBack()
	{
		Transform[] bones = Tail();
		bones[0].gameObject.AddComponent<BoneSpringer>().@object = bones;
		(float moving, float after) = Sway(bones);
		Assert.True(moving > 10 && after < 1);
	}

	[Fact]
	public void NewSpringBonesTrailTheMovingRootAndHoldStill()
	{
		Transform[] bones = Tail();
		bones[0].gameObject.AddComponent<NewBoneSpringer>().@object = bones;
		Quaternion rest = bones[1].rotation;
		Frame();
		// The first frame from rest may turn Tail1 by less than 0.5 degrees. For this springer
		// only the swing while moving is checked, not the angle after settling.
		Assert.True(Turned(bones[1].rotation, rest) < 0.5f);
		Assert.True(Sway(bones).moving > 10);
	}

	[Fact]
	public void TailBoneNewTrailsTheMovingRootWithTheGivenBank()
	{
		Transform[] bones = Tail();
		var tail = new TailBoneNew();
		tail.Init(3, 0.1f, 0.1f, bones);
		tail.Reset();
		tail.Move(15, Vector3.zero);
		Vector3 rest = bones[1].forward;
		// One Move with 15 is expected to set Tail1's world z angle to 15 degrees.
		Assert.Equal(15f, bones[1].eulerAngles.z, 0.01f);
		for (int frame = 0; frame < 10; frame++)
		{
			bones[0].position += new Vector3(0, 0, 0.2f);
			tail.Move(15, Vector3.zero);
		}
		Assert.True(Vector3.Angle(bones[1].forward, rest) > 10);
	}

	[Fact]
	public void BonesAreFoundDepthFirstAmongDescendants()
	{
		Transform root = Scene.Object("eye", Vector3.zero).transform;
		Transform deep = Chain(root, "eye", 2, Vector3.zero).Last();
		deep.name = "eye";
		deep.localRotation = Quaternion.Euler(0, 30, 0);
		Scene.Object("eye", Vector3.zero, root);
		// The root's first child chain holds eye1 and the renamed "eye" below it, and a direct
		// child named "eye" is added after. findBone must return the nested one, which is found
		// before the later sibling, and must not return the starting transform itself. From deep
		// it finds nothing, since deep has no children.
		Assert.Same(deep, BoneType.findBone(root, "eye"));
		Assert.Null(BoneType.findBone(deep, "eye"));
		var bone = new BoneType();
		foreach (string name in new[] { "", "_left", "_right", "eye" })
		{
			bone.transform = root;
			BoneType.initBone(name, root, bone);
			// Names "", "_left" and "_right" leave the bone on root. "eye" moves it to deep and
			// takes deep's 30-degree local rotation as the default.
			Assert.Same(name == "eye" ? deep : root, bone.transform);
		}
		Assert.Equal(deep.localRotation, bone.defaultRotation);
		TextWriter console = Console.Out;
		var log = new StringWriter();
		// The message is read by swapping Console.Out, and the finally block restores it even when
		// initBone throws.
		Console.SetOut(log);
		try { BoneType.initBone("jaw", root, bone); }
		finally { Console.SetOut(console); }
		Assert.Null(bone.transform);
		Assert.Contains("jaw not found.", log.ToString());
	}

	[Fact]
	public void BoneAnimateHelpersOffsetTheRestPose()
	{
		Transform jaw = Scene.Object("jaw", Vector3.zero).transform;
		jaw.localRotation = Quaternion.Euler(10, 0, 0);
		var bone = new BoneType();
		BoneType.initBone(jaw, bone);
		Frame();
		foreach (float swing in new[] { 20f, 40f, 20f, 0f })
		{
			bone.animatePingPongBone(new Vector3(0, 40, 0), 25);
			// With a rest of 10 degrees about x, successive ping-pong calls over a 40-degree yaw
			// range are expected to give yaw 20, 40, 20 and then 0.
			Assert.InRange(Turned(jaw.localRotation, Quaternion.Euler(10, swing, 0)), 0, 0.01f);
		}
		bone.animateAddLineerBone(new Vector3(0, 0, 30));
		Assert.InRange(Turned(jaw.localRotation, Quaternion.Euler(10, 0, 30)), 0, 0.01f);
		bone.animateLineer(Vector3.zero, new Vector3(0, 40, 0), new Vector3(0.25f, 1, 1));
		// Expected is a quarter of the 40-degree yaw, so 10 degrees, applied after the rest pose.
		Assert.InRange(Turned(jaw.localRotation, Quaternion.Euler(10, 0, 0) * Quaternion.Euler(0, 10, 0)), 0, 0.01f);
	}

	[Fact]
	public void AnimatorsWrapAnglesIntoZeroTo360()
	{
		GameObject go = Scene.Object("rig", Vector3.zero);
		Func<float, float>[] wraps = { go.AddComponent<BoneSpringer>().correctangle, go.AddComponent<NewBoneSpringer>().correctangle, go.AddComponent<ProceduralFishAnimator>().correctangle, go.AddComponent<EchoSystemBoidRotator>().correctangle };
		foreach (Func<float, float> wrap in wraps)
			Assert.Equal(new float[] { 330, 5, 360, 0, 90 }, new float[] { -30, 725, 360, -360, 90 }.Select(wrap));
	}
}
