// Stand-in for the CommunityToolkit.Maui package (not served here): Popup, the root of the app's
// popup XAML. Nothing is drawn: showing a popup (Extensions.PopupExtensions.ShowPopup) hangs it
// under the page, lists it in Core.Primitives.OpenPopups and raises Opened; Close() takes it off
// and raises Closed.

using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
	public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

	public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), null);

	bool isOpen;

	public event EventHandler<PopupOpenedEventArgs> Opened;

	public event EventHandler<PopupClosedEventArgs> Closed;

	/// <summary>Width and height of the popup window.</summary>
	public Size Size
	{
		get => (Size)GetValue(SizeProperty);
		set => SetValue(SizeProperty, value);
	}

	/// <summary>Background colour of the popup window.</summary>
	public Color Color
	{
		get => (Color)GetValue(ColorProperty);
		set => SetValue(ColorProperty, value);
	}

	/// <summary>Closes the popup: it leaves OpenPopups and its page, and Closed is raised once.</summary>
	public void Close()
	{
		lock (OpenPopups.Sync)
		{
			if (!isOpen)
				return;
			isOpen = false;
			OpenPopups.List.Remove(this);
		}
		Closed?.Invoke(this, new PopupClosedEventArgs());
		Parent = null;
	}

	internal void Open(Page page)
	{
		lock (OpenPopups.Sync)
		{
			if (isOpen)
				throw new InvalidOperationException("The popup is already shown.");
			isOpen = true;
			OpenPopups.List.Add(this);
		}
		// The page becomes its parent, so resources and the page's BindingContext reach it.
		Parent = page;
		Opened?.Invoke(this, new PopupOpenedEventArgs());
	}
}
