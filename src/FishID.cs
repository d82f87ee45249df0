/*
 * Links an object to its boid record; other components wait for it.
 */
using System;
using UnityEngine;

[Serializable]
public class FishID : MonoBehaviour
{
    public BoidSystem species;
    public BoidType boid;

    public virtual void Main()
    {
    }
}
