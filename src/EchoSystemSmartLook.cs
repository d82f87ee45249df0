/*
 * Steers where one boid's head looks by choosing a looking mode from the boid's mental state and
 * passing a target point to the HeadLookController on the boid's transform. Start launches Init,
 * which waits for a FishID component to read the boid from, caches the head controller and its
 * default smoothing, and then sets active; Update does nothing before that. Each frame Update
 * advances a timer, and when it passes changeDuration it picks a new mode and a new random
 * duration; in test mode it instead cycles through four fixed directions. Every frame it then sets
 * the controller's smoothing and target from the current mode.
 */
using System;
using System.Collections;
using UnityEngine;

// Boid Head 
[Serializable]
public class BoidHead
{
    /// <summary>
    /// Per-head looking state kept between frames; the timers count up in seconds, advanced by
    /// Update and LookAroundPoint.
    /// </summary>
    public HeadLookController headController;
    public LookingMode lookingMode = LookingMode.lookTarget;
    /// <summary>
    /// An offset from the boid's position, not a world point; LookAroundPoint keeps it within
    /// lookAroundRadius.
    /// </summary>
    public Vector3 randomPoint;
    public float lookAroundPeriod;
    /// <summary>
    /// Only x and y are read, as the minimum and maximum of the look-around period in seconds.
    /// </summary>
    public Vector3 lookAroundPeriodRange = new Vector3(1, 5);
    public float lookAroundTimer = 0;
    /// <summary>
    /// Counts up in Update; a new looking mode is chosen when it passes changeDuration, or 2
    /// seconds in test mode.
    /// </summary>
    public float timer = 0;
    public float changeDuration = 0;
    /// <summary>
    /// The controller's smoothing as read in Init; each frame's smoothing is derived from it.
    /// </summary>
    public float defaultHeadTurningSmooth = 0;
};

[Serializable]
public class EchoSystemSmartLook : MonoBehaviour
{
    public BoidHead boidHead;
    public float lookAroundRadius = 100;
    private BoidSystem boidSystem;
    /// <summary>
    /// Optional; when it is null the mode choice never picks lookInterestingPoint.
    /// </summary>
    public Transform interestingPoint;
    public bool testMode = false;
    /// <summary>
    /// Range in seconds for each random changeDuration after the first.
    /// </summary>
    public float lookDurationMin = 2;
    public float lookDurationMax = 4;
    public float panicHeadTurnBoost = 2;
    /// <summary>
    /// Lower clamp for the randomized smoothing used in every mode except lookTarget.
    /// </summary>
    public float minimumHeadTurnSmooth = 0.1f;
    public BoidType boid;
    /// <summary>
    /// Set at the end of Init; Update returns early until then.
    /// </summary>
    public bool active = false;
    /// <summary>
    /// Index of the next test direction, from 0 to 3.
    /// </summary>
    private int testLookNo = 0;

    public virtual IEnumerator Init()
    {
        // Polls once a second, since the boid record is only reachable through the FishID
        // component.
        while (transform.GetComponent(typeof(FishID)) == null)
            yield return new WaitForSeconds(1);
        boid = ((FishID)transform.GetComponent(typeof(FishID))).boid;
        // The controller is taken from the boid's transform, not from this object.
        boidHead.headController = (HeadLookController)boid.boidTransform.GetComponent(typeof(HeadLookController));
        boidHead.defaultHeadTurningSmooth = boidHead.headController.smoothing;
        // The int overload of Random.Range excludes the maximum, so the first change comes after 1
        // or 2 seconds.
        boidHead.changeDuration = UnityEngine.Random.Range(1, 3);
        active = true;
    }

    public virtual void Start()
    {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Re-picks the look-around offset once lookAroundPeriod has elapsed. The period starts at 0,
    /// so the first call with any frame time picks a point at once; the timer only advances while
    /// the mode is lookAround.
    /// </summary>
    public virtual void LookAroundPoint(BoidHead boidHead)
    {
        boidHead.lookAroundTimer = boidHead.lookAroundTimer + Time.deltaTime;
        if ((boidHead.lookAroundTimer > boidHead.lookAroundPeriod))
        {
            boidHead.randomPoint = (UnityEngine.Random.insideUnitSphere * lookAroundRadius);
            // The float overload, so any period between x and y; with the default range, 1 to 5
            // seconds.
            boidHead.lookAroundPeriod = UnityEngine.Random.Range(boidHead.lookAroundPeriodRange.x, boidHead.lookAroundPeriodRange.y);
            boidHead.lookAroundTimer = 0;
        }
    }

    /// <summary>
    /// Steps through up, down, left and right, one every 2 seconds of the head timer, wrapping back
    /// to up after right.
    /// </summary>
    public virtual void Test(BoidHead boidHead)
    {
        if ((boidHead.timer > 2))
        {
            boidHead.timer = 0;
            if (testLookNo == 0)
            {
                boidHead.lookingMode = LookingMode.lookUp;
                Debug.Log("UP");
            }
            else
            {
                if (testLookNo == 1)
                {
                    boidHead.lookingMode = LookingMode.lookDown;
                    Debug.Log("DOWN");
                }
                else
                {
                    if (testLookNo == 2)
                    {
                        boidHead.lookingMode = LookingMode.lookLeft;
                        Debug.Log("LEFT");
                    }
                    else
                    {
                        if (testLookNo == 3)
                        {
                            boidHead.lookingMode = LookingMode.lookRight;
                            Debug.Log("RIGHT");
                        }
                    }
                }
            }
            testLookNo = testLookNo + 1;
            if (testLookNo > 3)
                testLookNo = 0;
        }
    }

    public virtual void Update()
    {
        if (!active)
            return;
        boidHead.timer = boidHead.timer + Time.deltaTime;
        // TEST MODE
        if (testMode)
            Test(boidHead);
        else
        {
            // Outside test mode the mode only changes when the timer passes changeDuration, and
            // the timer restarts from 0.
            if (boidHead.timer > boidHead.changeDuration)
            {
                boidHead.timer = 0;
                boidHead.changeDuration = UnityEngine.Random.Range(lookDurationMin, lookDurationMax);
                int which = 0;
                MentalState _mentalState = boid.mentalState;
                if (_mentalState == (MentalState.targeting))
                    boidHead.lookingMode = LookingMode.lookTarget;
                else 
                    if (_mentalState == (MentalState.resting))
                    {
                        // Range(0, 2) returns 0 or 1, an even chance between looking around and
                        // the interesting point.
                        which = UnityEngine.Random.Range(0, 2);
                        // if no point is defined
                        if (interestingPoint == null)
                            which = 0;
                        if (which == 0)
                            boidHead.lookingMode = LookingMode.lookAround;
                        else
                            boidHead.lookingMode = LookingMode.lookInterestingPoint;
                    }
                    else 
                        if (_mentalState == (MentalState.nesting))
                            boidHead.lookingMode = LookingMode.lookTarget;
                        else 
                            if (_mentalState == (MentalState.flirting))
                            {
                                // lookPartner reads the partner's position further down, so it is
                                // picked only when a partner is set.
                                if (boid.flirtingPartnerID != null)
                                    boidHead.lookingMode = LookingMode.lookPartner;
                                else
                                    boidHead.lookingMode = LookingMode.lookMovementDirection;
                            }
                            else 
                                if (_mentalState == (MentalState.wandering))
                                {
                                    // Wandering splits evenly between the target and the
                                    // interesting point; without a point it always looks at the
                                    // target.
                                    which = UnityEngine.Random.Range(0, 2);
                                    // if no point is defined
                                    if (interestingPoint == null)
                                        which = 0;
                                    if (which == 0)
                                        boidHead.lookingMode = LookingMode.lookTarget;
                                    else
                                        boidHead.lookingMode = LookingMode.lookInterestingPoint;
                                }
                                else 
                                    if (_mentalState == (MentalState.fleeing))
                                    {
                                        // Ten outcomes: 0 gives lookTarget and 1 gives lookAround,
                                        // each one time in ten; 2 to 9 give the movement
                                        // direction, eight times in ten.
                                        which = UnityEngine.Random.Range(0, 10);
                                        if (which == 0)
                                            boidHead.lookingMode = LookingMode.lookTarget;
                                        else
                                        {
                                            if (which == 1)
                                                boidHead.lookingMode = LookingMode.lookAround;
                                            else
                                                boidHead.lookingMode = LookingMode.lookMovementDirection;
                                        }
                                    }
                                    else 
                                        if (_mentalState == (MentalState.flocking))
                                        {
                                            // With a point set, 0, 1 and 2 each have a one in
                                            // three chance; without it, Range(0, 2) leaves only
                                            // the movement direction and the friend.
                                            which = UnityEngine.Random.Range(0, 3);
                                            if (interestingPoint == null)
                                                which = UnityEngine.Random.Range(0, 2);
                                            if (which == 0)
                                                boidHead.lookingMode = LookingMode.lookMovementDirection;
                                            else
                                            {
                                                if (which == 1)
                                                    boidHead.lookingMode = LookingMode.lookFriend;
                                                else
                                                    boidHead.lookingMode = LookingMode.lookInterestingPoint;
                                            }
                                        }
                                        else
                                            boidHead.lookingMode = LookingMode.lookMovementDirection;
            }
        }
        // SMOOTHING
        if (boidHead.lookingMode == LookingMode.lookTarget)
            boidHead.headController.smoothing = boidHead.defaultHeadTurningSmooth / 2;
        else
            boidHead.headController.smoothing = Mathf.Clamp(UnityEngine.Random.Range(boidHead.defaultHeadTurningSmooth - 0.2f, boidHead.defaultHeadTurningSmooth + 0.4f), minimumHeadTurnSmooth, 1);
        {
            // The smoothing set just above is recomputed every frame: lookTarget uses half the
            // default, other modes a random value from default minus 0.2 to default plus 0.4,
            // clamped to minimumHeadTurnSmooth..1. For example, a default of 0.5 gives 0.3 to 0.9.
            // lookForward then replaces it with the default.
            LookingMode _lookingMode = boidHead.lookingMode;
            if (_lookingMode == (LookingMode.lookForward))
            {
                // A point 1000 units along one of the boid's axes stands for a direction; left and
                // down subtract the right and up vectors.
                boidHead.headController.target = boid.boidTransform.position + boid.boidTransform.forward * 1000;
                boidHead.headController.smoothing = boidHead.defaultHeadTurningSmooth;
            }
            else 
                if (_lookingMode == (LookingMode.lookLeft))
                    boidHead.headController.target = boid.boidTransform.position - boid.boidTransform.right * 1000;
                else 
                    if (_lookingMode == (LookingMode.lookRight))
                        boidHead.headController.target = boid.boidTransform.position + boid.boidTransform.right * 1000;
                    else 
                        if (_lookingMode == (LookingMode.lookUp))
                            boidHead.headController.target = boid.boidTransform.position + boid.boidTransform.up * 1000;
                        else 
                            if (_lookingMode == (LookingMode.lookDown))
                                boidHead.headController.target = boid.boidTransform.position - boid.boidTransform.up * 1000;
                            else 
                                if (_lookingMode == (LookingMode.lookTarget))
                                    boidHead.headController.target = boid.mainTargetPosition;
                                else 
                                    if (_lookingMode == (LookingMode.lookAround))
                                    {
                                        // The random offset is added to the current position, so
                                        // the look-around target moves with the boid.
                                        LookAroundPoint(boidHead);
                                        boidHead.headController.target = boid.boidTransform.position + boidHead.randomPoint;
                                    }
                                    else 
                                        if (_lookingMode == (LookingMode.lookInterestingPoint))
                                            boidHead.headController.target = interestingPoint.position;
                                        else 
                                            if (_lookingMode == (LookingMode.lookFriend))
                                                boidHead.headController.target = boid.closestNeighboorPosition;
                                            else 
                                                if (_lookingMode == (LookingMode.lookPartner))
                                                    boidHead.headController.target = boid.flirtingPartnerID.pos;
                                                else 
                                                    if (_lookingMode == (LookingMode.lookMovementDirection))
                                                    {
                                                        // Above a speed of 0.1 the target is 100 units along
                                                        // the normalized velocity; below it the body's
                                                        // forward axis is used instead.
                                                        if ((boid.vel.magnitude > 0.1))
                                                            boidHead.headController.target = boid.boidTransform.position + boid.vel.normalized * 100;
                                                        else
                                                            boidHead.headController.target = boid.boidTransform.position + boid.boidTransform.forward * 1000;
                                                    }
                                                    else
                                                        boidHead.headController.target = boid.boidTransform.position + boid.boidTransform.forward * 1000;
        }
    }

    public virtual void Main()
    {
    }
}
