// Stands in for the game's server, which is not rebuilt here: TCP on the loopback address, one JSON
// object a line with its command name in "cmd". It prints every packet it gets, answers ping with pong,
// issues guest ids with passwords (login_new_user) and accepts only those logins (login_guest); Silent
// makes it stop answering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        private readonly TcpListener listener;
        private readonly TextWriter output;
        private readonly Dictionary<uint, string> guests = new Dictionary<uint, string>();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private uint lastGuestId = 100000;
        private volatile bool silent;

        /// <summary>Listens on the loopback address at that port (0: any free one), printing to output.</summary>
        public Server(int port, TextWriter output)
        {
            this.output = TextWriter.Synchronized(output);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>While set, the server reads and prints packets but answers none.</summary>
        public bool Silent { get => silent; set => silent = value; }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    output.WriteLine("server got: " + line);
                    JsonObject reply = Answer(line);
                    if (reply != null && !silent) writer.WriteLine(reply.ToJsonString());
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            lock (clients) clients.Remove(client);
            client.Close();
        }

        private JsonObject Answer(string line)
        {
            JsonObject packet;
            try { packet = JsonNode.Parse(line) as JsonObject; }
            catch (JsonException) { packet = null; }
            if (packet == null || !(packet["cmd"] is JsonValue cmd) || !cmd.TryGetValue(out string name))
            {
                output.WriteLine("server: not a packet");
                return null;
            }
            switch (name)
            {
                case "ping":
                    return new JsonObject { ["cmd"] = "pong" };
                case "login_new_user":
                    lock (guests)
                    {
                        uint id = ++lastGuestId;
                        string password = RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyz23456789", 8);
                        guests[id] = password;
                        return new JsonObject { ["cmd"] = name, ["id"] = id, ["password"] = password };
                    }
                case "login_guest":
                    bool ok;
                    lock (guests)
                    {
                        ok = packet["id"] is JsonValue idValue && idValue.TryGetValue(out uint id)
                            && packet["password"] is JsonValue passValue && passValue.TryGetValue(out string password)
                            && guests.TryGetValue(id, out string issued) && issued == password;
                    }
                    return ok
                        ? new JsonObject { ["cmd"] = name, ["ok"] = true, ["id"] = packet["id"].DeepClone() }
                        : new JsonObject { ["cmd"] = name, ["ok"] = false, ["error"] = "unknown guest id or wrong password" };
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }
    }
}
