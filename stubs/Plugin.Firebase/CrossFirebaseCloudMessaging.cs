// Stand-in for Plugin.Firebase's cloud messaging (a push service, not served here): no push
// notification ever arrives by itself; a test or host plays the user tapping one through
// RaiseNotificationTapped.
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging;

public static class CrossFirebaseCloudMessaging
{
    public static FirebaseCloudMessaging Current { get; } = new FirebaseCloudMessaging();
}

public class FirebaseCloudMessaging
{
    public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

    // Test/host hook: the user tapped a notification with this title and body.
    public void RaiseNotificationTapped(string title, string body)
    {
        NotificationTapped?.Invoke(this, new FCMNotificationTappedEventArgs(new FCMNotification(title, body)));
    }
}

public class FCMNotification
{
    public FCMNotification(string title, string body)
    {
        Title = title;
        Body = body;
    }

    public string Title { get; }

    public string Body { get; }
}
