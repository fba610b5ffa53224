// Stand-in for Plugin.Firebase's token-changed event data (push service, not served here).
namespace Plugin.Firebase.CloudMessaging.EventArgs;

public class FCMTokenChangedEventArgs : System.EventArgs
{
    public FCMTokenChangedEventArgs(string token)
    {
        Token = token;
    }

    public string Token { get; }
}
