/// <summary>
/// Eases a group of GUITexture markers around this object, either spread out at their own places or
/// pushed out to hiding places, and fades their alpha to match. Start records each marker's offset
/// and derives the hiding offsets from the average offset. Show, Hide and the HideAndShow coroutine
/// only change targetState and play a sound. Update moves every marker toward the places for the
/// current state each frame.
/// </summary>
[System.Serializable]
public class TargetManagerGUI : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Each marker's target position and fade come from targetState; Start snaps every marker to
	/// the centre of their places so the first show spreads them outward.
	/// </summary>
	public UnityEngine.GUITexture[] targetTransform;
	/// <summary>
	/// Offsets from this object's position, indexed like targetTransform, so markers follow the
	/// object when it moves.
	/// </summary>
	private UnityEngine.Vector3[] targetDefaultPositions;
	private UnityEngine.Vector3[] targetCurrentPositions;
	private UnityEngine.Vector3[] targetHidingPositions;
	/// <summary>
	/// SmoothDamp reads and updates these per-marker velocities, so they must persist between
	/// frames; colorVelocity does the same for alpha.
	/// </summary>
	private UnityEngine.Vector3[] targetVelocity;
	private UnityEngine.Color[] targetDefaultColors;
	private float[] colorVelocity;
	public TargetState targetState = TargetState.show;
	/// <summary>
	/// Update compares this with targetState to detect a change, and Start syncs the two so that
	/// the first frame is not seen as a change.
	/// </summary>
	private TargetState lastTargetState = TargetState.show;
	public float guiAlpha = 0;
	public float t = 0;
	public float fadeinoutTime = 2;
	public UnityEngine.Vector3 centerPosition = UnityEngine.Vector3.zero;
	public UnityEngine.AnimationCurve animationCurve;
	public UnityEngine.AudioClip[] audioClip;
	public UnityEngine.AudioSource audioSource;
	public virtual void  Start()
	{
		targetDefaultPositions = new UnityEngine.Vector3[targetTransform.Length];
		targetHidingPositions = new UnityEngine.Vector3[targetTransform.Length];
		targetVelocity = new UnityEngine.Vector3[targetTransform.Length];
		targetCurrentPositions = new UnityEngine.Vector3[targetTransform.Length];
		targetDefaultColors = new UnityEngine.Color[targetTransform.Length];
		colorVelocity = new float[targetTransform.Length];
		for (int i = 0; i < targetTransform.Length; i++)
		{
			targetDefaultPositions[i] = targetTransform[i].transform.position - this.transform.position;
			targetCurrentPositions[i] = targetTransform[i].transform.position;
			targetDefaultColors[i] = targetTransform[i].color;
			// The sum starts from the inspector value of centerPosition, so a non-zero value there
			// shifts the average.
			centerPosition += targetDefaultPositions[i];
		}
		centerPosition /= targetTransform.Length;
		for (int j = 0; j < targetTransform.Length; j++)
		{
			targetTransform[j].transform.position = centerPosition + this.transform.position;
			// Moves each marker outward from the centre by 1.5 times its distance from it; for
			// example, offset (2,0,0) with centre (0,0,0) hides at (5,0,0).
			targetHidingPositions[j] = (targetDefaultPositions[j] + (targetDefaultPositions[j] - centerPosition) * 1.5F);
		}
		lastTargetState = targetState;
	}
	/// <summary>
	/// Returns early when already shown, so repeated calls don't replay the sound. Show plays
	/// audioClip[0] and Hide plays audioClip[1], so audioClip needs at least two entries.
	/// </summary>
	public virtual void  Show()
	{
		if (targetState == TargetState.show)
		{
			return;
		}
		audioSource.clip = audioClip[0];
		audioSource.Play();
		targetState = TargetState.show;
	}
	public virtual void  Hide()
	{
		if (targetState == TargetState.hide)
		{
			return;
		}
		targetState = TargetState.hide;
		audioSource.clip = audioClip[1];
		audioSource.Play();
	}
	/// <summary>
	/// Runs only when started with StartCoroutine. It has no guard, so both sounds always play, and
	/// the markers head outward for 0.2 seconds before turning back.
	/// </summary>
	public virtual System.Collections.IEnumerator  HideAndShow()
	{
		targetState = TargetState.hide;
		audioSource.clip = audioClip[1];
		audioSource.Play();
		yield return new UnityEngine.WaitForSeconds(0.2F);
		targetState = TargetState.show;
		audioSource.clip = audioClip[0];
		audioSource.Play();
	}
	public virtual void  Update()
	{
		// t restarts at 0 on each state change and is clamped to 0..1 at the end of Update, so the
		// curve is read only across that range.
		t += UnityEngine.Time.deltaTime / 1;
		guiAlpha = animationCurve.Evaluate(t);
		for (int i = 0; i < targetTransform.Length; i++)
		{
			UnityEngine.Vector3 targetPosition = default(UnityEngine.Vector3);
			float alpha = 0;
			if (targetState == TargetState.show)
			{
				targetPosition = targetDefaultPositions[i] + this.transform.position;
				alpha = 1;
			}
			else if (targetState == TargetState.hide)
			{
				targetPosition = targetHidingPositions[i] + this.transform.position;
				alpha = 0;
			}
			// Eases toward the target with a smooth time of 0.1 seconds; the target is recomputed
			// from this object's current position every frame.
			targetTransform[i].transform.position = UnityEngine.Vector3.SmoothDamp(targetTransform[i].transform.position, targetPosition, ref targetVelocity[i], 0.1F);
			// Alpha eases toward 1 when shown and toward 0 when hidden. Color is a struct, so it
			// is copied, changed and assigned back.
			float newAlpha = UnityEngine.Mathf.SmoothDamp(targetTransform[i].color.a, alpha, ref colorVelocity[i], 0.1F);
			UnityEngine.Color updatedColorTemp = targetTransform[i].color;
			updatedColorTemp.a = newAlpha;
			targetTransform[i].color = updatedColorTemp;
		}
		// A new state restarts t and guiAlpha from 0 and records where each marker is at that
		// moment.
		if (lastTargetState != targetState)
		{
			UnityEngine.Debug.Log("hoop");
			lastTargetState = targetState;
			for (int j = 0; j < targetTransform.Length; j++)
			{
				targetCurrentPositions[j] = targetTransform[j].transform.position;
			}
			t = 0;
			guiAlpha = 0;
		}
		t = UnityEngine.Mathf.Clamp(t, 0, 1);
	}
}
