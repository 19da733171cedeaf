/*
 * Sends Unity log output to a debug panel while still passing formatted messages and exceptions on
 * to the previous handler. The constructor needs an object tagged Debug that carries a
 * DebugPanelScript. It then installs itself as the logger's handler and subscribes to
 * logMessageReceived.
 */
using UnityEngine;

public class MyLogger : ILogHandler {
    /// <summary>
    /// Captured at field initialization, before the constructor swaps in this object, so it holds
    /// the prior handler and forwarding does not loop back here.
    /// </summary>
    private ILogHandler myHandler = Debug.logger.logHandler;
    private DebugPanelScript debugScript;

    public MyLogger() {
        this.debugScript = GameObject.FindGameObjectWithTag("Debug").GetComponent<DebugPanelScript>();
        Debug.Log("CHECK THIS");
        Debug.logger.logHandler = this;
        Application.logMessageReceived += HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType logType) {
        debugScript.PrintLine(logType + ": " + stackTrace);
    }

    public void LogFormat(LogType logType, Object context, string format, params object[] args) {
        debugScript.PrintLine(logType.ToString() + ": " + string.Format(format, args));
        myHandler.LogFormat(logType, context, format, args);
    }

    public void LogException(System.Exception exception, Object context) {
        debugScript.PrintLine(exception.StackTrace);
        myHandler.LogException(exception, context);
    }
}
