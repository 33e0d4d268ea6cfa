/*
 * A ScriptableObject asset that stores a serialized list of FX entries, each with a name, a count
 * and an asset-bundle flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DB_FX : ScriptableObject
{
    [HideInInspector]
    public List<FXLoadData> list = null;
}

[Serializable]
public class FXLoadData
{
    public string name;
    public int count = 0;
    public bool fromAssetBundle = true;
}
