using UnityEngine;
using Xunit;

public class SmokeTests
{
	public SmokeTests() { Host.NewScene(); }

	[Fact]
	public void SpeciesRegistersTaggedObjectsAsBoids()
	{
		GameObject cube = Scene.Boundary(new Vector3(0, 10, 0), new Vector3(40, 20, 40));
		BoidSystem system = Scene.Species("fish", cube);
		Scene.Creature("fish", new Vector3(0, 5, 0));
		Scene.Creature("fish", new Vector3(3, 5, 0));
		Scene.Run(0.1f);
		Assert.Equal(2, system.boid.Count);
	}
}
