using System.Net.Http.Json;

namespace TcIoTCommunicator;

/// <summary>
/// Client of the push server: tells it which broker hash (ba token) this device id is connected
/// to, together with the device's FCM token, so the server can route a device's notifications.
/// The server address is Settings.PushServerAddress; with none set nothing is sent.
/// </summary>
public static class TcIotPushServer
{
    private static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(10) };

    public static async Task UpdateBaToken(string deviceId, string baToken)
    {
        if (string.IsNullOrWhiteSpace(Settings.PushServerAddress))
            return;

        try
        {
            await client.PostAsJsonAsync($"{Settings.PushServerAddress.TrimEnd('/')}/devices/{Uri.EscapeDataString(deviceId)}", new { ba = baToken, fcm = Settings.FCMToken });
        }
        catch (Exception)
        {
            // The push server is optional for the app's work; a failed update is retried at the
            // next connect.
        }
    }
}
