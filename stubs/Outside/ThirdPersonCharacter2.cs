// Replacement of the outside character script ThirdPersonCharacter2, written from its callers:
// moves the Rigidbody along the wanted move over the ground under it.
using System;
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
	[Serializable]
	public class ThirdPersonCharacter2 : MonoBehaviour
	{
		public float groundCheckDistance = 0.3f;
		public Vector3 m_GroundNormal = Vector3.up;

		public void Move(Vector3 move, bool crouch, bool jump)
		{
			RaycastHit hit;
			bool grounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 0.1f + groundCheckDistance);
			m_GroundNormal = grounded ? hit.normal : Vector3.up;
			Rigidbody body = GetComponent<Rigidbody>();
			Vector3 velocity = Vector3.ProjectOnPlane(move, m_GroundNormal);
			if (!grounded)
				velocity.y = body.velocity.y;
			body.velocity = velocity;
		}
	}
}
