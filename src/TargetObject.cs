/*
 * Serializable record holding a Transform, an integer priority, and a distance that defaults to
 * ten million.
 */
using System;
using UnityEngine;

[Serializable]
public class TargetObject
{
    public int priority;

    public Transform _transform = null;

    public float distance = 10000000;
}
