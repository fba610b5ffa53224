// Stand-in for the CommunityToolkit.Maui package (not served here): the arguments of Popup.Opened
// and Popup.Closed.

namespace CommunityToolkit.Maui.Core;

public class PopupOpenedEventArgs : EventArgs
{
}

public class PopupClosedEventArgs : EventArgs
{
}
