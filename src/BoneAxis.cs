/// <summary>
/// Serializable choice of one of three axes, numbered 0 to 2.
/// </summary>
[System.Serializable]
public enum BoneAxis
{
	typeX,
	typeY,
	typeZ
}
