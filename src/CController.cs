using System;
using UnityEngine;

/// <summary>
/// Physics-based character controller: moves its Rigidbody with the given velocity and tells
/// whether it stands on ground, and that ground's normal.
/// </summary>
[Serializable]
public class CController : MonoBehaviour
{
    public float groundCheckDistance = 0.3f;
    public bool Grounded;
    public Vector3 groundNormal = Vector3.up;

    public virtual void Move(Vector3 velocity)
    {
        RaycastHit hit;
        Grounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 0.1f + groundCheckDistance);
        groundNormal = Grounded ? hit.normal : Vector3.up;
        Rigidbody body = GetComponent<Rigidbody>();
        // On ground the move follows the slope; in the air the body keeps falling.
        Vector3 v = Grounded ? Vector3.ProjectOnPlane(velocity, groundNormal) : velocity;
        if (!Grounded)
            v.y = body.velocity.y;
        body.velocity = v;
    }
}
