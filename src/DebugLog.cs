/*
 * Holds one static list of DebugLogData shared app-wide; UIPopupDebugLog reads it and clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLog
{
    /// <summary>
    /// Static and shared, so clearing it from the popup empties it for every reader.
    /// </summary>
    public static List<DebugLogData> logDataList = new List<DebugLogData>();

    public static void LogCallback(string condition, string stackTrace, LogType type)
    {
    }
}
