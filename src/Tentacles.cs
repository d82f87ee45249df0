/// <summary>
/// Wiggles a chain of bones around their starting local angles with Perlin noise that runs faster
/// while the object moves. Start stores the rest angles, the start position and a random seed. Each
/// frame, Update turns the object's position change into a speed that speeds up the noise, then
/// offsets every axis of each bone from its rest angle.
/// </summary>
[System.Serializable]
public class Tentacles : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform[] bones;
	public UnityEngine.Vector3[] defaultRotations;
	private float time = 0;
	public float noiseFrequency = 0;
	public UnityEngine.Vector3 amountVector = new UnityEngine.Vector3(0,0,0);
	public float amplitude = 10;
	public UnityEngine.Vector3 lastPos;
	private float seed = 0;
	public virtual void  Start()
	{
		// Rebuilt from the bones' current angles in Start, so any inspector values are replaced.
		defaultRotations = new UnityEngine.Vector3[bones.Length];
		for (int i = 0; i < bones.Length; i++)
		{
			defaultRotations[i] = bones[i].localEulerAngles;
		}
		lastPos = this.transform.position;
		seed = UnityEngine.Random.Range(0f, 1f);
	}
	public virtual void  Update()
	{
		// A paused frame (deltaTime 0) leaves the bones as they are.
		if (UnityEngine.Time.deltaTime == 0)
			return;
		// Speed in units per second; for example, moving 0.1 in a 0.02 s frame gives 5.
		UnityEngine.Vector3 vel = (this.transform.position - lastPos) / UnityEngine.Time.deltaTime;
		lastPos = this.transform.position;
		// At rest the noise runs at half rate. With fixedDeltaTime 0.02, noiseFrequency 1, speed 5
		// and amplitude 10, time advances by 0.02 × 50.5 = 1.01. A noiseFrequency of 0 freezes the
		// wiggle.
		time += UnityEngine.Time.fixedDeltaTime * noiseFrequency * (0.5F + (vel.magnitude * amplitude));
		for (int i = 0; i < bones.Length; i++)
		{
			// Using the bone index as the second coordinate gives each bone its own noise track;
			// after the shift and the ×5 scale, the value is roughly ±2.5.
			float noise = UnityEngine.Mathf.PerlinNoise(time + seed, i + seed) - 0.5F;
			noise *= 5;
			// The same noise value drives all three axes, scaled by each component; a zero
			// component keeps that axis at rest.
			float x = defaultRotations[i].x + (noise * amountVector.x);
			UnityEngine.Vector3 rotationX = bones[i].localEulerAngles;
			rotationX.x = x;
			bones[i].localEulerAngles = rotationX;
			float y = defaultRotations[i].y + (noise * amountVector.y);
			UnityEngine.Vector3 rotationY = bones[i].localEulerAngles;
			rotationY.y = y;
			bones[i].localEulerAngles = rotationY;
			float z = defaultRotations[i].z + (noise * amountVector.z);
			UnityEngine.Vector3 rotationZ = bones[i].localEulerAngles;
			rotationZ.z = z;
			bones[i].localEulerAngles = rotationZ;
		}
	}
}
