/// <summary>
/// Serializable set of three flirting roles, numbered 0 to 2.
/// </summary>
[System.Serializable]
public enum FlirtType
{
	active,
	passive,
	neutral
}
