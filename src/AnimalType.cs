/// <summary>
/// Serializable set of three kinds of movement, numbered 0 to 2.
/// </summary>
[System.Serializable]
public enum AnimalType
{
	walking,
	swimming,
	flying
}
