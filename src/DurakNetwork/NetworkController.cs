using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DurakNetwork
{
    /// <summary>
    /// The connection to the game's server: one JSON object a line, {"command": N, "data": ...}.
    /// A background thread only reads lines into a queue; Update turns each into the data type of
    /// the listeners of its command's enum member and broadcasts it, and broadcasts
    /// CONNECTION_EVENT.CONNECTION_CLOSED once when the link drops, then connects again to the
    /// address of DataScript.Keys.IP, trying every RetrySeconds while the server cannot be reached.
    /// </summary>
    public class NetworkController : MonoBehaviour
    {
        public static NetworkController Instance { get; private set; }

        /// <summary>How many server messages Update has handled, for a host that waits on one.</summary>
        public static int messagesHandled;
        /// <summary>How many requests Send has written, for a host that waits until they arrived.</summary>
        public static int messagesSent;

        private const float RetrySeconds = 1f;

        private static Dictionary<int, Enum> commands;
        private static readonly MethodInfo broadcastAs = typeof(NetworkController).GetMethod("BroadcastAs", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();
        private readonly object writeLock = new object();
        private volatile TcpClient client;
        private StreamWriter writer;
        private volatile bool linkLost;
        private bool closedBroadcast;
        private Task<TcpClient> reconnect;
        private float retryAt;
        private bool retryWarned;

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            string address = DataScript.GetString(DataScript.Keys.IP);
            try
            {
                Attach(Open(address));
            }
            catch (Exception e)
            {
                Debug.LogWarning("NetworkController >> cannot connect to '" + address + "': " + e.Message);
                retryWarned = true;
                linkLost = true;
            }
        }

        private static TcpClient Open(string address)
        {
            int colon = address.LastIndexOf(':');
            TcpClient opened = new TcpClient();
            // Each line goes out at once, not held back until the server acknowledges the last one.
            opened.NoDelay = true;
            try
            {
                opened.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            }
            catch (Exception)
            {
                opened.Close();
                throw;
            }
            return opened;
        }

        /// <summary>Makes the connected client the link: closes the lost one and reads the new one.</summary>
        private void Attach(TcpClient opened)
        {
            TcpClient lost = client;
            client = opened;
            if (lost != null)
            {
                lost.Close();
            }
            writer = new StreamWriter(opened.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(opened.GetStream(), new UTF8Encoding(false));
            linkLost = false;
            closedBroadcast = false;
            retryWarned = false;
            new Thread(() => ReadLoop(opened, reader)) { IsBackground = true, Name = "NetworkController reader" }.Start();
        }

        private void ReadLoop(TcpClient own, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    incoming.Enqueue(line);
                }
            }
            catch (Exception)
            {
            }
            // A link already replaced by a newer one is not lost.
            if (own == client)
            {
                linkLost = true;
            }
        }

        public static void Send(Enum command, object data = null)
        {
            NetworkController net = Instance;
            if (net == null || net.writer == null || net.linkLost)
            {
                Debug.LogWarning("NetworkController >> not connected, " + command.GetEvent() + " not sent");
                return;
            }
            string line = "{\"command\":" + Convert.ToInt32(command) + (data == null ? "" : ",\"data\":" + JsonHelper.ToJson(data)) + "}";
            try
            {
                lock (net.writeLock)
                {
                    net.writer.WriteLine(line);
                    messagesSent++;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("NetworkController >> send failed: " + e.Message);
                net.linkLost = true;
            }
        }

        private void Update()
        {
            string line;
            while (incoming.TryDequeue(out line))
            {
                try
                {
                    DispatchLine(line);
                }
                catch (Exception e)
                {
                    Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                }
                messagesHandled++;
            }
            if (linkLost && !closedBroadcast)
            {
                closedBroadcast = true;
                retryAt = Time.realtimeSinceStartup + RetrySeconds;
                Messenger.Broadcast(CONNECTION_EVENT.CONNECTION_CLOSED);
            }
            if (reconnect != null && reconnect.IsCompleted)
            {
                if (reconnect.IsFaulted)
                {
                    if (!retryWarned)
                    {
                        retryWarned = true;
                        Debug.LogWarning("NetworkController >> cannot connect again, still trying: " + reconnect.Exception.GetBaseException().Message);
                    }
                }
                else
                {
                    Attach(reconnect.Result);
                }
                reconnect = null;
            }
            else if (linkLost && reconnect == null && Time.realtimeSinceStartup >= retryAt)
            {
                retryAt = Time.realtimeSinceStartup + RetrySeconds;
                string address = DataScript.GetString(DataScript.Keys.IP);
                // On a thread of its own, so the attempt does not wait for a free pool thread.
                reconnect = Task.Factory.StartNew(() => Open(address), TaskCreationOptions.LongRunning);
            }
        }

        private void DispatchLine(string line)
        {
            JObject packet = JObject.Parse(line);
            int number = packet.Value<int>("command");
            JToken data = packet["data"];
            string json = data == null || data.Type == JTokenType.Null ? null : data.ToString(Formatting.None);

            Enum member;
            if (!Commands().TryGetValue(number, out member))
            {
                Debug.LogWarning("NetworkController >> unknown command " + number);
                return;
            }
            Dispatch(member.GetEvent(), json);
        }

        /// <summary>
        /// Broadcasts the JSON data under the key to each of its listeners, as the data type the
        /// listener takes.
        /// </summary>
        public static void Dispatch(string key, string json)
        {
            HashSet<Type> done = new HashSet<Type>();
            foreach (Delegate listener in MessengerInternal.Listeners(key))
            {
                Type type = listener.GetType();
                if (listener is Callback)
                {
                    if (done.Add(typeof(void)))
                    {
                        Messenger.Broadcast(key);
                    }
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Callback<>))
                {
                    Type argument = type.GetGenericArguments()[0];
                    if (done.Add(argument))
                    {
                        broadcastAs.MakeGenericMethod(argument).Invoke(null, new object[] { key, json });
                    }
                }
            }
        }

        private static void BroadcastAs<T>(string key, string json)
        {
            Messenger<T>.Broadcast(key, JsonHelper.ToObject<T>(json));
        }

        /// <summary>Every member of the game's *_COMMAND enums by its value (their ranges do not overlap).</summary>
        private static Dictionary<int, Enum> Commands()
        {
            if (commands == null)
            {
                Dictionary<int, Enum> map = new Dictionary<int, Enum>();
                foreach (Type type in typeof(NetworkController).Assembly.GetTypes())
                {
                    if (!type.IsEnum || !type.Name.EndsWith("_COMMAND"))
                    {
                        continue;
                    }
                    foreach (object value in Enum.GetValues(type))
                    {
                        map.TryAdd(Convert.ToInt32(value), (Enum)value);
                    }
                }
                commands = map;
            }
            return commands;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            if (client != null)
            {
                client.Close();
            }
            if (reconnect != null)
            {
                reconnect.ContinueWith(t => t.Result.Close(), TaskContinuationOptions.OnlyOnRanToCompletion);
            }
        }
    }
}
