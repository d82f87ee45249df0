/*
 * Holds a display name and three sprites set in the inspector, with no behavior.
 */
using System;
using UnityEngine;
[Serializable]
public class EchoSystemInfo : MonoBehaviour
{
    public string name;
    public Sprite titleTexture;
    public Sprite bottomTexture;
    public Sprite bottomTexture2;

    public virtual void Main()
    {
    }
}
