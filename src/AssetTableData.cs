/*
 * Serializable record holding a Unity object reference, a name and a flag.
 */
using UnityEngine;

[System.Serializable]
public class AssetTableData
{
    public Object dir;

    public string name;
    /// <summary>
    /// Defaults to true, so new entries start out marked as used.
    /// </summary>
    public bool used = true;

    public AssetTableData()
    {
    }
}
