// Replacement of the outside camera script SmoothCameraOrbit, written from its callers: keeps the
// camera distance units behind its target, looking at it.
using System;
using UnityEngine;

[Serializable]
public class SmoothCameraOrbit : MonoBehaviour
{
	public Transform target;
	public float distance = 10f;

	public void LateUpdate()
	{
		if (!target)
			return;
		transform.position = target.position - transform.forward * distance;
		transform.LookAt(target.position);
	}
}
