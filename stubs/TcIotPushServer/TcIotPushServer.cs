// Stand-in for the push server, the product's own service that routes a device's notifications
// by the broker it is connected to (not available here). It keeps the device id and broker token
// (ba token) it was last given and sends nothing.

namespace TcIoTCommunicator;

public static class TcIotPushServer
{
    public static string DeviceId { get; private set; }

    public static string BaToken { get; private set; }

    public static Task UpdateBaToken(string deviceId, string baToken)
    {
        DeviceId = deviceId;
        BaToken = baToken;
        return Task.CompletedTask;
    }
}
