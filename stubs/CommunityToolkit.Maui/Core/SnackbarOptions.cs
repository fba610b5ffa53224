// Stand-in for the CommunityToolkit.Maui package (not served here): colours of a snackbar.

namespace CommunityToolkit.Maui.Core;

public class SnackbarOptions
{
	public Color BackgroundColor { get; set; }
	public Color TextColor { get; set; }
	public Color ActionButtonTextColor { get; set; }
}
