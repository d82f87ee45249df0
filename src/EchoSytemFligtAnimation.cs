/*
 * Animates the flight clip of every boid in the BoidSystem found on this object, with an optional
 * wing-beat sound. UpdateBoidAnimArray keeps boidAnimArray parallel to the system's boid list, and
 * LateUpdate calls it before animating each index so the two lists line up. Flight and walk clips
 * get zero playback speed, so Animate drives the flight clip's normalizedTime itself, and
 * WalkSound plays a sound in each half of its cycle.
 */
using System;
using UnityEngine;

/// <summary>
/// Per-boid clip states and sound state; each index matches the same index in boidSystem.boid.
/// </summary>
[Serializable]
public class BoidFlightAnim
{
    public AnimationState walkAnim;
    public AnimationState idleAnim;
    public AnimationState flightAnim;
    public AudioSource audioSource;
    /// <summary>
    /// Set from walkSoundPhaseShift when the entry is created.
    /// </summary>
    public float nextWalkSoundTime;
    /// <summary>
    /// 0 means the first-half sound is next, 1 means the second-half one.
    /// </summary>
    public int walkCount;
};

[Serializable]
public class EchoSytemFligtAnimation : MonoBehaviour
{
    private BoidSystem boidSystem;
    public BoidFlightAnim[] boidAnimArray;
    public bool playAnimations = true;
    public float turnThereshold = 25;
    public float forwardAngleOffset;
    public float walkAnimCoefficient = 15.0f;
    public float flightAnimCoefficient = 15.0f;
    /// <summary>
    /// Extra normalizedTime per second, added while the boid turns by more than turnThereshold.
    /// </summary>
    public float turnCoefficient = 0.1f;
    public string flightAnimName;
    public string walkAnimName;
    public string glideAnimName;
    public string idleAnimName;
    // Sound  
    public bool soundSystem = false;
    public float maxSoundDistance = 1000;
    public AudioClip walkSound;
    public float walkSoundPhaseShift = 0;
    public float walkSoundVolume = 1.0f;
    // The boid each BoidFlightAnim was made for, by index.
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
        UpdateBoidAnimArray();
    }

    /// <summary>
    /// Keeps one BoidFlightAnim for each boid now in the list, in its order. A boid keeps its
    /// entry and AudioSource; a boid added since gets a new one, and the entry of a removed boid
    /// is dropped.
    /// </summary>
    public virtual void UpdateBoidAnimArray()
    {
        int count = boidSystem.boid.Count;
        bool same = boidTransforms.Length == count;
        // If the list holds the same boids in the same order, the method returns early and a
        // normal frame allocates nothing.
        for (int i = 0; same && i < count; i++)
            same = boidTransforms[i] == boidSystem.boid[i].boidTransform;
        if (same)
            return;
        Transform[] transforms = new Transform[count];
        BoidFlightAnim[] anims = new BoidFlightAnim[count];
        for (int i = 0; i < count; i++)
        {
            BoidType boid = boidSystem.boid[i];
            transforms[i] = boid.boidTransform;
            // Entries are matched by transform, so a boid keeps its entry and AudioSource when
            // boids before it are added or removed.
            int old = Array.IndexOf(boidTransforms, boid.boidTransform);
            if (old >= 0)
            {
                anims[i] = boidAnimArray[old];
                continue;
            }
            anims[i] = new BoidFlightAnim();
            BoidFlightAnim boidAnimFlight = anims[i];
            if (soundSystem)
            {
                // The AudioSource is added to the boid's own object, so the sound comes from the
                // boid.
                boidAnimFlight.audioSource = (AudioSource)boid.boidTransform.gameObject.AddComponent(typeof(AudioSource));
                boidAnimFlight.audioSource.maxDistance = maxSoundDistance * 1;
                boidAnimFlight.nextWalkSoundTime = walkSoundPhaseShift;
                boidAnimFlight.audioSource.clip = walkSound;
            }
            // Animations
            if (walkAnimName != string.Empty)
            {
                boidAnimFlight.walkAnim = ((Animation)boid.boidTransform.GetComponent(typeof(Animation)))[walkAnimName];
                boidAnimFlight.walkAnim.wrapMode = WrapMode.Loop;
                ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).Stop(walkAnimName);
                // Zero speed stops the clip advancing by itself; Animate sets its normalizedTime
                // directly.
                boidAnimFlight.walkAnim.speed = 0;
            }
            if (flightAnimName != string.Empty)
            {
                boidAnimFlight.flightAnim = ((Animation)boid.boidTransform.GetComponent(typeof(Animation)))[flightAnimName];
                boidAnimFlight.flightAnim.wrapMode = WrapMode.Loop;
                ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).Stop(flightAnimName);
                boidAnimFlight.flightAnim.speed = 0;
            }
            if (idleAnimName != string.Empty)
            {
                boidAnimFlight.idleAnim = ((Animation)boid.boidTransform.GetComponent(typeof(Animation)))[idleAnimName];
                boidAnimFlight.idleAnim.wrapMode = WrapMode.Loop;
            }
        }
        boidTransforms = transforms;
        boidAnimArray = anims;
    }

    /// <summary>
    /// Expects a phase between 0 and 1; each half of the cycle plays once, alternating through
    /// walkCount.
    /// </summary>
    public virtual void WalkSound(BoidFlightAnim boidAnim, float _time)
    {
        bool isStepped = false;
        if (boidAnim.walkCount == 0 && _time >= 0.0 && _time < 0.5f)
        {
            //Footstep 1
            boidAnim.walkCount = 1;
            isStepped = true;
        }
        if (boidAnim.walkCount == 1 && _time >= 0.5f && _time < 1.0f)
        {
            //Footstep 2
            boidAnim.walkCount = 0;
            isStepped = true;
        }
        if (isStepped)
        {
            boidAnim.audioSource.pitch = (1 + UnityEngine.Random.Range(-0.1f, 0.1f));
            boidAnim.audioSource.Play();
            boidAnim.audioSource.volume = walkSoundVolume;
        }
    }

    public virtual void Animate(int boidNo)
    {
        BoidType boid = boidSystem.boid[boidNo];
        BoidFlightAnim boidAnim = boidAnimArray[boidNo];
        Vector3 _vel = boid.vel;
        float elevation = _vel.y;
        _vel.y = 0;
        // Horizontal speed only; the vertical part is kept separately as elevation.
        float _velMag = _vel.magnitude;
        ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).CrossFade(flightAnimName, 0.25f);
        // The sound uses the phase from before this frame's advance.
        if (soundSystem)
            WalkSound(boidAnim, (boidAnim.flightAnim.normalizedTime % 1));
        // FLAPPING
        if (elevation < -100)
            boidAnim.flightAnim.normalizedTime = Mathf.Lerp(boidAnim.flightAnim.normalizedTime, 0.25f, Time.deltaTime);
        else
        {
            // When elevation is below -100 the clip instead eases toward 0.25 at a rate of
            // deltaTime. Here angleComp is 0, so the advance is flightAnimCoefficient times
            // deltaTime at any speed; for example, 15 at a 0.02 second frame adds 0.3 per frame.
            float angleComp = 0;
            boidAnim.flightAnim.normalizedTime = boidAnim.flightAnim.normalizedTime + (_velMag * angleComp + 1) * flightAnimCoefficient * Time.deltaTime;
            // Turning harder than the threshold in either direction adds turnCoefficient per
            // second on top.
            if (Mathf.Abs(boid.deltaTurn) > turnThereshold)
                boidAnim.flightAnim.normalizedTime = boidAnim.flightAnim.normalizedTime + turnCoefficient * Time.deltaTime;
        }
        // Wrapping by one cycle keeps normalizedTime within the 0..1 range WalkSound expects, and
        // keeps the overshoot.
        if (boidAnim.flightAnim.normalizedTime > 1)
            boidAnim.flightAnim.normalizedTime = boidAnim.flightAnim.normalizedTime - 1;
    }

    public virtual void LateUpdate()
    {
        UpdateBoidAnimArray();
        // This relies on the call above having made boidAnimArray match the boid list.
        for (int i = 0; i < boidAnimArray.Length; i++)
            Animate(i);
    }

    public virtual void Main()
    {
    }
}
