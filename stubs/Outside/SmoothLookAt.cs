// Replacement of the outside camera script SmoothLookAt, written from its callers: turns the
// camera toward its target.
using System;
using UnityEngine;

[Serializable]
public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	public float damping = 6f;

	public void LateUpdate()
	{
		if (!target)
			return;
		Quaternion wanted = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
		transform.rotation = Quaternion.Slerp(transform.rotation, wanted, Time.deltaTime * damping);
	}
}
