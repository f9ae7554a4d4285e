// Stand-in for the Reporter in-game log viewer (Reporter, ReporterMessageReceiver), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    // Log lines received while enabled: "Type: message".
    public readonly List<string> Logs = new List<string>();

    void OnEnable()
    {
        Debug.LogMessage += OnLog;
    }

    void OnDisable()
    {
        Debug.LogMessage -= OnLog;
    }

    void OnLog(string message, LogType type)
    {
        Logs.Add(type + ": " + message);
    }
}

public class ReporterMessageReceiver : MonoBehaviour
{
}
