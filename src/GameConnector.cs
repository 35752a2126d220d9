using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

/// <summary>
/// The connection to the game server: one JSON object a line over TCP. The server's lines are read on
/// a thread of their own and handed, during a frame (Update), to the listeners of their command name.
/// </summary>
public class GameConnector : MonoBehaviour
{
    /// <summary>
    /// The connector that connected last; NetworkHelper sends through it.
    /// </summary>
    public static GameConnector Current { get; private set; }

    private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    private readonly Dictionary<string, Action<JsonElement>> listeners = new Dictionary<string, Action<JsonElement>>();
    private TcpClient client;
    private StreamWriter writer;
    private long lastRecvTime;

    private static readonly JsonSerializerOptions PacketText = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public bool IsConnected => client != null && client.Connected;

    /// <summary>
    /// Drops any earlier connection and connects anew; false (and a warning) when the server can't be
    /// reached.
    /// </summary>
    public bool Connect(string host, int port)
    {
        Close();
        try
        {
            client = new TcpClient(host, port);
        }
        catch (SocketException e)
        {
            Debug.LogWarning("Cannot connect to the game server " + host + ":" + port + ": " + e.Message);
            client = null;
            return false;
        }

        NetworkStream stream = client.GetStream();
        writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        ResetLastRecvTime();
        Current = this;

        TcpClient own = client;
        var reader = new StreamReader(stream);
        new Thread(() => Read(own, reader)) { IsBackground = true }.Start();
        return true;
    }

    private void Read(TcpClient own, StreamReader reader)
    {
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                ResetLastRecvTime();
                received.Enqueue(line);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        own.Close();
    }

    public void Close()
    {
        if (client != null)
        {
            client.Close();
            client = null;
            writer = null;
        }
    }

    /// <summary>
    /// Writes the packet as one line; a failed write logs and closes the connection.
    /// </summary>
    public void Send(JsonObject packet)
    {
        try
        {
            writer.WriteLine(packet.ToJsonString(PacketText));
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
            Debug.LogWarning("Sending to the game server failed: " + e.Message);
            Close();
        }
    }

    /// <summary>
    /// Calls onReply with each packet from the server whose "cmd" is that name.
    /// </summary>
    public void Listen(string cmd, Action<JsonElement> onReply)
    {
        listeners.TryGetValue(cmd, out Action<JsonElement> current);
        listeners[cmd] = current + onReply;
    }

    /// <summary>
    /// Unix seconds of the last line received (or of the last reset).
    /// </summary>
    public long GetLastRecvTime()
    {
        return Interlocked.Read(ref lastRecvTime);
    }

    public void ResetLastRecvTime()
    {
        Interlocked.Exchange(ref lastRecvTime, DateTimeOffset.Now.ToUnixTimeSeconds());
    }

    private void Update()
    {
        while (received.TryDequeue(out string line))
        {
            JsonElement packet;
            try
            {
                packet = JsonSerializer.Deserialize<JsonElement>(line);
            }
            catch (JsonException)
            {
                Debug.LogWarning("Not a packet from the game server: " + line);
                continue;
            }

            if (packet.ValueKind == JsonValueKind.Object && packet.TryGetProperty("cmd", out JsonElement cmd) && cmd.ValueKind == JsonValueKind.String
                && listeners.TryGetValue(cmd.GetString(), out Action<JsonElement> listener))
            {
                listener?.Invoke(packet);
            }
        }
    }

    private void OnDestroy()
    {
        Close();
        if (ReferenceEquals(Current, this))
        {
            Current = null;
        }
    }
}
