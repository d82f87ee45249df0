/*
 * Plays one boid's animations and footstep sounds from its movement state, through either a
 * Mecanim Animator or legacy Animation clips, chosen by mechanim. Start launches Init, which waits
 * for a FishID to get the boid, spawns a footstep AudioSource from the prefab when sound is on,
 * and caches the named clip states; LateUpdate does nothing until Init sets active. In each
 * LateUpdate, Animate reads the boid's velocity, grounded, alive, arrived and mental state and
 * turns them into Animator parameters or cross-fades. For walking animals on legacy clips, walk
 * and run playback speed is zeroed, so Animate advances their normalizedTime by ground speed and
 * WalkSound plays a step at each half-cycle.
 */
using System;
using System.Collections;
using UnityEngine;
// Boid Animation 
[Serializable]
public class BoidAnim
{
    /// <summary>
    /// Cached clip states and footstep state for one boid; a clip whose name is empty stays null.
    /// </summary>
    public AnimationState walkAnim;
    public AnimationState runAnim;
    public AnimationState idleAnim;
    public AnimationState attackAnim;
    public AnimationState dieAnim;
    public AnimationState jumpAnim;
    public AnimationState turnLeftAnim;
    public AnimationState turnRightAnim;
    public AudioSource walkAudioSource;
    /// <summary>
    /// Time.time of the last footstep, written by WalkSound.
    /// </summary>
    public float lastWalkSoundTime;
    /// <summary>
    /// Which footstep comes next: 0 for the first half of the cycle, 1 for the second.
    /// </summary>
    public int walkCount;
    public float maxStepRange;
    public float smoothedRealVelocity;
    public float smoothedRealVelocityChange;
};

[Serializable]
public class EchoSytemAnimation : MonoBehaviour
{
    // General
    private BoidSystem boidSystem;
    /// <summary>
    /// When true the Animator path is used and the legacy clip names are ignored.
    /// </summary>
    public bool mechanim;
    /// <summary>
    /// Animator parameter names that Animate writes to.
    /// </summary>
    public string mechanimSpeedText = "Forward";
    public string mechanimTurnText = "Turn";
    public string mechanimOnGroundText = "OnGround";
    public string mechanimJumpText = "Jump";
    public string mechanimAttackText = "Eat";
    public string mechanimDieText = "Die";
    public BoidAnim boidAnim;
    /// <summary>
    /// Animate runs only while this is true; a death on the legacy path clears it.
    /// </summary>
    public bool playAnimations = true;
    public float turnThreshold = 25;
    /// <summary>
    /// On the legacy path it scales ground speed into walk clip progress per second; on the Mecanim
    /// path it scales the Animator's playback speed.
    /// </summary>
    public float walkAnimCoefficient = 0.5f;
    public float runAnimCoefficient = 0.5f;
    // Animations
    public string walkAnimName;
    public string runAnimName;
    public string idleAnimName;
    public string dieAnimName;
    public string jumpAnimName;
    public string attackAnimName;
    public string turnLeftAnimName;
    public string turnRightAnimName;
    public float walkingTurnCoeff;

    // Sound
    public bool soundSystem = false;
    public float maxSoundDistance = 1000;
    public AudioClip walkSound;
    public float walkSoundPhaseShift = 0;
    public float walkSoundVolume = 1.0f;

    // Particle System
    public bool walkingParticleSystem = false;
    public GameObject particleSystem;

    public GameObject customAudioSourcePrefab;
    public BoidType boid;
    private bool active = false;
    public Animator _animator;
    public Animation _animation;

    public virtual IEnumerator Init()
    {
        while (transform.GetComponent(typeof(FishID)) == null)
            yield return new WaitForSeconds(1);
        boid = ((FishID)transform.GetComponent(typeof(FishID))).boid;
        // Sound needs the prefab for its AudioSource, so without one it is switched off.
        if (customAudioSourcePrefab == null)
            soundSystem = false;
        if (soundSystem)
        {
            // The audio object is parented to the boid, so the step sound moves with it.
            GameObject audioObject = UnityEngine.Object.Instantiate(customAudioSourcePrefab, boid.boidTransform.position, Quaternion.identity);
            audioObject.transform.parent = boid.boidTransform;
            boidAnim.walkAudioSource = (AudioSource)audioObject.GetComponent(typeof(AudioSource));
            boidAnim.walkAudioSource.maxDistance = maxSoundDistance * 1;
            boidAnim.walkAudioSource.clip = walkSound;
        }
        if (mechanim)
            _animator = (Animator)GetComponent(typeof(Animator));
        else
        {
            // Clip states are looked up by name on this object's Animation component.
            _animation = (Animation)GetComponent(typeof(Animation));
            // Animations
            if (walkAnimName != string.Empty)
            {
                boidAnim.walkAnim = _animation[walkAnimName];
                boidAnim.walkAnim.wrapMode = WrapMode.Loop;
                ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).Stop(walkAnimName);
                // Zero playback speed for walking animals, because Animate moves the clip by
                // ground speed instead.
                if (boid.animalType == AnimalType.walking)
                    boidAnim.walkAnim.speed = 0;
            }
            if (runAnimName != string.Empty)
            {
                boidAnim.runAnim = _animation[runAnimName];
                boidAnim.runAnim.wrapMode = WrapMode.Loop;
                ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).Stop(runAnimName);
                if (boid.animalType == AnimalType.walking)
                    boidAnim.runAnim.speed = 0;
            }
            if (idleAnimName != string.Empty)
            {
                boidAnim.idleAnim = _animation[idleAnimName];
                boidAnim.idleAnim.wrapMode = WrapMode.Loop;
                // A random starting phase keeps boids that share the idle clip out of step with
                // each other.
                boidAnim.idleAnim.normalizedTime = UnityEngine.Random.Range(0, 1.0f);
                ((Animation)boid.boidTransform.GetComponent(typeof(Animation))).Stop(idleAnimName);
            }
            if (attackAnimName != string.Empty)
            {
                boidAnim.attackAnim = _animation[attackAnimName];
                boidAnim.attackAnim.wrapMode = WrapMode.Loop;
            }
            // Die and jump play once and stop; the turn clips ping-pong back and forth.
            if (dieAnimName != string.Empty)
            {
                boidAnim.dieAnim = _animation[dieAnimName];
                boidAnim.dieAnim.wrapMode = WrapMode.Once;
            }
            if (jumpAnimName != string.Empty)
            {
                boidAnim.jumpAnim = _animation[jumpAnimName];
                boidAnim.jumpAnim.wrapMode = WrapMode.Once;
            }
            if (turnLeftAnimName != string.Empty)
            {
                boidAnim.turnLeftAnim = _animation[turnLeftAnimName];
                boidAnim.turnLeftAnim.wrapMode = WrapMode.PingPong;
            }
            if (turnRightAnimName != string.Empty)
            {
                boidAnim.turnRightAnim = _animation[turnRightAnimName];
                boidAnim.turnRightAnim.wrapMode = WrapMode.PingPong;
            }
        }
        active = true;
    }

    public virtual void Start()
    {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Plays a footstep when the clip phase crosses into a new half of its cycle. For example,
    /// phase 0.3 with walkCount 0 steps and sets walkCount to 1; phase 0.4 then does nothing; phase
    /// 0.6 steps and sets it back to 0.
    /// </summary>
    public virtual void WalkSound(BoidAnim boidAnim, float _time, float _t)
    {
        bool isStepped = false;
        // Only the fractional part counts, so a normalizedTime of 3.3 is treated as phase 0.3.
        _time = (_time % 1.0f);
        if (boidAnim.walkCount == 0 && _time > 0.0f && _time < 0.5f)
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
            boidAnim.lastWalkSoundTime = Time.time;
            boidAnim.walkAudioSource.pitch = (1 + UnityEngine.Random.Range(-0.1f, 0.1f));
            boidAnim.walkAudioSource.Play();
            boidAnim.walkAudioSource.volume = walkSoundVolume;
        }
    }

    public virtual void Animate()
    {
        // Horizontal speed only, so climbing or falling does not count toward walking or running.
        float groundSpeed = new Vector3(boid.realVelocity.x, 0, boid.realVelocity.z).magnitude;
        // Speed as a fraction of current max; a resting boid (max 0) counts as standing.
        float speedFraction = boid.currentMaxSpeed > 0 ? groundSpeed / boid.currentMaxSpeed : 0;
        if (mechanim)
        {
            // For example, a ground speed of 3 with currentMaxSpeed 6 sends 0.5.
            _animator.SetFloat(mechanimSpeedText, speedFraction);
            // Turn is the heading of the movement relative to the body, 0 when moving straight ahead.
            Vector3 localVelocity = boid.boidTransform.InverseTransformDirection(boid.realVelocity);
            // Mathf.Atan2 returns radians, so the turn value is in radians and is positive when
            // moving toward the body's right.
            _animator.SetFloat(mechanimTurnText, Mathf.Atan2(localVelocity.x, localVelocity.z));
            _animator.SetBool(mechanimOnGroundText, boid.isGrounded);
            // Attacking needs all three conditions: targeting, nearly stopped and arrived.
            if (boid.mentalState == MentalState.targeting && groundSpeed < 0.1 && boid.arrived)
                _animator.SetBool(mechanimAttackText, true);
            else
                _animator.SetBool(mechanimAttackText, false);
            if (boid.alive == false)
                _animator.SetBool(mechanimDieText, true);
            else
                _animator.SetBool(mechanimDieText, false);
            AnimatorStateInfo State = _animator.GetCurrentAnimatorStateInfo(0);
            // Playback speed follows movement only while the base layer's "Blend Tree" is active.
            if (State.nameHash == Animator.StringToHash("Base Layer.Blend Tree"))
                _animator.speed = speedFraction * walkAnimCoefficient;
        }
        else
        {
            // IDLE
            if (boidAnim.idleAnim)
                boidAnim.idleAnim.normalizedTime = boidAnim.idleAnim.normalizedTime + Time.deltaTime * 0.1f;
            // NON-WALKING ANIMALS
            if (boid.animalType != AnimalType.walking)
            {
                // Non-walking animals cross-fade to the walk clip while descending and to the run
                // clip otherwise.
                if (boid.vel.y < 0)
                    _animation.CrossFade(walkAnimName, 0.1f);
                else
                    _animation.CrossFade(runAnimName, 0.1f);
            }
            // ANIMAL WALKING
            else
            {
                // DEATH
                if (boid.alive == false)
                {
                    // Clearing playAnimations stops further Animate calls, so nothing replaces the
                    // die fade.
                    _animation.CrossFade(dieAnimName, 0.25f);
                    playAnimations = false;
                }
                else
                {
                    // JUMPING
                    if (boid.isGrounded == false)
                        _animation.CrossFade(jumpAnimName, 0.2f);
                    else
                    {
                        // ATTACKING
                        if (boid.mentalState == MentalState.targeting && groundSpeed < 0.1 && boid.arrived)
                            _animation.CrossFade(attackAnimName, 0.1f);
                        else
                        {
                            // IDLE
                            if (groundSpeed < 0.1)
                                _animation.CrossFade(idleAnimName, 0.25f);
                            else
                            {
                                // RUNNING
                                if (groundSpeed > boid.walkSpeed)
                                    _animation.CrossFade(runAnimName, 0.25f);
                                else
                                    // WALKING
                                    _animation.CrossFade(walkAnimName, 0.25f);
                            }
                        }
                    }
                }
                // speed based animations
                if (groundSpeed > boid.walkSpeed)
                {
                    // Only the clip matching the current gait is advanced. For example, a ground
                    // speed of 2, runAnimCoefficient 0.5 and a 0.02 second frame add 0.02 to
                    // normalizedTime.
                    if (boidAnim.runAnim != null)
                        boidAnim.runAnim.normalizedTime = boidAnim.runAnim.normalizedTime + groundSpeed * runAnimCoefficient * Time.deltaTime;
                    // The footstep follows the phase of the clip being advanced; WalkSound keeps
                    // only its fractional part.
                    if (soundSystem && boidAnim.runAnim != null)
                        WalkSound(boidAnim, boidAnim.runAnim.normalizedTime, Time.deltaTime);
                }
                else
                {
                    if (boidAnim.walkAnim != null)
                        boidAnim.walkAnim.normalizedTime = boidAnim.walkAnim.normalizedTime + groundSpeed * walkAnimCoefficient * Time.deltaTime;
                    if (soundSystem && boidAnim.walkAnim != null)
                        WalkSound(boidAnim, boidAnim.walkAnim.normalizedTime, Time.deltaTime);
                }
            }
        }
    }

    public virtual void LateUpdate()
    {
        // Nothing runs until Init has cached the boid and its clips.
        if (active == false)
            return;
        if (playAnimations == true)
            Animate();
    }

    public virtual void Main()
    {
    }
}
