/*
 * Builds, in code, the data template for a plug widget in the data view. Each item gets a themed
 * rounded border around a grid holding an icon, the display name, an on/off switch, a lock marker
 * and an optional mode row. Bindings such as "DisplayName" and "Value.IsTurnedOn" resolve against
 * the item the template is applied to. A tap on the card sends the item to DataModelTappedCommand
 * on the context of the element named "root", and a tap on the mode row sends it to the item's own
 * PlugWidgetModeClickedCommand.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Shapes;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

/// <summary>
/// The data view.
/// </summary>
public partial class DataView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DataView"/> class.
    /// </summary>
    public DataView()
    {
        // This must run before any template is instantiated, because the template lambda looks up
        // the named element "root" and this view's resources.
        this.InitializeComponent();
    }

    /// <summary>
    /// Creates the template that shows a plug widget with its switch state and mode.
    /// </summary>
    /// <returns>The plug widget template.</returns>
    private DataTemplate CreatePlugWidgetTemplate()
    {
        // The lambda runs once per instantiated item, so each item gets its own controls, bindings
        // and touch behaviors.
        return new DataTemplate(() =>
        {
            var widgetPlugGrid = new Grid { StyleId = "widgetPlugGrid" };

            var border = new Border
            {
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10),
            };
            // SetAppTheme uses the first value in the light theme and the second in the dark
            // theme; the background below follows the same order.
            border.SetAppTheme<Brush>(
                Border.StrokeProperty,
                new SolidColorBrush(Color.FromArgb("#AEB3B8")),
                new SolidColorBrush(Color.FromArgb("#666666")));
            border.SetAppThemeColor(
                VisualElement.BackgroundColorProperty,
                Color.FromArgb("#E5E9EC"),
                Color.FromArgb("#333333"));

            // Column 0 has a fixed width of 40 for the icon, column 1 stretches for the name, and
            // the switch and lock marker size to their content. Row 0 holds name, switch and lock;
            // row 1 holds the mode row.
            var contentGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                },
            };

            // The touch area spans the icon, name and switch columns but not the lock column. The
            // elements over it are input transparent, so their taps fall through to it.
            var touchArea = new Grid();
            Grid.SetColumnSpan(touchArea, 3);
            Grid.SetRowSpan(touchArea, 4);
            var tapBehavior = new TouchBehavior();
            // The behavior's binding context is bound to the outer grid's context, which is the
            // item, so the relative bindings below resolve against the item.
            tapBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetPlugGrid));
            // The command is read from the root element's context rather than from the item.
            tapBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.DataModelTappedCommand", source: this.FindByName("root")));
            // The "." path makes the item itself the command parameter.
            tapBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
            tapBehavior.PressedOpacity = 0.4;
            touchArea.Behaviors.Add(tapBehavior);
            contentGrid.Children.Add(touchArea);

            var icon = new TintedImage
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                InputTransparent = true,
            };
            Grid.SetColumn(icon, 0);
            Grid.SetRow(icon, 0);
            Grid.SetRowSpan(icon, 4);
            icon.SetBinding(Image.SourceProperty, new Binding("Value.IconSource"));
            icon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            contentGrid.Children.Add(icon);

            var nameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true,
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            contentGrid.Children.Add(nameLabel);

            var stateSwitch = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                ThumbColor = Colors.White,
                InputTransparent = true,
                Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0, -10) : new Thickness(0),
            };
            Grid.SetColumn(stateSwitch, 2);
            stateSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Value.IsTurnedOn"));
            contentGrid.Children.Add(stateSwitch);

            var readOnlyLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "🔒",
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            Grid.SetColumn(readOnlyLabel, 3);
            // The lock marker shows only while the item's ShowReadOnly is true.
            readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReadOnly"));
            contentGrid.Children.Add(readOnlyLabel);

            var modeLayout = new HorizontalStackLayout
            {
                Margin = new Thickness(0, -5, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
            };
            Grid.SetColumn(modeLayout, 1);
            Grid.SetColumnSpan(modeLayout, 2);
            Grid.SetRow(modeLayout, 1);
            modeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeVisible"));
            var modeBehavior = new TouchBehavior();
            modeBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetPlugGrid));
            // Unlike the card tap, this command is resolved on the item itself.
            modeBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("PlugWidgetModeClickedCommand"));
            modeBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
            modeBehavior.PressedOpacity = 0.4;
            modeLayout.Behaviors.Add(modeBehavior);

            var expanderIcon = new TintedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("ic_expander.png"),
                HeightRequest = 15,
                WidthRequest = 15,
            };
            expanderIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeChangeable"));
            expanderIcon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            modeLayout.Children.Add(expanderIcon);

            // The view's own resources are checked first, then the application resources. If
            // Application.Current is null, the result is null and the binding below runs without a
            // converter.
            var invertBoolConverter = this.Resources.TryGetValue("InvertBoolConverter", out var localConverter)
                ? localConverter
                : Application.Current?.Resources["InvertBoolConverter"];

            var modeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromArgb("#AEB3B8"),
                Padding = new Thickness(0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 20,
            };
            modeLabel.SetBinding(Label.TextProperty, new Binding("Value.Mode"));
            // The "as" cast yields null for anything that is not an IValueConverter. When it
            // works, the label ignores input while the mode is not changeable.
            modeLabel.SetBinding(VisualElement.InputTransparentProperty, new Binding("Value.IsModeChangeable", converter: invertBoolConverter as IValueConverter));
            modeLayout.Children.Add(modeLabel);

            // The mode row is added after the touch area, so it sits above it in row 1 and takes
            // its own taps.
            contentGrid.Children.Add(modeLayout);
            border.Content = contentGrid;
            widgetPlugGrid.Children.Add(border);
            return widgetPlugGrid;
        });
    }
}
