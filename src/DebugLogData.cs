/*
 * A single log record holding its type, message, optional stack trace and creation time. Every
 * constructor stamps tickTime from DateTime.Now, and the popup sorts on that value to show the
 * newest entries first.
 */
using System;
using UnityEngine;

public class DebugLogData
{
    public LogType logType;
    public string message;
    public string stackTrace;
    /// <summary>
    /// Local time in 100-nanosecond ticks, taken when the record is constructed and not when the
    /// event happened.
    /// </summary>
    public long tickTime;

    public DebugLogData()
    {
        tickTime = DateTime.Now.Ticks;
    }

    public DebugLogData(LogType logType, string message)
    {
        this.logType = logType;
        this.message = message;
        this.tickTime = DateTime.Now.Ticks;
    }

    public DebugLogData(LogType logType, string message, string stackTrace)
    {
        this.logType = logType;
        this.message = message;
        this.stackTrace = stackTrace;
        this.tickTime = DateTime.Now.Ticks;
    }
}
