/*
 * Connects the app to an MQTT broker and turns its traffic under one root topic into typed events
 * for device descriptions, icons, messages, unread counts and data. MqttService owns one
 * MqttConnection, listens to its open, close and publish events, and sorts incoming topics of the
 * form root/device/stream/... by how many segments follow the root. ConnectToMachineList must run
 * first, because it sets the root topic that both the subscriptions and the topic parsing rely on.
 * Outgoing calls publish or subscribe only while connected, and deletions are sent as empty
 * retained payloads, which arrive at subscribers as empty messages and are read here as deletions.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;

namespace TcIoTCommunicator;

public class MqttService
{
    /// <summary>
    /// The single connection every call goes through; it is created in the constructor and never
    /// replaced.
    /// </summary>
    private readonly MqttConnection mqtt;
    /// <summary>
    /// Set by ConnectToMachineList and used as the prefix of every topic; incoming topics are cut
    /// after its length plus the separating slash.
    /// </summary>
    private string rootTopic;
    /// <summary>
    /// Marks a close the app expects (Disconnect, or ConnectToMachineList while already connected)
    /// so that the next close is not reported as a connection loss.
    /// </summary>
    private bool disconnectedByUser;

    #region Events to trigger

    public event EventHandler ConnectionClosed;
    public event EventHandler ConnectionOpened;
    /// <summary>
    /// Arguments are device name, stream name and the description payload as UTF-8 text.
    /// </summary>
    public event EventHandler<string[]> DeviceAdded;
    /// <summary>
    /// Arguments are device name, stream name and the icon payload as UTF-8 text.
    /// </summary>
    public event EventHandler<string[]> DeviceIconUpdated;
    public event EventHandler<DeviceModel> DeviceDeleted;
    public event EventHandler<MessageModel> MessageAdded;
    public event EventHandler<string> MessageDeleted;
    /// <summary>
    /// Arguments are device name and the unread count as text, "0" when the payload is empty or
    /// "0".
    /// </summary>
    public event EventHandler<string[]> UnreadMessagesUpdated;

    public event EventHandler<MqttDataReceivedEventArgs> DataReceived;

    #endregion Events to trigger

    public MqttService()
    {
        mqtt = new MqttConnection();
        mqtt.ConnectionClosed += Mqtt_ConnectionClosed;
        mqtt.ConnectionOpened += Mqtt_ConnectionOpened;
        mqtt.PublishReceived += Mqtt_PublishReceived;
    }

    #region Events triggered by 3rd party packages

    /// <summary>
    /// Only unexpected drops reach subscribers; the flag is cleared on every close, so the drop
    /// after an expected one is reported again.
    /// </summary>
    private void Mqtt_ConnectionClosed(object sender, EventArgs e)
    {

        if (!disconnectedByUser)
        { ConnectionClosed?.Invoke(sender, e); }

        disconnectedByUser = false;
    }

    private async void Mqtt_ConnectionOpened(object sender, EventArgs e)
    {
        // Subscribers hear of the connection first, so the device list is emptied before the
        // retained descriptions arrive. The wildcards match every device and stream Desc, so
        // retained descriptions arrive as DeviceAdded events once connected.
        ConnectionOpened?.Invoke(sender, e);
        await mqtt.Subscribe(rootTopic + "/+/+/Desc", Constants.QoS);
    }

    /// <summary>
    /// Sets every event to null and unwires the inner connection, so none of this service's events
    /// reach any subscriber afterwards.
    /// </summary>
    public void DisposeEvents()
    {
        ConnectionClosed = null;
        ConnectionOpened = null;
        DeviceAdded = null;
        DeviceIconUpdated = null;
        DeviceDeleted = null;
        MessageAdded = null;
        MessageDeleted = null;
        UnreadMessagesUpdated = null;

        DataReceived = null;

        mqtt.UnwireEvents();
    }

    #endregion Events triggered by 3rd party packages

    #region Receive Messages

    private void Mqtt_PublishReceived(object sender, MqttReceivedEventArgs e)
    {
        // Publishes handled after the connection has dropped are ignored.
        if (!mqtt.IsConnected())
        { return; }

        // For root "Root" and topic "Root/Dev1/Str1/Desc" the parts are ["Dev1","Str1","Desc"],
        // which takes the three-part case.
        var topicParts = e.Topic.Substring(rootTopic.Length + 1).Split('/');

        switch (topicParts.Length)
        {
            case 3:
                if (topicParts[2].Equals("Desc"))
                {
                    // An empty payload on a retained topic means it was cleared, as
                    // DeleteDeviceDescription does, so the device is reported deleted.
                    if (e.Message.IsEmpty) //Check if topic is deleted
                    {
                        DeviceDeleted?.Invoke(this, new DeviceModel
                        {
                            Name = topicParts[0],
                            StreamName = topicParts[1],
                        });
                    }
                    else
                    {
                        DeviceAdded?.Invoke(this, new string[]
                        {
                            topicParts[0],
                            topicParts[1],
                            Encoding.UTF8.GetString(e.Message),
                        });
                    }
                }
                break;
            // Four parts are either device/stream/Desc/Icon or device/stream/Messages/<guid>.
            case 4:
                if (topicParts[2].Equals("Desc"))
                {
                    if (topicParts[3].Equals("Icon"))
                    {
                        DeviceIconUpdated?.Invoke(this, new string[]
                        {
                            topicParts[0],
                            topicParts[1],
                            Encoding.UTF8.GetString(e.Message),
                        });
                    }
                }
                if (topicParts[2].Equals("Messages"))
                {
                    if (e.Message.IsEmpty) //Check if topic is deleted
                    {
                        MessageDeleted?.Invoke(this, topicParts[3]);
                    }
                    else
                    {
                        MessageModel message = null;
                        try
                        {
                            message = JsonConvert.DeserializeObject<MessageModel>(Encoding.UTF8.GetString(e.Message));
                            // The Guid is taken from the last topic segment, overwriting any value
                            // in the JSON body, so deletes and acknowledgements address the same
                            // topic.
                            message.Guid = topicParts[3];
                        }
                        catch (Exception ex)
                        {
                            // Unreadable JSON, or any other failure (a "null" body, for example),
                            // still shows up as a placeholder message with the corrupt-message
                            // text and time zero.
                            message = new MessageModel(new DateTime(0), string.Format(Resources.Localization.LocalizationV2.LOCMessagesCorruptMessage, e.Topic, Encoding.UTF8.GetString(e.Message), ex.Message), topicParts[3]);
                        }
                        if (message != null)
                        {
                            MessageAdded?.Invoke(this, message);
                        }
                    }
                }
                break;
            // Five parts are either device/stream/Json/Tx/Data or
            // device/stream/Communicator/<id>/unreadMessages.
            case 5:
                if (topicParts[4].Equals("Data"))
                {
                    if (!e.Message.IsEmpty)
                    {
                        // The retain flag tells subscribers whether this is a value the broker
                        // stored earlier or a fresh publish.
                        DataReceived?.Invoke(this, new MqttDataReceivedEventArgs(Encoding.UTF8.GetString(e.Message), e.Retain));
                    }
                }
                else if (topicParts[2].Equals("Communicator"))
                {
                    if (topicParts[4].Equals("unreadMessages"))
                    {
                        // Both an empty payload (a cleared topic) and "0" are reported as "0"; any
                        // other payload, such as "3", is passed on as "3".
                        var unreadMessages = "0";
                        if (!e.Message.IsEmpty)
                        {
                            if (!Encoding.UTF8.GetString(e.Message).Equals("0"))
                            {
                                unreadMessages = Encoding.UTF8.GetString(e.Message);
                            }
                        }
                        UnreadMessagesUpdated?.Invoke(this, new string[]
                        {
                            topicParts[0],
                            unreadMessages,
                        });
                    }
                }
                break;
            default:
                break;
        }
    }

    #endregion Receive Messages

    #region Send Messages

    public async Task SendPushInfos(DeviceModel device)
    {
        // apns is always sent as "0"; the FCM and other tokens come from Settings.
        var pushInfos = new DevicePushInfos
        {
            apns = "0",
            fcm = Settings.FCMToken,
            ba = Settings.PrivalixToken,
        };

        if (IsConnected)
        {
            // Published retained, so the broker keeps these push details for whoever subscribes
            // later.
            await mqtt.Publish($"{rootTopic}/{device.Name}/{device.StreamName}/Communicator/{Settings.DeviceId}" , JsonConvert.SerializeObject(pushInfos), Constants.QoS, true);
        }
    }

    public async Task SendDeviceActive(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            // Not retained: the signal only reaches listeners subscribed at this moment.
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Communicator/{Settings.DeviceId}/active", "1", Constants.QoS, false);
        }
    }

    public async Task SendDeviceHeartbeat(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Communicator/{Settings.DeviceId}/heartbeat", "1", Constants.QoS, false);
        }
    }

    public async Task SendAcknowledgeMessage(MessageModel message, DeviceModel device)
    {
        // Messages whose Acknowledgement is "None" are not sent back; others are republished as
        // JSON, retained, on their own message topic.
        if (IsConnected && message.Acknowledgement != "None")
        {
            await mqtt.Publish($"{rootTopic}/{device.Name}/{device.StreamName}/Messages/{message.Guid}", JsonConvert.SerializeObject(message), Constants.QoS, true);
        }
    }

    #endregion Send Messages

    #region MQTT Connection

    public async Task<bool> ConnectToMachineList(string address, int port, string clientId, string topic, string username, string password, string encryption, string caFilePath, string pfxFilePath, string pfxPassword, bool AllowUntrusted, int timeout)
    {
        // Stored paths may hold a placeholder that is swapped for the current documents folder
        // before the file is read.
        var caFile = caFilePath.Replace(Constants.iOS_MyDocumentsPlaceholder, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        var pfxFile = pfxFilePath.Replace(Constants.iOS_MyDocumentsPlaceholder, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));

        rootTopic = topic;
        // Reconnecting while connected marks the resulting close as expected; the flag is only
        // ever set here, never cleared, since clearing is left to the close handler.
        disconnectedByUser |= IsConnected;

        // An empty path means no certificate; the original paths are checked, which is the same as
        // checking the replaced ones.
        var caCertificate = caFilePath != "" ? X509CertificateLoader.LoadCertificateFromFile(caFile) : null;
        var clientCertificate = pfxFilePath != "" ? X509CertificateLoader.LoadPkcs12FromFile(pfxFile, pfxPassword, X509KeyStorageFlags.DefaultKeySet) : null;

        // The encryption text must name a MqttSslProtocols member, otherwise Enum.Parse throws an
        // ArgumentException.
        mqtt.Initialize(address, port, clientId, username, password, (MqttSslProtocols)Enum.Parse(typeof(MqttSslProtocols), encryption), caCertificate, clientCertificate, AllowUntrusted, timeout);
        // Connect returning 0 is treated as success; any other code yields false.
        return await mqtt.Connect() == 0;
    }

    public async Task SubscribeToDeviceIcon(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Subscribe($"{rootTopic}/{deviceName}/{streamName}/Desc/Icon", Constants.QoS);
        }
    }

    /// <summary>
    /// Unlike the other subscribe calls, this one throws when not connected, so callers have to
    /// handle the exception.
    /// </summary>
    public async Task SubscribeToMessages(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Subscribe($"{rootTopic}/{deviceName}/{streamName}/Messages/+", Constants.QoS);
        }
        else
        {
            throw new Exception("No connection.");
        }
    }

    public async Task SubscribeToData(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Subscribe($"{rootTopic}/{deviceName}/{streamName}/Json/Tx/Data", Constants.QoS);
        }
    }

    public async Task UnsubscribeFromData(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Unsubscribe($"{rootTopic}/{deviceName}/{streamName}/Json/Tx/Data");
        }
    }

    public async Task UnsubscribeFromAlarms(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Unsubscribe($"{rootTopic}/{deviceName}/{streamName}/Messages/+");
        }
    }

    public async Task SubscribeToUnreadMessages(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Subscribe($"{rootTopic}/{deviceName}/{streamName}/Communicator/{Settings.DeviceId}/unreadMessages", Constants.QoS);
        }
    }

    public async Task DeleteMessage(string deviceName, string streamName, string guid)
    {
        if (IsConnected)
        {
            // An empty retained payload clears the stored message on the broker; subscribers
            // receive it as empty and turn it into MessageDeleted.
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Messages/{guid}", "", Constants.QoS, true);
        }
    }

    public async Task DeleteUnreadMessageFromMachine(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            // Resets the retained unread count to "0" instead of clearing it, and it reaches
            // subscribers as "0".
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Communicator/{Settings.DeviceId}/unreadMessages", "0", Constants.QoS, true);
        }
    }

    public async Task DeleteDeviceDescription(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Desc", "", Constants.QoS, true);
        }
    }

    public async Task DeleteDeviceData(string deviceName, string streamName)
    {
        if (IsConnected)
        {
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Json/Tx/Data", "", Constants.QoS, true);
        }
    }

    /// <summary>
    /// For valueName "bLamp" and value true the payload is {"Values":{"bLamp":true}}, sent
    /// unretained to the Json/Rx/Data topic.
    /// </summary>
    public async Task SendCommand(string deviceName, string streamName, string valueName, object value)
    {
        Dictionary<string, object> values = new () { { valueName, value } };
        string json = JsonConvert.SerializeObject(new Dictionary<string, IDictionary<string, object>>() { { "Values", values } });
        if (IsConnected)
        {
            await mqtt.Publish($"{rootTopic}/{deviceName}/{streamName}/Json/Rx/Data", json, Constants.QoS, false);
        }
    }

    /// <summary>
    /// Trys to safely disconnect from a server.
    /// </summary>
    public async Task Disconnect()
    {
        if (mqtt.IsConnected())
        {
            // The flag is set before disconnecting so that the close event this triggers is not
            // reported as a connection loss.
            disconnectedByUser = true;
            await mqtt.Disconnect();
        }
    }

    /// <summary>
    /// Return true when client is connected. Check this before sending messages.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            return mqtt.IsConnected();
        }
    }

    #endregion MQTT Connection
}
