// Stand-in for Plugin.Firebase's received-notification event data (push service, not served here).
namespace Plugin.Firebase.CloudMessaging.EventArgs;

public class FCMNotificationReceivedEventArgs : System.EventArgs
{
    public FCMNotificationReceivedEventArgs(FCMNotification notification)
    {
        Notification = notification;
    }

    public FCMNotification Notification { get; }
}
