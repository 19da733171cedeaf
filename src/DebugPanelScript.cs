using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The debug log panel, on the object tagged "Debug". In a debug build it installs MyLogger, so
/// every log line reaches the panel as well as the console.
/// </summary>
public class DebugPanelScript : MonoBehaviour
{
    [SerializeField]
    private Text text;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (Debug.isDebugBuild)
        {
            new MyLogger();
        }
    }

    public void PrintLine(string line)
    {
        text.text += line + "\n";
    }
}
