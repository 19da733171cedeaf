// Stand-in for the game's server: a plain TCP server on loopback (127.0.0.1, a free port) that
// speaks the client's protocol, one JSON object a line, {"command": N, "data": ...}, both ways.
// It records each request it receives and sends the messages it is told to send: at once, or as
// the reply each time a given request command arrives. It has no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class GameServer
    {
        private readonly object gate = new object();
        private readonly List<(TcpClient client, StreamWriter writer)> clients = new List<(TcpClient, StreamWriter)>();
        private readonly List<(int command, string data)> received = new List<(int, string)>();
        private readonly List<string> pending = new List<string>();
        private readonly Dictionary<int, string> replies = new Dictionary<int, string>();
        private TcpListener listener;

        public int Port { get; private set; }

        /// <summary>Every request received so far, in order: its command and its data as JSON (null when none).</summary>
        public IReadOnlyList<(int command, string data)> Received
        {
            get { lock (gate) return received.ToArray(); }
        }

        /// <summary>Starts listening on 127.0.0.1 with a free port and returns it.</summary>
        public int Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" }.Start();
            return Port;
        }

        /// <summary>Sends a message to the connected clients now; with none yet, to the next one that connects.</summary>
        public void Send(int command, string dataJson)
        {
            string line = Line(command, dataJson);
            lock (gate)
            {
                if (clients.Count == 0) pending.Add(line);
                foreach (var c in clients.ToArray()) Write(c.client, c.writer, line);
            }
        }

        /// <summary>Each time a request with this command arrives, answers it with this data (same command). Replaces an earlier reply.</summary>
        public void ReplyTo(int command, string dataJson)
        {
            lock (gate) replies[command] = dataJson;
        }

        /// <summary>Closes the current connections, as a lost link does.</summary>
        public void DropClients()
        {
            lock (gate)
            {
                foreach (var c in clients) c.client.Close();
                clients.Clear();
            }
        }

        public void Stop()
        {
            listener?.Stop();
            DropClients();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                lock (gate)
                {
                    clients.Add((client, writer));
                    foreach (string line in pending) Write(client, writer, line);
                    pending.Clear();
                }
                new Thread(() => ReadLoop(client, writer)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        private void ReadLoop(TcpClient client, StreamWriter writer)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    JObject packet = JObject.Parse(line);
                    int command = packet.Value<int>("command");
                    JToken data = packet["data"];
                    string dataJson = data == null || data.Type == JTokenType.Null ? null : data.ToString(Formatting.None);
                    lock (gate)
                    {
                        received.Add((command, dataJson));
                        if (replies.TryGetValue(command, out string reply)) Write(client, writer, Line(command, reply));
                    }
                }
            }
            catch (Exception) { }
            lock (gate) clients.RemoveAll(c => c.client == client);
            client.Close();
        }

        private static void Write(TcpClient client, StreamWriter writer, string line)
        {
            try { writer.WriteLine(line); }
            catch (Exception) { client.Close(); }
        }

        private static string Line(int command, string dataJson)
        {
            JObject packet = new JObject { ["command"] = command };
            if (dataJson != null) packet["data"] = JToken.Parse(dataJson);
            return packet.ToString(Formatting.None);
        }
    }
}
