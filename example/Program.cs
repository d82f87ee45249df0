// The host's part of a Unity player, done by hand: builds in code the small scene a user of these
// scripts would set up in the editor, then runs about ten simulated seconds through the stand-in.
using UnityEngine;

static class Program
{
	/// <summary>
	/// Makes a named object on the named layer, at position, with a BoxCollider whose size is set
	/// to size.
	/// </summary>
	static GameObject Box(string name, Vector3 position, Vector3 size, string layer)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	/// <summary>
	/// The parent is set before localPosition, so the offset is measured from the parent: for
	/// example, Head sits 0.4 ahead of its Mothership along local z.
	/// </summary>
	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static void Main()
	{
		Host.NewScene();

		// The boundary box is 40 by 20 by 40 and centered at y 10, so it spans x and z from -20 to
		// 20 and y from 0 to 20. The ground slab is centered at y -0.5 with height 1, so its top
		// face lies at y 0.
		GameObject cube = Box("BoundaryCube", new Vector3(0, 10, 0), new Vector3(40, 20, 40), "BoundaryCube");
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60), "Ground");

		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 10, -40);

		var species = new GameObject("Fish");
		BoidSystem boids = species.AddComponent<BoidSystem>();
		boids.active = true;
		boids.selfTag = "fish";
		boids.animalType = AnimalType.swimming;
		boids.movementType = MovementType.rigidbody;
		boids.boundaryCube = cube.transform;
		boids.wanderSystem = true;
		boids.flockingSystem = true;
		boids.restSystem = true;
		boids.targetSystem = true;
		boids.targetTag = new[] { "food" };
		boids.targetCount = 1;
		boids.fleeSystem = true;
		boids.fleeRadius = 8;
		boids.predatorTags = new[] { "shark" };
		boids.predatorTypeCount = 1;
		boids.centerCohesionWeight = boids.seperationWeight = boids.alignmentWeight = 1;
		boids.walkSpeed = 2;
		boids.targetSpeed = 3;
		boids.fleeSpeed = 4;
		boids.sizeVariation = 0.2f;
		species.AddComponent<ProceduralFishAnimator>();
		species.AddComponent<EchoSystemHeadController>();

		for (int i = 0; i < 5; i++)
		{
			// The fish start at x -8, -4, 0, 4 and 8, with y rising from 5 to 9, all inside the
			// boundary box. Their tag equals boids.selfTag.
			GameObject fish = Box("fish" + i, new Vector3(-8 + 4 * i, 5 + i, 0), new Vector3(0.5f, 0.5f, 1), "Default");
			fish.tag = "fish";
			// Each fish gets a Mothership child, with Head 0.4 ahead of it and Bone 0.4 behind it
			// along local z.
			GameObject main = Child("Mothership", fish.transform, Vector3.zero);
			Child("Head", main.transform, new Vector3(0, 0, 0.4f));
			Child("Bone", main.transform, new Vector3(0, 0, -0.4f));
			fish.AddComponent<HeadLookController>();
			fish.AddComponent<EchoSystemSmartLook>();
		}

		// The food's tag equals boids.targetTag. Its trigger collider, gravity-free Rigidbody with
		// drag 1, and Renderer are all set up before foodScript is added and given the boid
		// system.
		GameObject food = Box("Food", new Vector3(5, 6, 5), new Vector3(0.5f, 0.5f, 0.5f), "Default");
		food.tag = "food";
		food.GetComponent<BoxCollider>().isTrigger = true;
		food.AddComponent<Renderer>();
		Rigidbody foodBody = food.AddComponent<Rigidbody>();
		foodBody.useGravity = false;
		foodBody.drag = 1;
		food.AddComponent<foodScript>().echoSystemScripts = new[] { boids };

		// The shark has only a Transform, placed at (-15, 4, -15). Its tag equals
		// boids.predatorTags.
		new GameObject("Shark") { tag = "shark" }.transform.position = new Vector3(-15, 4, -15);

		for (int second = 1; second <= 10; second++)
		{
			// Each pass calls Host.Run(50, 0.02f); 50 × 0.02 gives 1.0. It then logs Time.time,
			// the food position (with " (hidden)" added when the food's Renderer is disabled), and
			// a line for each boid with its name, mentalState and position.
			Host.Run(50, 0.02f);
			Debug.Log("t=" + Time.time.ToString("0.0") + "s  food at " + food.transform.position.ToString("0.0") + (food.GetComponent<Renderer>().enabled ? "" : " (hidden)"));
			foreach (BoidType boid in boids.boid)
				Debug.Log("  " + boid.name.PadRight(12) + boid.mentalState.ToString().PadRight(10) + boid.pos.ToString("0.0"));
		}
	}
}
