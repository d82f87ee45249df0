// Replacement of the outside script MathFx, written from its callers.
using UnityEngine;

public class MathFx
{
	// Ease-in-ease-out interpolation from start to end.
	public static float Hermite(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
	}
}
