using System.Collections.Generic;
using System.Linq;
using RenbeVik.GMConsole;
using UnityEngine;

/// <summary>
/// The game's analytics: logs each event with its parameters.
/// </summary>
public class AnalycticService : SingletonMono<AnalycticService>
{
    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        string values = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[Analytics] " + eventName + " {" + values + "}");
    }
}
