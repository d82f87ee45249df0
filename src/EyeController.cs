/*
 * Moves a pair of eye bones in small random jumps. Start finds both bones by name under this
 * object and keeps their rest rotations. Each time a countdown runs out, Update turns both eyes by
 * the same random x and z angles from rest, then waits a random time before the next jump.
 */
using System;
using UnityEngine;

[Serializable]
public class BoidEye
{
    public BoneType leftEyeBone;
    public BoneType rightEyeBone;
    public float eyeTimer;
};

[Serializable]
public class EyeController : MonoBehaviour
{
    public string leftEyeBoneName = "eye";
    public string rightEyeBoneName = "eye(mirrored)";
    // Saccadic Eyes Movement varibles;
    public float nextREMTimeMin = 0.5f;
    public float nextREMTimeMax = 2.0f;
    public float rotationAmount = 20;
    private BoidEye boideye;

    public virtual void Start()
    {
        boideye = new BoidEye();
        boideye.leftEyeBone = new BoneType();
        BoneType.initBone(leftEyeBoneName, transform, boideye.leftEyeBone);
        boideye.rightEyeBone = new BoneType();
        BoneType.initBone(rightEyeBoneName, transform, boideye.rightEyeBone);
    }

    public virtual void Update()
    {
        // The timer starts at 0, so the first jump happens on the first frame.
        boideye.eyeTimer = boideye.eyeTimer - Time.deltaTime;
        if (!(boideye.eyeTimer >= 0))
        {
            Vector3 rot = new Vector3(UnityEngine.Random.Range(-rotationAmount, rotationAmount), 0, UnityEngine.Random.Range(-rotationAmount, rotationAmount));
            // Apply the rotation
            boideye.leftEyeBone.transform.localRotation = boideye.leftEyeBone.defaultRotation * Quaternion.Euler(rot);
            boideye.rightEyeBone.transform.localRotation = boideye.rightEyeBone.defaultRotation * Quaternion.Euler(rot);
            boideye.eyeTimer = UnityEngine.Random.Range(nextREMTimeMin, nextREMTimeMax);
        }
    }

    public virtual void Main()
    {
    }
}
