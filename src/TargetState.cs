[System.Serializable]
public enum TargetState
{
	/// <summary>
	/// show spreads markers out and fades them in; hide gathers them and fades out.
	/// </summary>
	show,
	hide
}
