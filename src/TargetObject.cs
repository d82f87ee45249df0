using System;
using UnityEngine;
using Object = System.Object;
using Array = System.Array;
using ObsoleteAttribute = System.ObsoleteAttribute;
using SerializeField = UnityEngine.SerializeField;
using HeaderAttribute = UnityEngine.HeaderAttribute;
using RangeAttribute = UnityEngine.RangeAttribute;
using TooltipAttribute = UnityEngine.TooltipAttribute;
using SpaceAttribute = UnityEngine.SpaceAttribute;

[Serializable]
public class TargetObject
{
    public int priority;

    /// <summary>
    /// Stays null until a target is assigned; check before use.
    /// </summary>
    public Transform _transform = null;

    /// <summary>
    /// Starts far away so any real measured distance is smaller and replaces it.
    /// </summary>
    public float distance = 10000000;
}
