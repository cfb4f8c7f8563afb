/*
 * Defines a serializable pair of ints set by its constructor, and a ScriptableObject whose two
 * serialized string lists are exposed through getters that hand out the lists themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PCShaderValues
{
    public int HairAndEyeBrowID;
    public int EyeID;

    public PCShaderValues(int hairColorID, int eyeColorID)
    {
        HairAndEyeBrowID = hairColorID;
        EyeID = eyeColorID;
    }
}

public class PCSetting : ScriptableObject
{
    [SerializeField] private List<string> _hairs;
    [SerializeField] private List<string> _eyes;

    public List<string> Hairs
    {
        get { return _hairs; }
    }

    public List<string> Eyes
    {
        get { return _eyes; }
    }
}
