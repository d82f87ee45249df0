using System;
using UnityEngine;

/// <summary>
/// A nest spot for flying boids; holds the bird that has taken it, or null while it is free.
/// </summary>
[Serializable]
public class LandingPoint : MonoBehaviour
{
    public Transform nestingBird;
}
