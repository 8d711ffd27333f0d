using UnityEngine;

/// <summary>
/// Hands log messages on to the engine log by their type. The instance always exists, since it is
/// used from catch blocks.
/// </summary>
public class LogOutputHandler {
    public static readonly LogOutputHandler instance = new LogOutputHandler();

    public static void HandleLog(string message, LogType type) {
        instance.HandleLog(message, string.Empty, type);
    }

    public void HandleLog(string logString, string stackTrace, LogType type) {
        string text = string.IsNullOrEmpty(stackTrace) ? logString : logString + "\n" + stackTrace;
        switch (type) {
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                Debug.LogError(text);
                break;
            case LogType.Warning:
                Debug.LogWarning(text);
                break;
            default:
                Debug.Log(text);
                break;
        }
    }
}
