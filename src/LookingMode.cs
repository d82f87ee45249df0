/// <summary>
/// Serializable set of eleven gaze choices, numbered 0 to 10.
/// </summary>
[System.Serializable]
public enum LookingMode
{
	lookAround,
	lookTarget,
	lookInterestingPoint,
	lookForward,
	lookLeft,
	lookRight,
	lookUp,
	lookDown,
	lookMovementDirection,
	lookFriend,
	lookPartner
}
