using UnityEngine;

/// <summary>
/// Thin logging front end used by the backend and start-up code; forwards to Unity's Debug log.
/// </summary>
public static class LogUtil
{
    public static void Info(object message)
    {
        Debug.Log(message);
    }

    public static void Error(string message)
    {
        Debug.LogError(message);
    }
}
