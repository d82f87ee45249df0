/// <summary>
/// Serializable set of five movement mechanisms, numbered 0 to 4.
/// </summary>
[System.Serializable]
public enum MovementType
{
	rigidbody,
	pseudoPhysics,
	characterController,
	pbCharacterController,
	pbCharacterController2
}
