/*
 * Runs one mosquitto process per Broker instance, started from a generated config in a temp folder
 * and bound to a loopback port. The constructor blocks until the port accepts TCP connections, and
 * Dispose kills the process and deletes the folder. The xunit collection fixture gives one Broker
 * to every class in the broker collection through its constructor. Tests that need a
 * password-protected broker, or one that starts late, make their own on FreePort and dispose it.
 * Connect hands out Peer clients that act as devices; each records every received message in a
 * locked list that WaitFor polls.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MQTTnet;

namespace TcIoTCommunicator.Tests;

/// <summary>
/// Starts Debian's mosquitto on a free loopback port for the test run and stops it afterwards.
/// </summary>
public sealed class Broker : IDisposable
{
    private readonly Process process;
    /// <summary>
    /// Holds the config and password file, and is deleted with its contents in Dispose.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("broker").FullName;

    public int Port { get; }

    public Broker() : this(FreePort())
    {
    }

    /// <summary>
    /// A broker on a given port, e.g. one that comes up after the app tried it; with a user, only
    /// that user and password are let in.
    /// </summary>
    internal Broker(int port, string user = null, string password = null)
    {
        // Two usual install paths are checked and the first that exists is used; if neither
        // exists, construction fails with the install hint.
        string mosquitto = new[] { "/usr/sbin/mosquitto", "/usr/bin/mosquitto" }.FirstOrDefault(File.Exists)
            ?? throw new InvalidOperationException("mosquitto is not installed: apt-get install mosquitto");

        Port = port;
        string config = Path.Combine(folder, "mosquitto.conf");
        File.WriteAllText(config, $"listener {Port} 127.0.0.1\nallow_anonymous {(user == null ? "true" : "false")}\npersistence false\n");
        if (user != null)
        {
            // Run as root, mosquitto would read the password file as its own user, which cannot
            // enter this folder.
            Process.Start("mosquitto_passwd", ["-b", "-c", Path.Combine(folder, "passwd"), user, password]).WaitForExit();
            File.AppendAllText(config, $"password_file {Path.Combine(folder, "passwd")}\nuser root\n");
        }
        // Standard error is redirected so that a failed start can report mosquitto's own message.
        process = Process.Start(new ProcessStartInfo(mosquitto, $"-c {config}") { RedirectStandardError = true, RedirectStandardOutput = true });

        // Polls every 50 ms for up to 10 seconds, and gives up early if the process has already
        // exited.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!Accepts(Port))
        {
            if (process.HasExited || DateTime.UtcNow > deadline)
                throw new InvalidOperationException("mosquitto did not start: " + process.StandardError.ReadToEnd());
            Thread.Sleep(50);
        }
    }

    public static int FreePort()
    {
        // Binding port 0 makes the OS pick an unused port, which is read back from LocalEndpoint;
        // the listener is then stopped so mosquitto can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Readiness is a plain TCP connect, and a refused connect throws SocketException, which counts
    /// as not up yet.
    /// </summary>
    private static bool Accepts(int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>A test's own MQTT client: publishes what a device would and records what arrives.</summary>
    public async Task<Peer> Connect(params string[] subscriptions)
    {
        var peer = new Peer(new MqttClientFactory().CreateMqttClient());
        // Each peer gets a unique client id, because MQTT brokers drop an existing client when
        // another connects with the same id.
        await peer.Client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", Port).WithClientId("test-" + Guid.NewGuid()).Build());
        foreach (string topic in subscriptions)
            await peer.Client.SubscribeAsync(topic);
        return peer;
    }

    public void Dispose()
    {
        try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
        Directory.Delete(folder, true);
    }

    public sealed class Peer : IAsyncDisposable
    {
        public IMqttClient Client { get; }
        /// <summary>
        /// Holds every message as topic, payload text and retain flag, in arrival order. The
        /// receive handler and WaitFor both lock the list itself, since they run concurrently.
        /// </summary>
        public List<(string Topic, string Payload, bool Retain)> Received { get; } = [];

        public Peer(IMqttClient client)
        {
            Client = client;
            client.ApplicationMessageReceivedAsync += e =>
            {
                lock (Received)
                    Received.Add((e.ApplicationMessage.Topic, e.ApplicationMessage.ConvertPayloadToString(), e.ApplicationMessage.Retain));
                return Task.CompletedTask;
            };
        }

        public Task Publish(string topic, string payload, bool retain = false)
        {
            // QoS 1 makes PublishAsync complete only after the broker acknowledges, so a test's
            // next step sees the message stored.
            return Client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(Encoding.UTF8.GetBytes(payload)).WithRetainFlag(retain).WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce).Build());
        }

        /// <summary>Waits until a message on the topic has arrived and returns its payload.</summary>
        public async Task<string> WaitFor(string topic, Func<string, bool> match = null, int seconds = 10)
        {
            // Scans everything received so far, so a message that arrived before the call still
            // counts. match filters on the payload; for example, string.IsNullOrEmpty waits for a
            // retained topic being cleared.
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                lock (Received)
                {
                    var hit = Received.FirstOrDefault(m => m.Topic == topic && (match == null || match(m.Payload)));
                    // When nothing matches, FirstOrDefault on the tuple list gives the default
                    // tuple, whose Topic is null.
                    if (hit.Topic != null)
                        return hit.Payload;
                }
                await Task.Delay(50);
            }
            throw new TimeoutException($"nothing on {topic}");
        }

        public async ValueTask DisposeAsync()
        {
            await Client.DisconnectAsync();
            Client.Dispose();
        }
    }
}

/// <summary>
/// Every class marked Collection("broker") shares this one Broker, and tests in one collection run
/// one after another, not in parallel.
/// </summary>
[CollectionDefinition("broker")]
public class BrokerCollection : ICollectionFixture<Broker>
{
}
