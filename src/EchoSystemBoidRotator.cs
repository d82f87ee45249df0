using UnityEngine;
using System;

[Serializable]
public class EchoSystemBoidRotator : MonoBehaviour
{
    BoidSystem boidSystem;
    public Vector3 shakeRotationAmount = new Vector3(15, 0, 0);
    public Vector3 shakeRotationFrequency = new Vector3(15, 0, 0);

    public Vector3[] shakeRotation;
    public Vector3[] defaultRotation;

    public float noiseFrequency = 1;
    public Vector3 rotationOffset;

    // Use this for initialization
    public void Start()
    {
        // A missing BoidSystem is only logged; the next line then throws on the null reference.
        boidSystem = (BoidSystem)transform.GetComponent(typeof(BoidSystem));
        if (boidSystem == null)
            Debug.Log("Error: boisystem script not found.");
        shakeRotation = new Vector3[boidSystem.boid.Count];
        defaultRotation = new Vector3[boidSystem.boid.Count];
        for (int i = 0; i < boidSystem.boid.Count; i++)
        {
            shakeRotation[i] = new Vector3(0, 0, 0);
            defaultRotation[i] = new Vector3(0, 0, 0);
            // Each boid's first child is the rotated mesh; the boid transform itself is left to
            // the flock.
            defaultRotation[i] = boidSystem.boid[i].boidTransform.GetChild(0).localRotation.eulerAngles;
        }
    }
    public float correctangle(float ang)
    {
        while (ang > 360)
        {
            ang -= 360;
        }
        while (ang < 0)
        {
            ang += 360;
        }
        return ang;
    }

    // Update is called once per frame
    public void FixedUpdate()
    {
        for (int i = 0; i < boidSystem.boid.Count; i++)
        {
            // Adding the index shifts each boid along the noise curve so neighbours wobble out of
            // phase.
            float noise = Mathf.PerlinNoise(Time.time * noiseFrequency + i, 0);
            // The boid index also raises the sine frequency, so later boids shake faster.
            shakeRotation[i].x = shakeRotationAmount.x * Mathf.Sin(Time.time * (shakeRotationFrequency.x + i));
            shakeRotation[i].y = shakeRotationAmount.y * Mathf.Sin(Time.time * (shakeRotationFrequency.y + i));
            shakeRotation[i].z = shakeRotationAmount.z * Mathf.Sin(Time.time * (shakeRotationFrequency.z + i));

            Vector3 rotation = new Vector3(0, 0, 0);
            rotation.x = correctangle(rotation.x + noise * shakeRotation[i].x);
            rotation.y = correctangle(rotation.y + noise * shakeRotation[i].y);
            rotation.z = correctangle(rotation.z + noise * shakeRotation[i].z);

            // Resetting to the stored rotation before Rotate keeps the shake from accumulating
            // across ticks.
            boidSystem.boid[i].boidTransform.GetChild(0).localRotation = Quaternion.Euler(defaultRotation[i]);
            boidSystem.boid[i].boidTransform.GetChild(0).Rotate(rotation, Space.Self);
        }
    }
}
