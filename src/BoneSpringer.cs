/*
 * Makes a chain of bones trail behind their parents like springs. Each bone after the first,
 * @object[0], has a Node particle that FixedUpdate pulls toward a point targetDistance from the
 * bone toward its parent, then turns the bone to face it. Start must run first, because it
 * allocates the arrays that Reset fills and FixedUpdate and Display read.
 */
using UnityEngine;
using System;

[Serializable]
public class Node
{
    public Vector3 force;
    public Vector3 dynamicPos;
    public Vector3 acc;
    public Vector3 vel;
}

[Serializable]
public class BoneSpringer : MonoBehaviour
{
    public BoneAxis boneAxis = BoneAxis.typeX; // Axis of bone that will rotate.
    public Transform[] @object; // Source objects.
    Vector3[] defaultRotation;
    /// <summary>
    /// Index 0 is never filled, so every loop over it starts at 1.
    /// </summary>
    Node[] particle;
    // Public variables
    public float targetDistance = 0.5f; // Distance between parent object and current child.
    // Stiffness
    public float bStiffness = 1f;
    // Mass
    public float bMass = 4;
    // Damping
    public float bDamping = 0.6f;
    // Gravity
    public float bGravity;
    // Velocity limit
    public float maxVel = 100;
    // Toggle debug mode
    public bool debugMode = true;
    // Eular angle offset
    public Vector3 eulerAngleOffset = new Vector3(0, -90, 0);
    // Up vector
    public Vector3 upVec = new Vector3(0, -1, 0);
    // Use default script
    public bool useDefault = true;

    public float ang;
    // Use this for initialization
    public void Start()
    {
        int v3Length = @object.Length;
        particle = new Node[v3Length];
        defaultRotation = new Vector3[v3Length];
        Reset();
    }

    public void Reset()
    {
        // Places each particle at its resting target so the chain starts still; a bone must not
        // share its parent's position, or the zero-length direction divides into NaN.
        for (int i = 1; i < @object.Length; i++)
        {
            particle[i] = new Node();
            Vector3 dir = -(@object[i].position - @object[i - 1].position);
            dir = dir / dir.magnitude * targetDistance;
            defaultRotation[i] = @object[i].localRotation.eulerAngles;
            Vector3 targetPos = @object[i].position + dir;
            particle[i].dynamicPos = targetPos;
        }
    }

    /// <summary>
    /// Wraps an angle into 0..360 by whole turns, e.g. 725 becomes 5 and -30 becomes 330; exactly
    /// 360 stays 360.
    /// </summary>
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

    /// <summary>
    /// Angle in degrees of the XY vector from pos2 to pos1, e.g. pos1 (0,1) and pos2 (0,0) give 90.
    /// </summary>
    public float getAngle(Vector3 pos1, Vector3 pos2)
    {
        return correctangle((Mathf.Atan2((pos1.y - pos2.y), (pos1.x - pos2.x))) * 180 / Mathf.PI);
    }

    // Update is called once per frame
    public void FixedUpdate()
    {
        for (int i = 1; i < @object.Length - 0; i++)
        {
            Vector3 dir = -(@object[i].position - @object[i - 1].position); // Dynamic direction.
            dir = dir / dir.magnitude * targetDistance;
            Vector3 targetPos = @object[i].position + dir;
            // The step is a fixed 1, not the physics time step, so motion per call depends on the
            // fixed update rate.
            float t = 1; // Deltatime
            particle[i].force.x = (targetPos.x - particle[i].dynamicPos.x) * bStiffness; // Pull
            particle[i].acc.x = particle[i].force.x / bMass; // Acceleration
            // Damping scales the acceleration: with stiffness 1, mass 4, damping 0.6 and a gap of
            // 1, force is 1, acceleration 0.25 and velocity grows by 0.1.
            particle[i].vel.x = particle[i].vel.x + (particle[i].acc.x) * (1 - bDamping) * t;
            particle[i].force.y = (targetPos.y - particle[i].dynamicPos.y) * bStiffness; // Pull
            // Gravity acts only on Y, at a tenth of bGravity.
            particle[i].force.y -= bGravity / 10; // Gravity control.
            particle[i].acc.y = particle[i].force.y / bMass;
            particle[i].vel.y = particle[i].vel.y + (particle[i].acc.y) * (1 - bDamping) * t;
            particle[i].force.z = (targetPos.z - particle[i].dynamicPos.z) * bStiffness; // Pull
            particle[i].acc.z = (particle[i].force.z) / bMass;
            particle[i].vel.z = particle[i].vel.z + (particle[i].acc.z) * (1 - bDamping) * t;
            // Velocity limit
            particle[i].vel = Vector3.ClampMagnitude(particle[i].vel, maxVel);
            // Both velocity and the raw force move the particle, so it still moves toward the
            // target when damping is 1.
            particle[i].dynamicPos = particle[i].dynamicPos + (particle[i].vel * t + particle[i].force * t);
            // World-space vector from the bone to its particle; each branch below turns it into
            // two angles.
            Vector3 tDir = -@object[i].position + particle[i].dynamicPos;
            // Target direction.
            Vector3 tarNor = tDir;
            int v = useDefault ? 1 : 0;
            float dEuler;
            float zEuler;
            float xEuler;
            if (boneAxis == BoneAxis.typeZ)
            {
                dEuler = Mathf.Atan2(tarNor.x, tarNor.z);
                zEuler = -Mathf.Atan2(tarNor.y, Mathf.Sqrt(tarNor.x * tarNor.x + tarNor.z * tarNor.z));
                xEuler = @object[i - 1].rotation.eulerAngles.x + ang;
                // X follows the parent's world X plus ang, Y is the yaw and Z the pitch toward the
                // particle, and useDefault decides whether the rest angles are added.
                @object[i].rotation = Quaternion.Euler(new Vector3(xEuler, correctangle(defaultRotation[i].y * v + dEuler * Mathf.Rad2Deg * 1), correctangle(defaultRotation[i].z * v + zEuler * Mathf.Rad2Deg))
                                                       + eulerAngleOffset);
            }
            if (boneAxis == BoneAxis.typeX)
            {
                dEuler = Mathf.Atan2(tarNor.y, tarNor.z);
                zEuler = Mathf.Atan2(tarNor.x, Mathf.Sqrt(tarNor.z * tarNor.z + tarNor.y * tarNor.y));
                xEuler = @object[i - 1].rotation.eulerAngles.x;
                // The Y slot gets rest Z plus the sideways angle, the Z slot rest Y plus the
                // up-down angle; the offset is applied afterward in local space.
                @object[i].rotation = Quaternion.Euler(new Vector3(xEuler, correctangle(defaultRotation[i].z * 1 + 1 * zEuler * Mathf.Rad2Deg), correctangle(defaultRotation[i].y * 1 + 1 * dEuler * Mathf.Rad2Deg))
                                                       + eulerAngleOffset * 0);
                @object[i].Rotate(eulerAngleOffset, Space.Self);
            }
            if (boneAxis == BoneAxis.typeY)
            {
                zEuler = Mathf.Atan2(tarNor.y, tarNor.x);
                dEuler = Mathf.Atan2(tarNor.z, Mathf.Sqrt(tarNor.x * tarNor.x + tarNor.y * tarNor.y));
                xEuler = @object[i - 1].rotation.eulerAngles.x;
                @object[i].rotation = Quaternion.Euler(new Vector3(xEuler, correctangle(defaultRotation[i].y + dEuler * Mathf.Rad2Deg), correctangle(defaultRotation[i].z + zEuler * Mathf.Rad2Deg))
                                                       + eulerAngleOffset);
            }
        }
        if (debugMode) Display();
    }

    // Display debug lines.
    public void Display()
    {
        // Draws in the Scene view the direction to the parent (blue), the bone's upVec times 10
        // (green), and marks at the target (yellow) and particle (red).
        for (int i = 1; i < @object.Length - 0; i++)
        {
            Vector3 dir = -(@object[i].position - @object[i - 1].position); // Dynamic direction.
            dir = dir / dir.magnitude * targetDistance;
            Vector3 up = @object[i].TransformDirection(upVec); // World's 360 degrees.
            Vector3 targetPos = @object[i].position + dir;
            Debug.DrawRay(@object[i].position, dir, Color.blue);
            Debug.DrawRay(@object[i].position, up * 10, Color.green);
            Debug.DrawRay(targetPos, Vector3.up * 10, Color.yellow);
            Debug.DrawRay(particle[i].dynamicPos, Vector3.up * 0.2f, Color.red);
        }
    }
}
