// Stand-in for the CommunityToolkit.Maui package (not served here): showing a popup on a page.

using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Extensions;

public static class PopupExtensions
{
	/// <summary>
	/// Shows the popup over the page: it becomes the page's child, is listed in
	/// Core.Primitives.OpenPopups and raises Opened. It stays there until Close().
	/// </summary>
	public static void ShowPopup(this Page page, Popup popup)
	{
		ArgumentNullException.ThrowIfNull(page);
		ArgumentNullException.ThrowIfNull(popup);
		popup.Open(page);
	}
}
