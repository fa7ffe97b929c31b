/*
 * A serializable snapshot of one dynamic object, filled and read by DynamicSave. Clone makes a
 * shallow copy, which is a full copy here because every field is a value type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DynamicSaveData : ICloneable
{
    public float savedPositionX;
    public float savedPositionY;
    public float savedPositionZ;

    public float savedRotationX;
    public float savedRotationY;
    public float savedRotationZ;
    public float savedRotationW;

    public bool savedEnabled = true;
    public bool pullPushActive = true;

    public bool isKinematic;

    public int sfSavedState = 1;
    public bool sfSavedEnabled;
    public int id;
    public bool constructSaved;

    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
