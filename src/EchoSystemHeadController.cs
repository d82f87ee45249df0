using System;
using UnityEngine;

/// <summary>
/// Keeps one BoidHeads entry per boid of the BoidSystem on the same object, indexed the same way as
/// boidSystem.boid.
/// </summary>
[Serializable]
public class EchoSystemHeadController : MonoBehaviour
{
    public string headBoneName = "Head";
    public BoidHeads[] boidFishArray;
    private BoidSystem boidSystem;
    public float speed;
    public bool HeadTrackingSystemActive;
    public Vector3 headUpVector = Vector3.up;
    public Vector3 headForwardVector = Vector3.forward;
    public Vector3 rot;
    public bool headLimiting = true;
    public float headSmooth = 0.2f;
    public float headTurnEffectCoefficient = 0.1f;
    public float headLimitX = 80.0f;
    public float headLimitY = 50.0f;
    // The boid each BoidHeads entry was made for, by index.
    private Transform[] boidTransforms = new Transform[0];

    public virtual void Start()
    {
        boidSystem = (BoidSystem)transform.GetComponent(typeof(BoidSystem));
        if (boidSystem == null)
        {
            Debug.Log("Error: boisystem script not found.");
            enabled = false;
            return;
        }
        Debug.Log("TYPE: " + boidSystem.selfTag);
        UpdateBoidFishArray();
    }

    /// <summary>
    /// Keeps one BoidHeads entry for each boid now in the list, in its order. A boid keeps its
    /// entry; a boid added since gets a new one from its head at rest, and the entry of a removed
    /// boid is dropped.
    /// </summary>
    public virtual void UpdateBoidFishArray()
    {
        int count = boidSystem.boid.Count;
        bool same = boidTransforms.Length == count;
        for (int i = 0; same && i < count; i++)
            same = boidTransforms[i] == boidSystem.boid[i].boidTransform;
        if (same)
            return;
        Transform[] transforms = new Transform[count];
        BoidHeads[] heads = new BoidHeads[count];
        for (int i = 0; i < count; i++)
        {
            BoidType boid = boidSystem.boid[i];
            transforms[i] = boid.boidTransform;
            int old = Array.IndexOf(boidTransforms, boid.boidTransform);
            if (old >= 0)
            {
                heads[i] = boidFishArray[old];
                continue;
            }
            heads[i] = new BoidHeads();
            BoidHeads boidHead = heads[i];
            // With an empty bone name the head transform stays unset, and Update skips that boid.
            if (headBoneName != string.Empty)
            {
                boidHead.headTransform = BoneType.findBone(boid.boidTransform, headBoneName);
                boidHead.headBoneDefaultRotation = boidHead.headTransform.localRotation;
                Debug.Log("head" + boidHead.headTransform.localRotation);
            }
        }
        boidTransforms = transforms;
        boidFishArray = heads;
    }

    /// <summary>
    /// Wraps an angle into 0..360 by whole turns, e.g. 725 becomes 5 and -30 becomes 330; exactly
    /// 360 is left as is.
    /// </summary>
    public virtual float correctangle(float ang)
    {
        for (; ang > 360; ang -= 360)
        {
        }
        for (; ang < 0; ang += 360)
        {
        }
        return ang;
    }

    public virtual float getAngle(Vector3 pos1, Vector3 pos2)
    {
        // Heading in degrees from pos2 to pos1 on the XZ plane, measured from +Z toward +X and
        // wrapped to 0..360.
        return correctangle((Mathf.Atan2(pos1.x - pos2.x, pos1.z - pos2.z)) * (180.0f / Mathf.PI));
    }

    /// <summary>
    /// Returns how far the look point lies from the body's facing, x as yaw and y as pitch, each in
    /// -180..180 degrees.
    /// </summary>
    public virtual Vector3 headTrack(int boidNo)
    {
        Vector3 angle = new Vector3();
        BoidType boid = boidSystem.boid[boidNo];
        BoidHeads boidHead = boidFishArray[boidNo];
        boidHead.lookTimer = boidHead.lookTimer + Time.deltaTime;
        // A wandering boid looks at its wander target; any other status looks at the closest
        // target.
        if (boid.mentalState == MentalState.wandering)
        {
            boidHead.lookPoint = boid.wanderTargetPos;
        }
        else
        {
            boidHead.lookPoint = boid.closestTargetPosition;
        }
        Vector3 relativePos = boidHead.lookPoint - boidHead.headTransform.position;
        boidHead.lookAngle.x = (Mathf.Atan2(relativePos.x, relativePos.z)) * (180.0f / Mathf.PI) - 0;
        float mag = Mathf.Sqrt((relativePos.x * relativePos.x) + (relativePos.z * relativePos.z));
        // Pitch from the rise over the horizontal distance, e.g. rise 1 over distance 1 gives 45
        // degrees.
        boidHead.lookAngle.y = correctangle((Mathf.Atan2(relativePos.y, mag)) * (180.0f / Mathf.PI));
        Debug.DrawLine(boidHead.headTransform.position, boidHead.lookPoint, Color.magenta);
        // Calculates the fishs Y angle
        angle.x = -Mathf.DeltaAngle(boidHead.lookAngle.x, boid.boidTransform.rotation.eulerAngles.y);
        // Unity pitches nose-down positive, so the body's pitch is negated. DeltaAngle picks the
        // shortest signed difference, so 350 against 10 gives 20 rather than -340.
        angle.y = Mathf.DeltaAngle(boidHead.lookAngle.y, -boid.boidTransform.rotation.eulerAngles.x);
        return angle;
    }

    public virtual void Update()
    {
        UpdateBoidFishArray();
        for (int i = 0; i < boidFishArray.Length; i++)
        {
            BoidType boid = boidSystem.boid[i];
            BoidHeads boidHead = boidFishArray[i];
            if (boidHead.headTransform == null)
                continue;
            // rotation velocity vector for the head
            Vector3 headRotVelocity = new Vector3();
            headRotVelocity += headTrack(i);
            // If headLimiting is true, set the limiting the angle to head turning for each axis
            if (headLimiting == true)
            {
                // sets up Y axis head limits
                if (!(headRotVelocity.x <= headLimitX))
                    headRotVelocity.x = 0;
                if (!(headRotVelocity.x >= -headLimitX))
                    headRotVelocity.x = 0;
                // sets up X axis head limits
                if (!(headRotVelocity.y <= headLimitY))
                    headRotVelocity.y = 0;
                if (!(headRotVelocity.y >= -headLimitY))
                    headRotVelocity.y = 0;
            }
            // Lerp the current rotation value of the head to the rotation velocity with smooth angles.
            // This prevents snapping of the head transform when smooth is small. 
            boidHead.headRotx = Mathf.LerpAngle(boidHead.headRotx, headRotVelocity.x, headSmooth);
            boidHead.headRoty = Mathf.LerpAngle(boidHead.headRoty, headRotVelocity.y, headSmooth);
            // Quaternion angle axis for X rotation
            Quaternion headRotX = Quaternion.AngleAxis((boidHead.headRotx), headUpVector);
            // Quaternion angle axis for Y rotation
            Quaternion headRotY = Quaternion.AngleAxis((boidHead.headRoty), headForwardVector);
            // final quaternion of the head rotations
            Quaternion finalRotation = boidHead.headBoneDefaultRotation * headRotX;
            finalRotation *= headRotY;
            boidHead.headTransform.localRotation = finalRotation;
        }
    }

    public virtual void LateUpdate()
    {
        // Births and removals run as coroutines after Update, so a newborn gets its entry here,
        // from its head at rest, before any Update turns it.
        UpdateBoidFishArray();
    }

    public virtual void Main()
    {
    }
}
