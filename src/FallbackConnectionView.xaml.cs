/*
 * A MAUI content page whose constructor only builds its XAML-declared interface.
 */
namespace TcIoTCommunicator;

public partial class FallbackConnectionView : Microsoft.Maui.Controls.ContentPage
{
	public FallbackConnectionView()
	{
		InitializeComponent();
	}
}
