/*
 * Drives the game from text script lines. Start resets the engine, restarts the local GameServer,
 * records baselines of sent messages and tracker output, stores the server's address in DataScript
 * and builds the boot objects. Run splits one line into a verb and its arguments, then acts
 * through EngineHost, the server or the game's own methods. Most verbs then run a frame so the
 * game reacts before the next line. Enums and commands are found by reflection over the game's
 * assembly, and Call lets a line invoke component or static methods with JSON arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DurakNetwork;
using Mycom.Tracker.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
    /// <summary>
    /// The assembly that holds DataScript. Enum, command, popup-type and class-name lookups search
    /// only its types.
    /// </summary>
    static readonly Assembly game = typeof(DataScript).Assembly;
    /// <summary>
    /// Counts taken at Start. The requests verb compares against messages sent since then, and
    /// Tracked keeps its own read positions in the tracker's event and flush lists.
    /// </summary>
    static int sentBefore, trackedEvents, trackedFlushes;

    /// <summary>A fresh start: no objects, a new server, the boot objects. Settings stay in the prefs file.</summary>
    public static void Start(bool debugBuild = false)
    {
        EngineHost.Reset();
        PlayerPrefs.Reload();
        Debug.isDebugBuild = debugBuild;
        if (server != null)
        {
            // A server left running by an earlier Start is stopped before a new one is made.
            server.Stop();
        }
        server = new GameServer();
        server.Start();
        sentBefore = NetworkController.messagesSent;
        trackedEvents = MyTracker.events.Count;
        trackedFlushes = MyTracker.flushed.Count;
        // The server's address is written under DataScript.Keys.IP before Boot creates
        // NetworkController.
        DataScript.SaveString(DataScript.Keys.IP, "127.0.0.1:" + server.Port);
        // LoadScene calls are routed to BuildScene, which runs the Scenes method named after the
        // scene.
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
        // Only public methods are listed, so the private helpers such as Item and NewsItem are
        // skipped. Of the rest, only methods whose names parse as a POPUP_TYPE member are invoked,
        // and their results are registered as prefabs.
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
        // Each public AudioClip field gets a clip named after the field, with a length of one
        // second.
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
        // A scene name with no matching public static method builds nothing.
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
            // A number is looked up in every enum whose name ends with _COMMAND. The first such
            // enum that defines the number wins, in the order GetTypes returns the types.
            foreach (Type t in game.GetTypes().Where(t => t.IsEnum && t.Name.EndsWith("_COMMAND")))
            {
                if (Enum.IsDefined(t, number)) return (Enum)Enum.ToObject(t, number);
            }
            throw new ArgumentException("no command " + text);
        }
        int dot = text.LastIndexOf('.');
        // The text is split at its last dot, and the part before the dot must equal an enum's
        // short name or its full name with nested-type plus signs read as dots. For example,
        // CONNECTION_EVENT.CONNECTION_CLOSED gives the type CONNECTION_EVENT and the member
        // CONNECTION_CLOSED.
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
        // The first word is the verb, and the rest splits once more into a first argument and a
        // tail. For example, "call Table Show [1]" gives the verb call, args[0] Table and the tail
        // "Show [1]".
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
                // Takes the handled count before sending, then runs the engine until the client
                // has handled at least one more message, and then runs one more frame.
                int handled = NetworkController.messagesHandled;
                server.Send(Command(args[0]), tail);
                EngineHost.RunUntil(() => NetworkController.messagesHandled > handled);
                EngineHost.Frame();
                return "";
            case "reply":
                // Only passes the command and data to the server; no frames run here.
                server.ReplyTo(Command(args[0]), tail);
                return "";
            case "click":
                EngineHost.Click(Find(rest));
                EngineHost.Frame();
                return "";
            // Unlike click, down and up run no frame.
            case "down":
                EngineHost.PointerDown(Find(rest));
                return "";
            case "up":
                EngineHost.PointerUp(Find(rest));
                return "";
            case "call":
                return Call(args[0], tail);
            // Reads the tail, or an empty JSON object, into the game type named by args[0];
            // GetType throws if that type is missing. The result is cast to PopupView and queued,
            // then a frame runs.
            case "popup":
                ((PopupView)JsonConvert.DeserializeObject(tail ?? "{}", game.GetType(args[0], true))).addToQueue();
                EngineHost.Frame();
                return "";
            case "drop":
                bool closed = false;
                Callback onClosed = () => closed = true;
                // The listener is added before the clients are dropped, so the close event cannot
                // be missed. It is removed afterwards, so later drops no longer set this closure's
                // flag.
                Messenger.AddListener(CONNECTION_EVENT.CONNECTION_CLOSED, onClosed);
                server.DropClients();
                EngineHost.RunUntil(() => closed);
                Messenger.RemoveListener(CONNECTION_EVENT.CONNECTION_CLOSED, onClosed);
                EngineHost.Frame();
                return "";
            case "tracked":
                return Tracked();
            case "event":
                // Dispatches the event that GetEvent returns for the parsed enum, with the tail as
                // its data, and runs no frame.
                NetworkController.Dispatch(ParseEnum(args[0]).GetEvent(), tail);
                return "";
            case "frames":
                // A 1 ms sleep follows each frame, so wall-clock time moves between frames.
                for (int i = int.Parse(rest); i > 0; i--)
                {
                    EngineHost.Frame();
                    System.Threading.Thread.Sleep(1);
                }
                return "";
            case "dump":
                // An empty rest passes null to Dump.
                return EngineHost.Dump(rest.Length > 0 ? rest : null);
            case "requests":
                // Waits up to 5000 ms for the server to have received as many messages as the
                // client has sent since Start, then lists each one by command name and data. A
                // numeric command resolves through the _COMMAND enums.
                System.Threading.SpinWait.SpinUntil(() => server.Received.Count >= NetworkController.messagesSent - sentBefore, 5000);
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

    /// <summary>
    /// Calls a method of a component of the object at the path (private ones too: animation
    /// events), or else a public static method of the game's class of that name. ARG is one JSON
    /// value, or a JSON array of several; each is read as its parameter's type (a string names a
    /// Sprite placeholder or an object's path).
    /// </summary>
    static string Call(string path, string methodAndArgs)
    {
        // The tail holds the method name and, after one space, an optional JSON argument.
        string[] m = methodAndArgs.Split(new[] { ' ' }, 2);
        GameObject go = EngineHost.Find(path);
        // When no object exists at this path, the path is read as a class name from the game's
        // assembly.
        Type type = go == null ? game.GetTypes().FirstOrDefault(t => t.Name == path) : null;
        if (go == null && type == null) return "error: no object or class " + path + "\n";
        JToken arg = m.Length > 1 ? JToken.Parse(m[1]) : null;
        // The candidates are the class's public static methods, or every method of every component
        // on the object. Each candidate is paired with the component it will be invoked on.
        var named = (go == null
            ? type.GetMethods(BindingFlags.Public | BindingFlags.Static).Select(mi => (target: (object)null, mi))
            : go.GetComponents<Component>().SelectMany(c => Methods(c.GetType()).Select(mi => (target: (object)c, mi))))
            .Where(t => t.mi.Name == m[0]).ToList();
        if (named.Count == 0) return "error: no method " + m[0] + " on " + path + "\n";
        List<JToken> values = arg == null ? new List<JToken>() : new List<JToken> { arg };
        // A JSON array becomes several arguments unless some candidate takes one list-like
        // parameter. So [1,2] stays a single argument when a same-named method takes an int array,
        // but becomes two arguments for a method with two int parameters when no list-taking
        // candidate exists.
        if (arg is JArray several && !named.Any(t => t.mi.GetParameters().Length == 1 && TakesList(t.mi.GetParameters()[0].ParameterType)))
        {
            values = several.ToList();
        }
        // Among candidates with the right parameter count, the first in listing order is called.
        var call = named.FirstOrDefault(t => t.mi.GetParameters().Length == values.Count);
        if (call.mi == null) return "error: no " + m[0] + " with " + values.Count + " parameters on " + path + "\n";
        object[] converted = values.Select((v, i) => Argument(v, call.mi.GetParameters()[i].ParameterType)).ToArray();
        object result = null;
        // An exception thrown by the called method is logged rather than rethrown, and the frame
        // below still runs.
        try { result = call.mi.Invoke(call.target, converted); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        EngineHost.Frame();
        // Results are printed with the invariant culture, so 1.5 prints as 1.5 in any locale.
        return result == null ? "" : Convert.ToString(result, CultureInfo.InvariantCulture) + "\n";
    }

    /// <summary>A script's own methods and those of its base classes, private ones too (animation events).</summary>
    static IEnumerable<MethodInfo> Methods(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            // Walking up BaseType with DeclaredOnly yields each declaring type's methods once,
            // derived types first. An override is therefore listed before the base method it
            // replaces.
            foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return mi;
        }
    }

    static bool TakesList(Type type)
    {
        // String is excluded because it is enumerable as characters.
        return type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
    }

    static object Argument(JToken value, Type type)
    {
        // A JSON string becomes a new Sprite with that name, or the GameObject at that path; Find
        // throws if no object exists there.
        if (value.Type == JTokenType.String && type == typeof(Sprite)) return Build.Sprite((string)value);
        if (value.Type == JTokenType.String && type == typeof(GameObject)) return Find((string)value);
        return value.ToObject(type);
    }

    /// <summary>The tracker's events (name and parameters) and flushes since the previous call.</summary>
    static string Tracked()
    {
        StringBuilder sb = new StringBuilder();
        // The loop runs one step past the last event, so flushes recorded after the final event
        // still print. For example, starting from 0 with events A and B and one flush entry of 1,
        // the output is A, then flush, then B.
        for (int i = trackedEvents; i <= MyTracker.events.Count; i++)
        {
            for (; trackedFlushes < MyTracker.flushed.Count && MyTracker.flushed[trackedFlushes] <= i; trackedFlushes++) sb.Append("flush\n");
            if (i < MyTracker.events.Count) sb.Append(MyTracker.events[i].Key).Append(' ').Append(JsonConvert.SerializeObject(MyTracker.events[i].Value)).Append('\n');
        }
        // The next call starts after the events printed now; trackedFlushes has already advanced
        // inside the loop.
        trackedEvents = MyTracker.events.Count;
        return sb.ToString();
    }
}
