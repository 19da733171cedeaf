using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DurakNetwork;
using ServerStandIn;
using TrackingSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the server stand-in, points DataScript.Keys.IP at it, builds the boot
/// objects and each scene's objects (Scenes), and runs script lines.
/// </summary>
public static class Host
{
    public static GameServer server;
    static readonly Assembly game = typeof(DataScript).Assembly;

    /// <summary>A fresh start: no objects, a new server, the boot objects. Settings stay in the prefs file.</summary>
    public static void Start(bool debugBuild = false)
    {
        EngineHost.Reset();
        PlayerPrefs.Reload();
        Debug.isDebugBuild = debugBuild;
        if (server != null)
        {
            server.Stop();
        }
        server = new GameServer();
        server.Start();
        DataScript.SaveString(DataScript.Keys.IP, "127.0.0.1:" + server.Port);
        EngineHost.sceneBuilder = BuildScene;
        Boot();
        EngineHost.Frame();
    }

    static void Boot()
    {
        GameObject debug = Build.Root("DebugPanel");
        debug.tag = "Debug";
        Build.Add<DebugPanelScript>(debug, "text", Build.Text(debug, "Log"));
        Build.Done(debug);

        GameObject network = Build.Root("Network");
        Build.Add<NetworkController>(network);
        Build.Done(network);

        GameObject popups = Build.Root("PopupManager");
        List<PopupManager.PopupPrefab> prefabs = new List<PopupManager.PopupPrefab>();
        foreach (MethodInfo m in typeof(Prefabs).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            POPUP_TYPE type;
            if (Enum.TryParse(m.Name, out type))
            {
                prefabs.Add(new PopupManager.PopupPrefab { type = type, prefab = (GameObject)m.Invoke(null, null) });
            }
        }
        Build.Add<PopupManager>(popups, "prefabs", prefabs);
        Build.Done(popups);

        GameObject audio = Build.Root("Audio");
        AudioScript audioScript = Build.Add<AudioScript>(audio, "source", Build.Add<AudioSource>(audio));
        foreach (FieldInfo f in typeof(AudioScript).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            f.SetValue(audioScript, new AudioClip { name = f.Name, length = 1 });
        }
        Build.Done(audio);

        GameObject fps = Build.Root("FpsCanvas");
        Text info = Build.Text(fps, "Info", "FPS");
        Text fpsText = Build.Text(fps, "Fps");
        Build.Add<FpsController>(Build.Go("FpsController", fps), "infoTextObject", info.gameObject, "fpsTextObject", fpsText.gameObject);
        Build.Done(fps);

        GameObject tracker = Build.Root("Tracker");
        Build.Add<MyTrackerController>(tracker, "androidKey", "example-key");
        Build.Done(tracker);
    }

    static void BuildScene(string name)
    {
        MethodInfo m = typeof(Scenes).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
        if (m != null)
        {
            m.Invoke(null, null);
        }
    }

    /// <summary>An enum member by "TYPE.MEMBER", or a command by its number.</summary>
    public static Enum ParseEnum(string text)
    {
        int number;
        if (int.TryParse(text, out number))
        {
            foreach (Type t in game.GetTypes().Where(t => t.IsEnum && t.Name.EndsWith("_COMMAND")))
            {
                if (Enum.IsDefined(t, number)) return (Enum)Enum.ToObject(t, number);
            }
            throw new ArgumentException("no command " + text);
        }
        int dot = text.LastIndexOf('.');
        Type type = game.GetTypes().First(t => t.IsEnum && (t.FullName.Replace('+', '.') == text.Substring(0, dot) || t.Name == text.Substring(0, dot)));
        return (Enum)Enum.Parse(type, text.Substring(dot + 1));
    }

    static int Command(string text)
    {
        return Convert.ToInt32(ParseEnum(text));
    }

    static GameObject Find(string path)
    {
        GameObject go = EngineHost.Find(path);
        if (go == null) throw new ArgumentException("no object " + path);
        return go;
    }

    /// <summary>Runs one script line and returns what it prints.</summary>
    public static string Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return "";
        string[] p = line.Split(new[] { ' ' }, 2);
        string rest = p.Length > 1 ? p[1].Trim() : "";
        string[] args = rest.Split(new[] { ' ' }, 2);
        string tail = args.Length > 1 ? args[1].Trim() : null;
        switch (p[0])
        {
            case "scene":
                UnityEngine.SceneManagement.SceneManager.LoadScene(rest);
                EngineHost.Frame();
                return "";
            case "send":
                int handled = NetworkController.messagesHandled;
                server.Send(Command(args[0]), tail);
                EngineHost.RunUntil(() => NetworkController.messagesHandled > handled);
                EngineHost.Frame();
                return "";
            case "reply":
                server.ReplyTo(Command(args[0]), tail);
                return "";
            case "click":
                EngineHost.Click(Find(rest));
                EngineHost.Frame();
                return "";
            case "down":
                EngineHost.PointerDown(Find(rest));
                return "";
            case "up":
                EngineHost.PointerUp(Find(rest));
                return "";
            case "call":
                return Call(Find(args[0]), tail);
            case "event":
                NetworkController.Dispatch(ParseEnum(args[0]).GetEvent(), tail);
                return "";
            case "frames":
                for (int i = int.Parse(rest); i > 0; i--)
                {
                    EngineHost.Frame();
                    System.Threading.Thread.Sleep(1);
                }
                return "";
            case "dump":
                return EngineHost.Dump(rest.Length > 0 ? rest : null);
            case "requests":
                StringBuilder sb = new StringBuilder();
                foreach (var r in server.Received)
                {
                    sb.Append(ParseEnum(r.command.ToString())).Append(' ').Append(r.data).Append('\n');
                }
                return sb.ToString();
            default:
                throw new ArgumentException("unknown step: " + line);
        }
    }

    static string Call(GameObject go, string methodAndArg)
    {
        string[] m = methodAndArg.Split(new[] { ' ' }, 2);
        object[] arg = m.Length > 1 ? new[] { Newtonsoft.Json.JsonConvert.DeserializeObject(m[1]) } : new object[0];
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c.GetType().GetMethod(m[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
            {
                object result = EngineHost.Call(c, m[0], arg);
                EngineHost.Frame();
                return result == null ? "" : Convert.ToString(result, CultureInfo.InvariantCulture) + "\n";
            }
        }
        throw new ArgumentException("no method " + m[0] + " on " + EngineHost.PathOf(go));
    }
}
