// Scene building shared by the tests, as a user's scene would be set up in the editor. The
// stand-in keeps one world, so tests run one after another and each starts from an empty scene.
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
	public static GameObject Object(string name, Vector3 position, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	public static GameObject Box(string name, Vector3 position, Vector3 size, string layer = "Default")
	{
		GameObject go = Object(name, position);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	// The volume the boids live in, and a ground box whose top is at y 0.
	public static GameObject Boundary(Vector3 center, Vector3 size) { return Box("BoundaryCube", center, size, "BoundaryCube"); }

	public static GameObject Ground() { return Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), "Ground"); }

	public static BoidSystem Species(string selfTag, GameObject boundary, MovementType movement = MovementType.rigidbody, AnimalType animal = AnimalType.swimming)
	{
		var go = new GameObject(selfTag + " species");
		BoidSystem system = go.AddComponent<BoidSystem>();
		system.active = true;
		system.selfTag = selfTag;
		system.boundaryCube = boundary.transform;
		system.movementType = movement;
		system.animalType = animal;
		return system;
	}

	// A creature with a collider and the bones the animators look for: Mothership holding Head and Bone.
	public static GameObject Creature(string tag, Vector3 position)
	{
		GameObject go = Box(tag, position, new Vector3(0.5f, 0.5f, 1));
		go.tag = tag;
		GameObject main = Object("Mothership", position, go.transform);
		Object("Head", position + new Vector3(0, 0, 0.4f), main.transform);
		Object("Bone", position + new Vector3(0, 0, -0.4f), main.transform);
		return go;
	}

	public static void Run(float seconds) { Host.Run(Mathf.RoundToInt(seconds / 0.02f), 0.02f); }
}
