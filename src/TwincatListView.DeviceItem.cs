/*
 * The page takes its view model in the constructor and makes it the page's binding context, so
 * every command binding written as "BindingContext.X" with the page as source resolves against
 * that view model. The item builder assembles one device row in code: an outer grid, a swipe view
 * with a right-side delete item, and a themed rounded card holding a three-column grid of icons,
 * labels, a busy indicator and an alarm badge. Swipe start, swipe end, tap and delete go to
 * commands on the page's view model, while the row's text and flags bind to the row's own item.
 */
using TcIoTCommunicator.Helpers;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Shapes;

namespace TcIoTCommunicator;

/// <summary>
/// Represents a view for displaying a list of client items with swipe functionality.
/// </summary>
/// <remarks>The <see cref="TwincatListView"/> class provides a user interface for interacting with a collection of
/// device items. It supports a swipe gesture to reveal a "Delete" option for each item, enabling quick removal
/// of an item. Tapping an item forwards it to the view model for navigation.</remarks>
public partial class TwincatListView : ContentPage
{
	public TwincatListView(TwincatListViewModel vm)
	{
		InitializeComponent();
		// Set after InitializeComponent so the page-sourced command bindings in the item builder
		// find the view model.
		BindingContext = vm;
	}

	/// <summary>
	/// Builds the visual for a single device entry of the list.
	/// </summary>
	private Grid CreateDeviceItemView()
	{
		var twincatDeviceGrid = new Grid();
		// The row's enabled state follows the IsConnected flag on the binding context of the
		// nearest DataView ancestor, not on the device item.
		twincatDeviceGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsConnected",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(DataView))));

		var swipeView = new SwipeView();

		var swipeStartedBehavior = new EventToCommandBehavior { EventName = "SwipeStarted" };
		// Gives the behavior the same binding context as the row grid, the device item, so the
		// event runs against that item.
		swipeStartedBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: twincatDeviceGrid));
		// The command comes from the page's view model rather than the item, so all rows share one
		// SwipeStartedCommand.
		swipeStartedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.SwipeStartedCommand", source: this));
		swipeView.Behaviors.Add(swipeStartedBehavior);

		var swipeEndedBehavior = new EventToCommandBehavior { EventName = "SwipeEnded" };
		swipeEndedBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: twincatDeviceGrid));
		swipeEndedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.SwipeEndedCommand", source: this));
		swipeView.Behaviors.Add(swipeEndedBehavior);

		var deleteItem = new SwipeItem
		{
			IconImageSource = ImageSource.FromFile("ic_delete.png"),
			BackgroundColor = Colors.Red,
			IsDestructive = true
		};
		// Delete calls the page view model's RemoveDeviceCommand, and the next binding passes the
		// swipe item's own binding context as its parameter.
		deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.RemoveDeviceCommand", source: this));
		deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
		swipeView.RightItems = new SwipeItems { deleteItem };

		var deviceBorder = new Border
		{
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
			Margin = new Thickness(10, 5, 10, 5),
			Padding = new Thickness(10)
		};
		// SetAppTheme takes the light value first and the dark value second, so the stroke is
		// #AEB3B8 in light theme and #666666 in dark.
		deviceBorder.SetAppTheme<Brush>(Border.StrokeProperty,
			new SolidColorBrush(Color.FromArgb("#AEB3B8")), new SolidColorBrush(Color.FromArgb("#666666")));
		deviceBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));

		var touchBehavior = new TouchBehavior { PressedOpacity = 0.4 };
		touchBehavior.SetBinding(BindingContextProperty, new Binding("BindingContext", source: twincatDeviceGrid));
		touchBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.DeviceModelTappedCommand", source: this));
		// "." here resolves against the behavior's binding context, which the binding two lines up
		// set to the row's item, so the tapped item becomes the command parameter.
		touchBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
		deviceBorder.Behaviors.Add(touchBehavior);

		var contentGrid = new Grid
		{
			RowSpacing = 0,
			VerticalOptions = LayoutOptions.Center,
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(60)),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			},
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			}
		};

		// Page resources are searched first, then application resources; the result is cast to
		// IValueConverter for the icon visibility binding below.
		var invertBoolConverter = (Resources.TryGetValue("InvertBoolConverter", out var converter)
			? converter
			: Application.Current?.Resources["InvertBoolConverter"]) as IValueConverter;

		var tintedIcon = new TintedImage
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start,
			HeightRequest = 50,
			WidthRequest = 50,
			Margin = new Thickness(0)
		};
		Grid.SetRowSpan(tintedIcon, 4);
		tintedIcon.SetBinding(Image.SourceProperty, new Binding("TintedIconSource"));
		// With the inverted flag this icon shows only when IsIconMulticolor is false; e.g. false
		// gives true here and false on the multicolor icon, so one of the two images shows.
		tintedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIconMulticolor", converter: invertBoolConverter));
		// Tint is black in light theme and white in dark so the single-colour icon contrasts with
		// the card background.
		tintedIcon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
		contentGrid.Children.Add(tintedIcon);

		var multicolorIcon = new TintedImage
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start,
			HeightRequest = 50,
			WidthRequest = 50,
			Margin = new Thickness(0)
		};
		Grid.SetRowSpan(multicolorIcon, 4);
		multicolorIcon.SetBinding(Image.SourceProperty, new Binding("MulticolorIconSource"));
		// Bound without the converter, so this image is the counterpart of the tinted one and is
		// visible only when IsIconMulticolor is true.
		multicolorIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsIconMulticolor"));
		contentGrid.Children.Add(multicolorIcon);

		var nameLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(nameLabel, 0);
		// Text rows start at column 1 and span columns 1–2, leaving the fixed 60-unit column 0 to
		// the icons.
		Grid.SetColumn(nameLabel, 1);
		Grid.SetColumnSpan(nameLabel, 2);
		nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
		contentGrid.Children.Add(nameLabel);

		var streamLabel = new Label
		{
			Margin = new Thickness(0, 5),
			FontAttributes = FontAttributes.Italic,
			FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			TextColor = Color.FromArgb("#AEB3B8"),
			VerticalOptions = LayoutOptions.End
		};
		Grid.SetRow(streamLabel, 1);
		Grid.SetColumn(streamLabel, 1);
		Grid.SetColumnSpan(streamLabel, 2);
		streamLabel.SetBinding(Label.TextProperty, new Binding("StreamName"));
		contentGrid.Children.Add(streamLabel);

		var statusStack = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			VerticalOptions = LayoutOptions.Start,
			Spacing = 5
		};
		Grid.SetRow(statusStack, 2);
		Grid.SetColumn(statusStack, 1);
		Grid.SetColumnSpan(statusStack, 2);

		var statusLabel = new Label
		{
			FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
		};
		statusLabel.SetBinding(Label.TextProperty, new Binding("Online"));
		statusLabel.SetBinding(Label.FontAttributesProperty, new Binding("StatusTextAttribute"));
		statusLabel.SetBinding(Label.TextColorProperty, new Binding("StatusTextColor"));
		statusStack.Children.Add(statusLabel);

		var timestampLabel = new Label
		{
			FontAttributes = FontAttributes.Italic,
			FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			TextColor = Color.FromArgb("#AEB3B8")
		};
		timestampLabel.SetBinding(Label.TextProperty, new Binding("TimestampString"));
		statusStack.Children.Add(timestampLabel);
		contentGrid.Children.Add(statusStack);

		var busyStack = new VerticalStackLayout
		{
			VerticalOptions = LayoutOptions.Start,
			HorizontalOptions = LayoutOptions.End,
			Spacing = 2
		};
		// The busy indicator and the alarm badge both sit in column 2 across all rows, so they
		// share the right-hand cell and overlap the text columns' span there.
		Grid.SetColumn(busyStack, 2);
		Grid.SetRowSpan(busyStack, 3);
		busyStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));

		var busyIndicator = new ActivityIndicator
		{
			HorizontalOptions = LayoutOptions.Center
		};
		busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
		busyStack.Children.Add(busyIndicator);

		var progressLabel = new Label
		{
			HorizontalOptions = LayoutOptions.Center,
			FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
		};
		// The progress value is shown through the format string, e.g. 42 becomes "42%".
		progressLabel.SetBinding(Label.TextProperty, new Binding("IsBusy_Progress", stringFormat: "{0}%"));
		progressLabel.SetAppThemeColor(Label.TextColorProperty, Colors.DarkGray, Colors.LightGray);
		busyStack.Children.Add(progressLabel);
		contentGrid.Children.Add(busyStack);

		var alarmBorder = new Border
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(10),
			Padding = new Thickness(7, 2, 7, 2)
		};
		Grid.SetColumn(alarmBorder, 2);
		Grid.SetRowSpan(alarmBorder, 3);
		// The badge exists in the layout for every row but is shown only while HasUnreadAlarms is
		// true.
		alarmBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasUnreadAlarms"));
		alarmBorder.SetAppTheme<Brush>(Border.StrokeProperty,
			new SolidColorBrush(Color.FromArgb("#666666")), new SolidColorBrush(Color.FromArgb("#E5E9EC")));
		// The badge colours are the reverse of the card's, dark grey in light theme and pale in
		// dark, with the label colours below inverted to match.
		alarmBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#666666"), Color.FromArgb("#E5E9EC"));

		var alarmLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center
		};
		alarmLabel.SetAppThemeColor(Label.TextColorProperty, Colors.White, Colors.Black);
		alarmLabel.SetBinding(Label.TextProperty, new Binding("UnreadAlarms"));
		alarmBorder.Content = alarmLabel;
		contentGrid.Children.Add(alarmBorder);

		deviceBorder.Content = contentGrid;
		// Nesting is grid, swipe view, card, content grid; because the swipe view wraps the card,
		// the whole card slides to reveal the delete item.
		swipeView.Content = deviceBorder;
		twincatDeviceGrid.Children.Add(swipeView);
		return twincatDeviceGrid;
	}
}
