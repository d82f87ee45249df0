/*
 * Drives a fish's jaw bone open and shut through four mouth states: closed, opening, opened and
 * closing. Init waits for a FishID component, reads its boid and records the jaw's rest rotation,
 * and LateUpdate does nothing until then. Each LateUpdate first chooses a command from the boid's
 * distance to its closest target. Inside the ready band it opens fast, and inside the bite sphere
 * it shuts fast. Otherwise it makes a timed random bite or a slow close. The current state then
 * moves a 0..1 timer that Animate turns into a jaw angle, and opening may play a clip.
 */
using UnityEngine;

using System;
using System.Collections;

[Serializable]
public class LipController : MonoBehaviour
{
	private BoneType lipBoneBottom;

	public MouthStatus mouthStatus = MouthStatus.closed;

	/// <summary>
	/// Seconds since the last random bite, compared against randomBiteTime in LateUpdate.
	/// </summary>
	private float nextBiteTimer;

	private float randomBiteTime = 3;

	public Transform jawBone;

	public Vector3 lipBoneTargetAngle = new Vector3( 0, 0, 40 );

	public float lipBoneOpeningSpeed = 1;

	public float lipBoneClosingSpeed = 1;

	public Vector2 lipBoneOpenWaitTimeRange = new Vector2( 0, 1 );

	public float minBiteTime = 3;

	public float maxBiteTime = 5;

	public bool randomBite = true;

	/// <summary>
	/// At -1 or below the gizmo is hidden and the distance tests in LateUpdate never pass, because
	/// a distance is never negative, so only random bites or closing happen.
	/// </summary>
	public float biteTargetMouthReadyDistance = -1;

	public float biteTargetMouthBiteDistance = -1;

	public bool soundSystem;

	public AudioClip attackSound;

	public AudioClip idleSound;

	private AudioSource audioSource;

	public Vector2 pitchRange = new Vector2( 1, 2 );

	public float maxSoundDistance = 1000;

	public bool debugLog;

	public GameObject customAudioSourcePrefab;

	/// <summary>
	/// Seconds WaitOpen keeps the mouth open; drawn only when a random bite starts and 0 until
	/// then.
	/// </summary>
	private float lipBoneOpenWaitTime;

	private float waitTimer;

	/// <summary>
	/// Multiplies both opening and closing rates; set by the most recent Open or Close.
	/// </summary>
	private float speedFactor = 1;

	private bool inRange;

	private bool active;

	private BoidType boid;

	/// <summary>
	/// Float Random.Range includes both ends, so the defaults give a gap of 3 to 5 seconds.
	/// </summary>
	public virtual void SetNextBiteTime( float _minBiteTime, float _maxBiteTime )
	{
		randomBiteTime = UnityEngine.Random.Range( _minBiteTime, _maxBiteTime );
	}

	public virtual IEnumerator Init()
	{
		// Polls once per second, so the boid may be read up to a second after FishID appears.
		while ( transform.GetComponent<FishID>() == null )
		{
			yield return  new WaitForSeconds( 1f );
		}
		boid = transform.GetComponent<FishID>().boid;
		active = true;
		lipBoneBottom = new BoneType();
		lipBoneBottom.transform = jawBone;
		lipBoneBottom.defaultRotation = jawBone.localRotation;
		SetNextBiteTime( minBiteTime, maxBiteTime );
		// With no prefab the sound system is forced off, so OpenSound never reaches the unset
		// audioSource.
		if ( customAudioSourcePrefab == null )
		{
			soundSystem = false;
		}
		if ( soundSystem )
		{
			GameObject audioObject = Instantiate( customAudioSourcePrefab, transform.position, Quaternion.identity );
			audioObject.transform.parent = transform;
			audioSource = (AudioSource)audioObject.GetComponent( typeof(AudioSource) );
			audioSource.maxDistance = maxSoundDistance * 1f;
		}
	}

	public virtual void OnDrawGizmosSelected()
	{
		if ( !jawBone )
		{
			return;
		}
		Gizmos.color = Color.yellow;
		// A sphere is drawn only for distances above -1, the value that turns the test off.
		if ( !(biteTargetMouthReadyDistance <= -1f) )
		{
			Gizmos.DrawWireSphere( jawBone.position, biteTargetMouthReadyDistance );
		}
		Gizmos.color = Color.red;
		if ( !(biteTargetMouthBiteDistance <= -1f) )
		{
			Gizmos.DrawWireSphere( jawBone.position, biteTargetMouthBiteDistance );
		}
	}

	/// <summary>
	/// Starts a clip only when none is playing, so repeated calls while the mouth opens do not
	/// restart it. Fleeing scales the pitch range by 1.5, so a range of 1..2 becomes 1.5..3.
	/// </summary>
	public virtual void OpenSound()
	{
		if ( soundSystem && !audioSource.isPlaying )
		{
			if ( boid.mentalState  ==  MentalState.targeting )
			{
				audioSource.clip = attackSound;
			}
			else
			{
				audioSource.clip = idleSound;
			}
			audioSource.pitch = UnityEngine.Random.Range( pitchRange.x, pitchRange.y );
			if ( boid.mentalState  ==  MentalState.fleeing )
			{
				audioSource.pitch = UnityEngine.Random.Range( pitchRange.x * 1.5f, pitchRange.y * 1.5f );
			}
			audioSource.Play();
		}
	}

	public virtual void AnimateOpening()
	{
		OpenSound();
		// With opening speed 1, factor 4 and 0.02 s frames the timer gains 0.08 a frame and passes
		// 1 on the 13th.
		lipBoneBottom.timer = lipBoneBottom.timer + UnityEngine.Time.deltaTime * speedFactor * lipBoneOpeningSpeed;
		// Clamping to 1 and zeroing waitTimer lets WaitOpen count the hold from zero.
		if ( !(lipBoneBottom.timer <= 1f) )
		{
			mouthStatus = MouthStatus.opened;
			lipBoneBottom.timer = 1;
			waitTimer = 0;
		}
		if ( debugLog )
		{
			Debug.Log( "opening " + lipBoneBottom.timer );
		}
		Animate();
	}

	public virtual void AnimateClosing()
	{
		lipBoneBottom.timer = lipBoneBottom.timer - UnityEngine.Time.deltaTime * speedFactor * lipBoneClosingSpeed;
		// Below 0 the timer clamps and the state becomes closed, which LateUpdate no longer
		// animates.
		if ( !(lipBoneBottom.timer >= 0f) )
		{
			lipBoneBottom.timer = 0;
			mouthStatus = MouthStatus.closed;
		}
		if ( debugLog )
		{
			Debug.Log( "closing " + lipBoneBottom.timer );
		}
		Animate();
	}

	public virtual void WaitOpen()
	{
		waitTimer += UnityEngine.Time.deltaTime;
		// Resetting the timer to 1 makes closing start from fully open.
		if ( !(waitTimer <= lipBoneOpenWaitTime) )
		{
			mouthStatus = MouthStatus.closing;
			lipBoneBottom.timer = 1;
		}
		if ( debugLog )
		{
			Debug.Log( "waiting " + waitTimer );
		}
	}

	public virtual void Animate()
	{
		// Hermite eases from 0 at timer 0 to the target angle at timer 1, and only the z component
		// is applied.
		lipBoneBottom.animateAddLineerBone( new Vector3( 0, 0, MathFx.Hermite( 0f, lipBoneTargetAngle.z, lipBoneBottom.timer ) ) );
	}

	public virtual void Start()
	{
		StartCoroutine( Init() );
	}

	public virtual void Open( float _speedFactor )
	{
		speedFactor = _speedFactor;
		mouthStatus = MouthStatus.opening;
	}

	public virtual void Close( float _speedFactor )
	{
		speedFactor = _speedFactor;
		mouthStatus = MouthStatus.closing;
	}

	public virtual void LateUpdate()
	{
		if ( !active )
		{
			return;
		}
		float disToTarget = ( lipBoneBottom.transform.position - boid.closestTargetPosition ).magnitude;
		inRange = false;
		// Calling Open every frame here keeps the jaw open while the target stays in the band,
		// because AnimateOpening at a full timer re-enters opened at once.
		if ( boid.mentalState == MentalState.targeting && !(disToTarget >= biteTargetMouthReadyDistance) && !(disToTarget <= biteTargetMouthBiteDistance) )
		{
			Open( 4 );
			inRange = true;
			if ( debugLog )
			{
				Debug.Log( "ready " );
			}
		}
		else
		{
			if ( boid.mentalState == MentalState.targeting && !(disToTarget >= biteTargetMouthBiteDistance) )
			{
				// Snaps shut at factor 8, twice the ready opening rate.
				Close( 8 );
				inRange = true;
				if ( debugLog )
				{
					Debug.Log( "hamm " );
				}
			}
			else
			{
				if ( randomBite )
				{
					if ( debugLog )
					{
						Debug.Log( "random " );
					}
					// The bite clock runs only when no targeting command applied this frame. Each
					// bite draws a new gap and a new hold time.
					nextBiteTimer += UnityEngine.Time.deltaTime;
					if ( !(nextBiteTimer <= randomBiteTime) )
					{
						nextBiteTimer = 0;
						SetNextBiteTime( minBiteTime, maxBiteTime );
						lipBoneOpenWaitTime = UnityEngine.Random.Range( lipBoneOpenWaitTimeRange.x, lipBoneOpenWaitTimeRange.y );
						Open( 1 );
					}
				}
				else
				{
					Close( 0.5f );
				}
			}
		}
		// The state is stepped after the command, so a command takes effect in the same frame.
		if ( mouthStatus == MouthStatus.opening )
		{
			AnimateOpening();
		}
		else
		{
			if ( mouthStatus == MouthStatus.closing )
			{
				AnimateClosing();
			}
			else
			{
				if ( mouthStatus == MouthStatus.opened )
				{
					WaitOpen();
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
