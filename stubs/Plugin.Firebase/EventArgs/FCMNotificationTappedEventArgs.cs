// Stand-in for Plugin.Firebase's tapped-notification event data (push service, not served here).
namespace Plugin.Firebase.CloudMessaging.EventArgs;

public class FCMNotificationTappedEventArgs : System.EventArgs
{
    public FCMNotificationTappedEventArgs(FCMNotification notification)
    {
        Notification = notification;
    }

    public FCMNotification Notification { get; }
}
