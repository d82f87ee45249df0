/*
 * Holds a bone transform, its default rotation and a distance value.
 */
using System;
using UnityEngine;

[Serializable]
public class FishBone
{
    public Transform bone;
    public Quaternion defRotation;
    public float distance;
};
