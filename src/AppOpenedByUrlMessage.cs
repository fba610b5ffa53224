using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when the app is opened with an URL.
/// </summary>
public class AppOpenedByUrlMessage : ValueChangedMessage<string[]>
{
    /// <summary>
    /// Recipients get the string array exactly as it was sent.
    /// </summary>
    public AppOpenedByUrlMessage(string[] value) : base(value) {}
}
