// Stand-in for a PLC device on the MQTT broker (no real device is available here). It publishes
// one device stream the way the app expects it:
//   <topic>/<device>/<stream>/Desc                  retained device description (DeviceModel JSON)
//   <topic>/<device>/<stream>/Json/Tx/Data          retained full data structure (DataModelJson)
//   <topic>/<device>/<stream>/Messages/1            one retained message (MessageModel JSON)
// and listens to
//   <topic>/<device>/<stream>/Json/Rx/Data          commands {"Values":{"<dotted.path>":value}}
//   <topic>/<device>/<stream>/Communicator/#        what the app sends (push infos, active, heartbeat)
// Each command is written into the held data and the full Data is published again.
// Usage: Plc [--host 127.0.0.1] [--port 1883] [--topic IotApp] [--device DemoPlc] [--stream Stream1] [--seconds N]

using System.Globalization;
using System.Text;
using System.Threading.Channels;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plc;

static class Program
{
    static string host = "127.0.0.1";
    static int port = 1883;
    static string rootTopic = "IotApp";
    static string device = "DemoPlc";
    static string stream = "Stream1";
    static int seconds = 0;

    static string baseTopic;
    static JObject data;
    static IMqttClient client;
    static readonly Channel<MqttApplicationMessage> inbox = Channel.CreateUnbounded<MqttApplicationMessage>();

    static async Task<int> Main(string[] args)
    {
        if (!ReadOptions(args))
        {
            Console.WriteLine("Usage: Plc [--host 127.0.0.1] [--port 1883] [--topic IotApp] [--device DemoPlc] [--stream Stream1] [--seconds N]");
            return 2;
        }

        baseTopic = $"{rootTopic}/{device}/{stream}";
        data = JObject.Parse(DemoData.Json);

        using var stop = new CancellationTokenSource();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Cancel(); };
        if (seconds > 0)
            stop.CancelAfter(TimeSpan.FromSeconds(seconds));

        client = new MqttClientFactory().CreateMqttClient();
        // Received messages are handled in the main loop, not in the client's callback.
        client.ApplicationMessageReceivedAsync += e =>
        {
            inbox.Writer.TryWrite(e.ApplicationMessage);
            return Task.CompletedTask;
        };
        client.DisconnectedAsync += e =>
        {
            if (e.ClientWasConnected)
                Console.WriteLine($"Disconnected from {host}:{port} ({e.Reason})");
            return Task.CompletedTask;
        };

        Console.WriteLine($"Device stand-in {baseTopic} on {host}:{port}" + (seconds > 0 ? $", for {seconds} s" : ", Ctrl+C to stop"));

        while (!stop.IsCancellationRequested)
        {
            if (!client.IsConnected && !await Connect())
            {
                // Broker not there (yet): try again.
                try { await Task.Delay(2000, stop.Token); } catch (OperationCanceledException) { }
                continue;
            }

            using var wait = CancellationTokenSource.CreateLinkedTokenSource(stop.Token);
            wait.CancelAfter(1000);
            try
            {
                var message = await inbox.Reader.ReadAsync(wait.Token);
                await Handle(message);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: {ex.Message}");
            }
        }

        if (client.IsConnected)
        {
            // Going down: tell the app the device is offline, then leave cleanly.
            await Publish($"{baseTopic}/Desc", DescJson(false), true, "Online=false");
            await client.DisconnectAsync();
        }
        Console.WriteLine("Stopped.");
        return 0;
    }

    static bool ReadOptions(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (i + 1 >= args.Length)
                return false;
            string value = args[++i];
            switch (args[i - 1])
            {
                case "--host": host = value; break;
                case "--port": if (!int.TryParse(value, out port)) return false; break;
                case "--topic": rootTopic = value.TrimEnd('/'); break;
                case "--device": device = value; break;
                case "--stream": stream = value; break;
                case "--seconds": if (!int.TryParse(value, out seconds)) return false; break;
                default: return false;
            }
        }
        return true;
    }

    static async Task<bool> Connect()
    {
        var options = new MqttClientOptionsBuilder()
            .WithTcpServer(host, port)
            .WithClientId("plc-" + Guid.NewGuid().ToString("N")[..8])
            .WithCleanSession(true)
            // If the device drops off without saying so, the broker marks it offline.
            .WithWillTopic($"{baseTopic}/Desc")
            .WithWillPayload(DescJson(false))
            .WithWillRetain(true)
            .WithWillQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
            .Build();
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            await client.ConnectAsync(options, timeout.Token);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Cannot connect to {host}:{port}: {ex.Message}");
            return false;
        }
        Console.WriteLine($"Connected to {host}:{port}");

        await client.SubscribeAsync($"{baseTopic}/Json/Rx/Data", MqttQualityOfServiceLevel.AtLeastOnce);
        await client.SubscribeAsync($"{baseTopic}/Communicator/#", MqttQualityOfServiceLevel.AtLeastOnce);
        Console.WriteLine($"Subscribed to {baseTopic}/Json/Rx/Data and {baseTopic}/Communicator/#");

        await Publish($"{baseTopic}/Desc", DescJson(true), true, $"Online=true, Icon={DemoData.Icon}");
        await PublishData();
        await PublishMessage();
        return true;
    }

    static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);

    static string DescJson(bool online)
    {
        return new JObject
        {
            ["Timestamp"] = Now(),
            ["Online"] = online ? "true" : "false",
            ["Icon"] = DemoData.Icon,
            ["PermittedUsers"] = "*",
        }.ToString(Formatting.None);
    }

    static async Task PublishData()
    {
        var json = new JObject
        {
            ["Timestamp"] = Now(),
            ["GroupName"] = DemoData.GroupName,
            ["ForceUpdate"] = false,
            ["Values"] = data["Values"],
            ["MetaData"] = data["MetaData"],
        };
        var values = (JObject)data["Values"];
        await Publish($"{baseTopic}/Json/Tx/Data", json.ToString(Formatting.None), true, $"{values.Count} values, {((JObject)data["MetaData"]).Count} metadata entries");
    }

    static async Task PublishMessage()
    {
        // Devices number their messages 1 to 255; the demo message is always number 1, so a
        // restart replaces it and removing the device clears it.
        const int number = 1;
        var message = new JObject
        {
            ["Timestamp"] = Now(),
            ["Message"] = DemoData.MessageText,
            ["Type"] = DemoData.MessageType,
            ["sent"] = false,
            ["Acknowledgement"] = "None",
        };
        await Publish($"{baseTopic}/Messages/{number}", message.ToString(Formatting.None), true, $"Type={DemoData.MessageType}");
    }

    static async Task Publish(string topic, string payload, bool retain, string summary)
    {
        var message = new MqttApplicationMessageBuilder()
            .WithTopic(topic)
            .WithPayload(payload)
            .WithRetainFlag(retain)
            .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
            .Build();
        await client.PublishAsync(message);
        Console.WriteLine($"-> {topic}{(retain ? " (retained)" : "")}: {summary}, {Encoding.UTF8.GetByteCount(payload)} bytes");
    }

    static async Task Handle(MqttApplicationMessage message)
    {
        string topic = message.Topic;
        string payload = message.ConvertPayloadToString();

        if (topic.StartsWith($"{baseTopic}/Communicator/"))
        {
            string rest = topic.Substring($"{baseTopic}/Communicator/".Length);
            string[] parts = rest.Split('/');
            string kind = parts.Length == 1 ? "push infos" : parts[1];
            Console.WriteLine($"<- Communicator {kind} from {parts[0]}{(message.Retain ? " (retained)" : "")}: {payload}");
            return;
        }

        Console.WriteLine($"<- Command: {payload}");
        JObject command;
        try
        {
            // Dates stay text here; SetValue converts them for TIME/DATE members.
            command = JsonConvert.DeserializeObject<JObject>(payload, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }
        catch (JsonException ex)
        {
            Console.WriteLine($"   not JSON, ignored ({ex.Message})");
            return;
        }
        if (command?["Values"] is not JObject values)
        {
            Console.WriteLine("   no \"Values\" object, ignored");
            return;
        }

        bool changed = false;
        foreach (var v in values.Properties())
        {
            changed |= SetValue(v.Name, v.Value);
        }
        if (changed)
            await PublishData();
    }

    /// <summary>
    /// Writes one value at a dotted path ("stLight.bLight", "stMotor.stAxis.fPosition") into the
    /// held Values, in the type of the member that is there.
    /// </summary>
    static bool SetValue(string path, JToken value)
    {
        string[] names = path.Split('.');
        JObject parent = (JObject)data["Values"];
        for (int i = 0; i < names.Length - 1; i++)
        {
            parent = parent[names[i]] as JObject;
            if (parent == null)
            {
                Console.WriteLine($"   {path}: unknown path, ignored");
                return false;
            }
        }

        if (data["MetaData"][path]?["iot.ReadOnly"]?.Value<string>() == "true")
        {
            Console.WriteLine($"   {path}: read-only, ignored");
            return false;
        }

        string name = names[^1];
        if (parent[name] == null && DemoData.RequestTargets.TryGetValue(name, out string target) && parent[target] != null)
        {
            Console.WriteLine($"   {path} is a request for {target}");
            name = target;
        }

        if (parent[name] == null)
        {
            if (names.Length == 1)
            {
                Console.WriteLine($"   {path}: unknown value, ignored");
                return false;
            }
            // A member of a known struct that the demo data does not list: take it in.
            parent[name] = value.DeepClone();
            Console.WriteLine($"   set {path} = {value.ToString(Formatting.None)} (new member)");
            return true;
        }

        JToken newValue = ConvertLike(parent[name], value, name);
        if (newValue == null)
        {
            Console.WriteLine($"   {path}: {value.ToString(Formatting.None)} does not fit the {parent[name].Type} value, ignored");
            return false;
        }
        JToken oldValue = parent[name];
        parent[name] = newValue;
        Console.WriteLine($"   set {string.Join('.', names[..^1].Append(name))} = {newValue.ToString(Formatting.None)} (was {oldValue.ToString(Formatting.None)})");
        return true;
    }

    /// <summary>
    /// Returns the value in the type of the held one, or null if it does not fit. Dates from the
    /// app go into TIME members (t...) as milliseconds and into DATE members (d...) as seconds since
    /// 1970-01-01.
    /// </summary>
    static JToken ConvertLike(JToken current, JToken value, string name)
    {
        switch (current.Type)
        {
            case JTokenType.Integer:
                if (value.Type == JTokenType.Integer)
                    return value.DeepClone();
                if (value.Type == JTokenType.Float)
                    return new JValue((long)Math.Round(value.Value<double>()));
                if (value.Type == JTokenType.String)
                {
                    string text = value.Value<string>();
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                        return new JValue(number);
                    if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date))
                    {
                        TimeSpan sinceEpoch = date - DateTime.UnixEpoch;
                        return name.StartsWith('t') ? new JValue((long)sinceEpoch.TotalMilliseconds) : new JValue((long)sinceEpoch.TotalSeconds);
                    }
                }
                return null;
            case JTokenType.Float:
                if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
                    return new JValue(value.Value<double>());
                if (value.Type == JTokenType.String && double.TryParse(value.Value<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
                    return new JValue(real);
                return null;
            case JTokenType.Boolean:
                if (value.Type == JTokenType.Boolean)
                    return value.DeepClone();
                if (value.Type == JTokenType.String && bool.TryParse(value.Value<string>(), out bool flag))
                    return new JValue(flag);
                return null;
            case JTokenType.String:
                return value.Type == JTokenType.String ? value.DeepClone() : new JValue(value.ToString(Formatting.None));
            default:
                // Arrays and structs are replaced as sent.
                return value.Type == current.Type ? value.DeepClone() : null;
        }
    }
}
