// Stand-in for the MyTracker analytics service: records what it is told instead of sending it.
using System.Collections.Generic;

namespace Mycom.Tracker.Unity
{
    public static class MyTracker
    {
        public static string key;
        public static bool initialized;
        public static bool paused;
        /// <summary>Each tracked event: its name and parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();
        /// <summary>How many events had been tracked at each flush.</summary>
        public static readonly List<int> flushed = new List<int>();

        public static void Create(string trackerKey) { key = trackerKey; }
        public static void Init() { initialized = true; }
        public static void TrackEvent(string name, Dictionary<string, string> eventParams)
        {
            events.Add(new KeyValuePair<string, Dictionary<string, string>>(name, eventParams));
        }
        public static void Flush() { flushed.Add(events.Count); }
        public static void OnPause(bool pause) { paused = pause; }
    }
}
