// Replacement of the outside script HeadLookController, written from its callers: the look
// target and smoothing that the project's look scripts set.
using System;
using UnityEngine;

[Serializable]
public class HeadLookController : MonoBehaviour
{
	public Vector3 target;
	public float smoothing = 0.5f;
}
