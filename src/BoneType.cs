/*
 * Holds one animated bone's transform and rest rotation and moves it around that rest pose. The
 * static helpers find and bind the transform and record its local rotation, which every animate
 * method then offsets, so one of them must run first.
 */
using UnityEngine;

[System.Serializable]
public class BoneType
{
    public Transform transform;
    public Quaternion defaultRotation;

    public Vector3 targetRotation;
    public float velocity;

    public float timer;

    /// <summary>
    /// Depth-first search of the descendants of _parent, not _parent itself, returning the first
    /// transform named bonename or null.
    /// </summary>
    static public Transform findBone(Transform _parent, string bonename)
    {
        Transform finded;
        foreach (Transform abone in _parent)
        {
            if (abone.name == bonename)
                return abone;
            else
            {
                finded = findBone(abone, bonename);
                if (finded != null)
                {
                    if (finded.name == bonename)
                        return finded;
                    else
                        return null;
                }
            }
    }
    return null;
}

static public void initBone(string boneName, Transform rootTransform, BoneType _bone)
{
    // These names are skipped, leaving the bone untouched.
    if (boneName == string.Empty || boneName == "_left" || boneName == "_right")
        return;

    _bone.transform = findBone(rootTransform, boneName);

    if (_bone.transform == null)
        Debug.Log("    " + boneName + " not found.");
    else
        _bone.defaultRotation = _bone.transform.localRotation;
}

static public void initBone(Transform boneTransform, BoneType _bone)
{
    _bone.transform = boneTransform;

    if (_bone.transform == null)
        Debug.Log(" bone not found.");
    else
        _bone.defaultRotation = _bone.transform.localRotation;
}

public virtual void animatePingPongBone(Vector3 _amount, float speed)
{
    timer += Time.deltaTime * speed;
    // PingPong moves the factor from 0 to 1 and back, so timer 1.5 gives 0.5 of _amount.
    Vector3 v = defaultRotation.eulerAngles + _amount * Mathf.PingPong(timer, 1);
    Quaternion rotation = transform.localRotation;
    rotation.eulerAngles = v;
    transform.localRotation = rotation;
}

public virtual void animateAddLineerBone(Vector3 _amount)
{
    Vector3 v = this.defaultRotation.eulerAngles + _amount;
    Quaternion rotation = transform.localRotation;
    rotation.eulerAngles = v;
    transform.localRotation = rotation;
}

public virtual void animateLineer(Vector3 _minAmount, Vector3 _maxAmount, Vector3 _time)
{
    // Only _time.x is used as the blend between the two offsets from the rest rotation.
    transform.localRotation = Quaternion.Slerp((defaultRotation * Quaternion.Euler(_minAmount)), (defaultRotation * Quaternion.Euler(_maxAmount)), _time.x);
}
}
