/*
 * On trigger contact, objects tagged prayTag receive a Hit message carrying hitPoint; any other
 * tags are ignored.
 */
using System;
using UnityEngine;

[Serializable]
public class BiteController : MonoBehaviour
{
    public string prayTag = "food";

    public float hitPoint = 30f;

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == prayTag)
            other.gameObject.SendMessage("Hit", hitPoint);
    }

    public virtual void Main()
    {
    }
}
