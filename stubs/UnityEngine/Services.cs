// Stand-in for the Unity engine (5.x API): time, logging, application and screen facts,
// PlayerPrefs (kept in a file), JsonUtility and scene loading (the host builds each scene's objects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Follows game time, so it moves only as the host advances frames. Unity's counts real
        /// seconds since startup, regardless of time scale.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public ILogHandler logHandler;
        public Logger(ILogHandler handler) { logHandler = handler; }
    }

    /// <summary>The engine's own handler: writes to the console and raises Application.logMessageReceived.</summary>
    class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = string.Format(format, args);
            Console.Error.WriteLine(logType + ": " + text);
            Application.Raise(text, Environment.StackTrace, logType);
        }

        public void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine("Exception: " + exception);
            Application.Raise(exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }
    }

    public static class Debug
    {
        internal static readonly ILogHandler consoleHandler = new ConsoleLogHandler();
        public static readonly Logger logger = new Logger(consoleHandler);
        /// <summary>The host's switch for a debug build.</summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) { logger.logHandler.LogFormat(LogType.Log, null, "{0}", message); }
        public static void LogWarning(object message) { logger.logHandler.LogFormat(LogType.Warning, null, "{0}", message); }
        public static void LogError(object message) { logger.logHandler.LogFormat(LogType.Error, null, "{0}", message); }
        public static void LogException(Exception exception) { logger.logHandler.LogException(exception, null); }
    }

    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Set by the host to play a platform.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        internal static void ClearLogListeners() { logMessageReceived = null; }
        internal static void Raise(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        /// <summary>
        /// Always reports 1920x1080 at 60 Hz, whatever SetResolution sets. Unity reports the
        /// display's current mode.
        /// </summary>
        public static Resolution currentResolution { get; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; }
        /// <summary>
        /// Takes effect at once on width, height and fullScreen. Unity applies a resolution switch
        /// only after the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class Handheld
    {
        /// <summary>How often the device was told to vibrate.</summary>
        public static int vibrations;
        public static void Vibrate() { vibrations++; }
    }

    public class TouchScreenKeyboard { }

    /// <summary>Kept in a JSON file (the host may point <see cref="path"/> elsewhere), so settings outlive a run.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "player.prefs.json");
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        /// <summary>Forgets what is in memory, as a restart does; the next read loads the file.</summary>
        public static void Reload() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) ? v.ToString() : defaultValue; }
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Writes the file only when called, and DeleteAll calls it. Unity also saves on quit,
        /// which nothing in this class does.
        /// </summary>
        public static void Save() { File.WriteAllText(path, JsonConvert.SerializeObject(Values)); }
    }

    /// <summary>The engine's serializer: public fields and [SerializeField] ones, no properties.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized)
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        /// <summary>
        /// Only ToJson is offered; Unity's JsonUtility also has FromJson and FromJsonOverwrite.
        /// </summary>
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string activeName = "";
        public static Scene GetActiveScene() { return new Scene { name = activeName }; }
        /// <summary>Destroys the scene's objects (not kept ones) and asks the host for the new scene's objects.</summary>
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
    }
}
