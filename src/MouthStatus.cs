/// <summary>
/// Serializable four-step cycle of mouth positions, numbered 0 to 3.
/// </summary>
[System.Serializable]
public enum MouthStatus
{
	opening,
	opened,
	closing,
	closed
}
