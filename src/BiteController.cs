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
public class BiteController : MonoBehaviour
{
    public String prayTag = "food";

    public float hitPoint = 30f;

    public virtual void OnTriggerEnter(Collider other)
    {
        // Only an exact tag match bites; the comparison is case-sensitive. SendMessage requires
        // the target to have a Hit receiver, or Unity logs an error.
        if ((other.gameObject.tag == prayTag))
            other.gameObject.SendMessage("Hit", hitPoint);
    }

    public BiteController()
    {
    }

    #pragma warning disable 169, 219
    public virtual void Main()
    {
    }
    #pragma warning restore 169, 219
}
