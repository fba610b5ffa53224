/*
 * Code-behind for a XAML content page with no logic beyond construction.
 */
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public partial class MessagesView : ContentPage
{
	public MessagesView()
	{
		// Builds the page's controls from its XAML markup.
		InitializeComponent();
	}
}
