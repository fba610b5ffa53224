/*
 * Keeps one MQTTnet client speaking MQTT 3.1.1 and turns its callbacks into this class's
 * ConnectionOpened, ConnectionClosed and PublishReceived events. Initialize creates the client,
 * builds the connection options once (TCP endpoint, client id, credentials, timeout and optional
 * TLS) and wires the callbacks. Connect then uses those stored options. Publish, Subscribe and
 * Unsubscribe each swallow their own failures. The small classes after it carry received data and
 * device details as values fixed at construction.
 */
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using System;
using System.Buffers;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TcIoTCommunicator
{
    /// <summary>
    /// Wraps one MQTTnet client; Initialize must run before Connect, Subscribe or Unsubscribe,
    /// since those use the client and options it creates.
    /// </summary>
    public class MqttConnection
    {
        private readonly MqttClientFactory mqttFactory = new MqttClientFactory();
        /// <summary>
        /// Single permit: Publish, Subscribe and Unsubscribe wait here in turn, and each releases
        /// it in a finally block so a failed command cannot leave it held.
        /// </summary>
        private readonly SemaphoreSlim mqttCommandLock = new SemaphoreSlim(1, 1);

        private IMqttClient mqtt;

        private MqttClientOptions options;

        public event EventHandler ConnectionOpened;

        public event EventHandler ConnectionClosed;

        public event EventHandler<MqttReceivedEventArgs> PublishReceived;

        public async Task<byte> Connect()
        {
            try
            {
                var connack = await mqtt.ConnectAsync(options);
                // MQTTnet returns a refused CONNACK instead of throwing. It is thrown the way the
                // callers' error text expects a refusal (an aggregate holding the connecting
                // failure with its result code) and passes the catch below unchanged; zero,
                // accepted, is returned.
                if (connack.ResultCode != MqttClientConnectResultCode.Success)
                    throw new AggregateException(new MQTTnet.Adapter.MqttConnectingFailedException($"Connecting with MQTT server failed ({connack.ResultCode}).", null));
                return (byte)connack.ResultCode;
            }
            catch (Exception ex) when (ex is not AggregateException)
            {
                // Other failures are replaced by a plain Exception whose message is built from the
                // inner chain. An inner "A" whose own inner is "B" gives "A: B", and with no inner
                // exception the original message is used. The original type and stack trace are
                // not kept.
                string text = "";
                if (ex.InnerException != null)
                {
                    text += ex.InnerException.Message;
                    if (ex.InnerException.InnerException != null)
                    {
                        text += ": " + ex.InnerException.InnerException.Message;
                    }
                }
                else
                {
                    text = ex.Message;
                }

                throw new Exception(text);
            }
        }

        public async Task Disconnect()
        {
            try
            {
                // Any error, including one from a client that was never created, is ignored, so
                // Disconnect never throws.
                await mqtt.DisconnectAsync();
            }
            catch (Exception)
            {
            }
        }

        public bool IsConnected()
        {
            // False until Initialize has created a client.
            return mqtt != null && mqtt.IsConnected;
        }

        public void Initialize(string brokerAddress, int port, string clientId, string user, string userPassword, MqttSslProtocols encryption, X509Certificate2 caCertificate, X509Certificate2 clientCertificate, bool AllowUntrusted, int timeout)
        {
            try
            {
                // Each call creates a new client and replaces the reference held in mqtt.
                mqtt = mqttFactory.CreateMqttClient();
            }
            catch (Exception)
            {
            }

            // The timeout parameter is read as milliseconds, and AddressFamily.Unspecified lets
            // the host name resolve to IPv4 or IPv6.
            var optionsBuilder = new MqttClientOptionsBuilder()
                .WithTcpServer(brokerAddress, port, AddressFamily.Unspecified)
                .WithClientId(clientId)
                .WithCredentials(user, userPassword)
                .WithTimeout(TimeSpan.FromMilliseconds(timeout))
                .WithProtocolVersion(MqttProtocolVersion.V311);

            if (encryption != MqttSslProtocols.None)
            {
                X509Certificate2Collection clientCertificates = clientCertificate != null ? new X509Certificate2Collection() { clientCertificate } : null;
                X509Certificate2Collection trustChain = caCertificate != null ? new X509Certificate2Collection() { caCertificate } : null;
                // The cast keeps the numeric value, so each MqttSslProtocols member has to share
                // its number with the SslProtocols member it stands for.
                SslProtocols protocol = (SslProtocols)encryption;

                var tlsOptionsBuilder = new MqttClientTlsOptionsBuilder()
                    .WithAllowUntrustedCertificates(AllowUntrusted)
                    .WithSslProtocols(protocol);
                if (clientCertificates != null)
                    tlsOptionsBuilder.WithClientCertificates(clientCertificates);
                if (trustChain != null)
                    tlsOptionsBuilder.WithTrustChain(trustChain);
                // With AllowUntrusted, every server certificate is accepted. Otherwise any policy
                // error throws, with a message made of the errors, a newline and the first chain
                // status, such as "RemoteCertificateChainErrors" then "UntrustedRoot: ...". An
                // empty chain status yields the default entry's values.
                tlsOptionsBuilder.WithCertificateValidationHandler(certContext =>
                {
                    if (AllowUntrusted)
                        return true;

                    if (certContext.SslPolicyErrors != SslPolicyErrors.None)
                    {
                        throw new Exception(certContext.SslPolicyErrors + "\n" + certContext.Chain.ChainStatus.FirstOrDefault().Status + ": " + certContext.Chain.ChainStatus.FirstOrDefault().StatusInformation);
                    }

                    return true;
                });

                optionsBuilder.WithTlsOptions(tlsOptionsBuilder.Build());
            }

            options = optionsBuilder.Build();

            // ConnectionClosed is raised only when the client had been connected, so a failed
            // connection attempt does not report a closed connection.
            mqtt.DisconnectedAsync += (args) =>
            {
                if (args.ClientWasConnected)
                {
                    ConnectionClosed?.Invoke(this, args);
                }
                return Task.CompletedTask;
            };

            mqtt.ConnectedAsync += (args) =>
            {
                ConnectionOpened?.Invoke(this, args);
                return Task.CompletedTask;
            };

            // The payload is handed on undecoded as the ReadOnlySequence, together with the topic
            // and retain flag.
            mqtt.ApplicationMessageReceivedAsync += (args) =>
            {
                PublishReceived?.Invoke(this, new MqttReceivedEventArgs(args.ApplicationMessage.Topic, args.ApplicationMessage.Payload, args.ApplicationMessage.Retain));
                return Task.CompletedTask;
            };
        }

        public async Task Publish(string topic, string message, byte qosLevel, bool retain)
        {
            await mqttCommandLock.WaitAsync();
            try
            {
                // While disconnected, the message is dropped silently. The text is sent as UTF-8,
                // and qosLevel is cast straight to the MQTT level, so 0, 1 and 2 map to
                // at-most-once, at-least-once and exactly-once.
                if (IsConnected())
                {
                    var appMsg = new MqttApplicationMessage
                    {
                        Topic = topic,
                        PayloadSegment = Encoding.UTF8.GetBytes(message),
                        QualityOfServiceLevel = (MqttQualityOfServiceLevel)qosLevel,
                        Retain = retain
                    };

                    await mqtt.PublishAsync(appMsg);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                mqttCommandLock.Release();
            }
        }

        public async Task Subscribe(string topic, byte qosLevel)
        {
            await mqttCommandLock.WaitAsync();
            try
            {
                var mqttSubscribeOptions = new MqttClientSubscribeOptionsBuilder()
                .WithTopicFilter(topic, (MqttQualityOfServiceLevel)qosLevel)
                .Build();

                // No connection check here; any failure, such as a call before Initialize, is
                // swallowed and the task still completes normally.
                await mqtt.SubscribeAsync(mqttSubscribeOptions);
            }
            catch (Exception)
            {
            }
            finally
            {
                mqttCommandLock.Release();
            }
        }

        public async Task Unsubscribe(string topic)
        {
            await mqttCommandLock.WaitAsync();
            try
            {
                var mqttUnsubscribeOptions = new MqttClientUnsubscribeOptionsBuilder().WithTopicFilter(topic).Build();
                // As in Subscribe, errors are swallowed and the lock is released regardless.
                await mqtt.UnsubscribeAsync(mqttUnsubscribeOptions);
            }
            catch (Exception)
            {
            }
            finally
            {
                mqttCommandLock.Release();
            }
        }

        public void UnwireEvents()
        {
            if (mqtt == null)
                return;
        }

        /// <summary>
        /// Same filter as the DisconnectedAsync handler wired in Initialize: ConnectionClosed is
        /// raised only when the client had been connected, and the given sender is passed on.
        /// </summary>
        private Task Mqtt_ConnectionClosed(object sender, MqttClientDisconnectedEventArgs e)
        {
            if (e.ClientWasConnected)
            {
                ConnectionClosed?.Invoke(sender, e);
            }

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Immutable pair of received text and its retain flag, both fixed at construction.
    /// </summary>
    public class MqttDataReceivedEventArgs
    {
        private readonly string data;

        private readonly bool retain;

        public string Data
        {
            get
            {
                return data;
            }
        }

        public bool Retain
        {
            get
            {
                return retain;
            }
        }

        public MqttDataReceivedEventArgs(string data, bool retain)
        {
            this.data = data;
            this.retain = retain;
        }
    }

    /// <summary>
    /// Carries one received message: its topic, raw payload bytes, and whether the broker delivered
    /// it as a retained message.
    /// </summary>
    public class MqttReceivedEventArgs
    {
        public string Topic { get; }
        public ReadOnlySequence<byte> Message { get; }
        public bool Retain { get; }

        public MqttReceivedEventArgs(string topic, ReadOnlySequence<byte> message, bool retain)
        {
            Topic = topic;
            Message = message;
            Retain = retain;
        }
    }

    /// <summary>
    /// Immutable pair of a push token and an unread alarm count.
    /// </summary>
    public class MqttDevice
    {
        public string PushToken { get; }

        public int UnreadAlarms { get; }

        public MqttDevice(string pushToken, int unreadAlarms)
        {
            PushToken = pushToken;
            UnreadAlarms = unreadAlarms;
        }
    }
}
