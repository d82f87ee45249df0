/*
 * Gives each boid a swaying wobble. Every physics step it first syncs one rest rotation per boid,
 * then resets each boid's first child to that rest rotation and turns it by a shake made of
 * per-axis sine waves scaled by Perlin noise. Each boid's index shifts both the sine frequency and
 * the noise sample, so neighbours move out of step.
 */
using UnityEngine;
using System;

[Serializable]
public class EchoSystemBoidRotator : MonoBehaviour
{
    /// <summary>
    /// Found on the same GameObject in Start; its boid list drives every loop here.
    /// </summary>
    BoidSystem boidSystem;
    public Vector3 shakeRotationAmount = new Vector3(15, 0, 0);
    public Vector3 shakeRotationFrequency = new Vector3(15, 0, 0);

    public Vector3[] shakeRotation;
    public Vector3[] defaultRotation;

    public float noiseFrequency = 1;
    public Vector3 rotationOffset;
    // The boid each default rotation was taken from, by index.
    Transform[] boidTransforms = new Transform[0];

    // Use this for initialization
    public void Start()
    {
        boidSystem = (BoidSystem)transform.GetComponent(typeof(BoidSystem));
        if (boidSystem == null)
            Debug.Log("Error: boisystem script not found.");
        UpdateRotations();
    }

    // Keeps one default rotation for each boid now in the list, in its order: a boid keeps its
    // own, a boid added since has its rest rotation taken, and a removed boid's is dropped.
    public void UpdateRotations()
    {
        int count = boidSystem.boid.Count;
        bool same = boidTransforms.Length == count;
        // The list counts as unchanged only if the same transforms appear in the same order.
        for (int i = 0; same && i < count; i++)
            same = boidTransforms[i] == boidSystem.boid[i].boidTransform;
        if (same)
            return;
        Transform[] transforms = new Transform[count];
        Vector3[] rotations = new Vector3[count];
        shakeRotation = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            transforms[i] = boidSystem.boid[i].boidTransform;
            // Looking up by transform lets a boid keep its rest rotation after the list is
            // reordered.
            int old = Array.IndexOf(boidTransforms, transforms[i]);
            rotations[i] = old >= 0 ? defaultRotation[old] : transforms[i].GetChild(0).localRotation.eulerAngles;
        }
        boidTransforms = transforms;
        defaultRotation = rotations;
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
        UpdateRotations();
        for (int i = 0; i < boidSystem.boid.Count; i++)
        {
            float noise = Mathf.PerlinNoise(Time.time * noiseFrequency + i, 0);
            // E.g. amount 15, noise 0.5 and a sine at its peak give 7.5 degrees on X.
            shakeRotation[i].x = shakeRotationAmount.x * Mathf.Sin(Time.time * (shakeRotationFrequency.x + i));
            shakeRotation[i].y = shakeRotationAmount.y * Mathf.Sin(Time.time * (shakeRotationFrequency.y + i));
            shakeRotation[i].z = shakeRotationAmount.z * Mathf.Sin(Time.time * (shakeRotationFrequency.z + i));

            Vector3 rotation = new Vector3(0, 0, 0);
            rotation.x = correctangle(rotation.x + noise * shakeRotation[i].x);
            rotation.y = correctangle(rotation.y + noise * shakeRotation[i].y);
            rotation.z = correctangle(rotation.z + noise * shakeRotation[i].z);

            // Resetting to the rest rotation before the local-space Rotate keeps the wobble from
            // building up across steps; each boid needs at least one child.
            boidSystem.boid[i].boidTransform.GetChild(0).localRotation = Quaternion.Euler(defaultRotation[i]);
            boidSystem.boid[i].boidTransform.GetChild(0).Rotate(rotation, Space.Self);
        }
    }
}
