/*
 * Lists SSL/TLS protocol choices for MQTT, with None set to -1.
 */
namespace TcIoTCommunicator;

public enum MqttSslProtocols
{
    None = -1,
    Default = 0,
    SSLv3 = 48,
    TLSv1_0 = 192,
    TLSv1_1 = 768,
    TLSv1_2 = 3072,
    TLSv1_3 = 12288,
}
