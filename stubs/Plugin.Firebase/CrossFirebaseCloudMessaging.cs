// Stand-in for Plugin.Firebase's cloud messaging (a push service, not served here): there is no
// push service, so no token is issued and no push notification arrives by itself; a test or host
// plays the service issuing a token (RaiseTokenChanged), a notification arriving while the app
// runs (RaiseNotificationReceived) and the user tapping one (RaiseNotificationTapped).
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging;

public static class CrossFirebaseCloudMessaging
{
    public static FirebaseCloudMessaging Current { get; } = new FirebaseCloudMessaging();
}

public class FirebaseCloudMessaging
{
    public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

    public event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;

    public event EventHandler<FCMTokenChangedEventArgs> TokenChanged;

    // Test/host hook: the push service issued this token to the app.
    public void RaiseTokenChanged(string token)
    {
        TokenChanged?.Invoke(this, new FCMTokenChangedEventArgs(token));
    }

    // Test/host hook: a notification with this title and body arrived while the app runs.
    public void RaiseNotificationReceived(string title, string body)
    {
        NotificationReceived?.Invoke(this, new FCMNotificationReceivedEventArgs(new FCMNotification(title, body)));
    }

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
