/// <summary>
/// Serializable set of nine behaviour states, numbered 0 to 8.
/// </summary>
[System.Serializable]
public enum MentalState
{
	targeting,
	fleeing,
	wandering,
	flocking,
	resting,
	pathFollowing,
	nesting,
	external,
	flirting
}
