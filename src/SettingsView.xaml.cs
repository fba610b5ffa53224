namespace TcIoTCommunicator;

public partial class SettingsView : Microsoft.Maui.Controls.ContentPage
{
	/// <summary>
	/// The settings tab (phone) or the detail root (tablet). The callers set BindingContext to a
	/// SettingsViewModel right after construction.
	/// </summary>
	public SettingsView()
	{
		InitializeComponent();
	}
}
