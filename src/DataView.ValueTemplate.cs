using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator {


    /// <summary>
    /// DataView
    /// </summary>
    public partial class DataView : ContentPage {

        /// <summary>
        /// Matches the light-theme border stroke.
        /// </summary>
        private static readonly Color MutedTextColor = Color.FromArgb("#AEB3B8");

        /// <summary>
        /// Builds one item view in code. Each binding path names a property of the item's data
        /// model, which is the item's BindingContext.
        /// </summary>
        private object LoadDataTemplate() {
            var generalValueGrid = new Grid();
            // Each item gets its own name scope, so "generalValueGrid" is registered once per item
            // and never collides with names on the page.
            var scope = new Microsoft.Maui.Controls.Internals.NameScope();
            Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(generalValueGrid, scope);
            ((Microsoft.Maui.Controls.Internals.INameScope)scope).RegisterName("generalValueGrid", generalValueGrid);
            if (generalValueGrid.StyleId == null)
                generalValueGrid.StyleId = "generalValueGrid";

            // The whole card dims to 0.4 opacity while pressed.
            generalValueGrid.Behaviors.Add(CreateTouchBehavior(generalValueGrid, 0.4));

            var border = new Border();
            border.SetAppTheme<Brush>(Border.StrokeProperty,
                new SolidColorBrush(Color.FromArgb("#AEB3B8")),
                new SolidColorBrush(Color.FromArgb("#666666")));
            border.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                Color.FromArgb("#E5E9EC"),
                Color.FromArgb("#333333"));
            border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) };
            border.Margin = new Thickness(10, 5, 10, 5);
            border.Padding = new Thickness(10);

            var outerGrid = new Grid { RowSpacing = 0 };

            var contentGrid = new Grid();
            // The columns are icon (Auto), text (Star) and indicator (Auto). The rows are name,
            // value and range.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            contentGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            // Icon area
            var iconGrid = new Grid();
            // The icon fills column 0 across all three rows.
            Grid.SetRowSpan(iconGrid, 3);
            iconGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconVisible"));

            // Both images show the same source, and IconIsMultiColor makes exactly one of them
            // visible. Only the single-color one is tinted to match the theme.
            var tintedIcon = new TintedImage { VerticalOptions = LayoutOptions.Center };
            tintedIcon.SetBinding(Image.SourceProperty, new Binding("NestedStructIconSource"));
            tintedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconIsMultiColor", converter: (IValueConverter)FindStaticResource("InvertedBoolConverter")));
            tintedIcon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            tintedIcon.HeightRequest = 40;
            tintedIcon.WidthRequest = 40;
            tintedIcon.Margin = new Thickness(0, 0, 10, 0);
            iconGrid.Children.Add(tintedIcon);

            var multiColorIcon = new TintedImage { VerticalOptions = LayoutOptions.Center };
            multiColorIcon.SetBinding(Image.SourceProperty, new Binding("NestedStructIconSource"));
            multiColorIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IconIsMultiColor"));
            multiColorIcon.HeightRequest = 40;
            multiColorIcon.WidthRequest = 40;
            multiColorIcon.Margin = new Thickness(0, 0, 10, 0);
            iconGrid.Children.Add(multiColorIcon);

            contentGrid.Children.Add(iconGrid);

            // Display name
            var displayNameLabel = new Label();
            Grid.SetColumn(displayNameLabel, 1);
            displayNameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            displayNameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            displayNameLabel.FontAttributes = FontAttributes.Bold;
            displayNameLabel.VerticalOptions = LayoutOptions.End;
            displayNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
            // Input-transparent labels let taps reach the card's touch behavior.
            displayNameLabel.InputTransparent = true;
            contentGrid.Children.Add(displayNameLabel);

            // Read-only indicator
            var readOnlyLabel = new Label();
            Grid.SetColumn(readOnlyLabel, 2);
            readOnlyLabel.Text = "🔒";
            readOnlyLabel.LineBreakMode = LineBreakMode.NoWrap;
            readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReadOnly"));
            readOnlyLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            readOnlyLabel.HorizontalOptions = LayoutOptions.End;
            readOnlyLabel.InputTransparent = true;
            contentGrid.Children.Add(readOnlyLabel);

            // Value area
            var valueScrollView = new ScrollView();
            Grid.SetRow(valueScrollView, 1);
            Grid.SetColumn(valueScrollView, 1);
            // The value spans columns 1–2, which puts it under the switch in rows 1–2. The switch
            // is added later, so it is drawn on top.
            Grid.SetColumnSpan(valueScrollView, 2);
            valueScrollView.HorizontalOptions = LayoutOptions.Start;
            // Long values scroll sideways instead of wrapping, with the scroll bars hidden.
            valueScrollView.Orientation = ScrollOrientation.Horizontal;
            valueScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            valueScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            var valueLayout = new HorizontalStackLayout { Spacing = 5 };
            // The value row has its own behavior with the same command and parameter, but it keeps
            // the default pressed opacity.
            valueLayout.Behaviors.Add(CreateTouchBehavior(generalValueGrid, null));

            var outOfBoundsLabel = new Label();
            outOfBoundsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("OutOfBounds"));
            outOfBoundsLabel.Text = "❗";
            outOfBoundsLabel.TextColor = Colors.Red;
            outOfBoundsLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            outOfBoundsLabel.FontAttributes = FontAttributes.Bold;
            valueLayout.Children.Add(outOfBoundsLabel);

            var valueLabel = new Label();
            // Either this label or the decimal label below is visible, depending on whether Value
            // is a double. A double is shown through DecimalValueAndPrecision.
            valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value", converter: (IValueConverter)FindStaticResource("IsNotDoubleConverter")));
            valueLabel.SetBinding(Label.TextProperty, new Binding("Value", converter: (IValueConverter)FindStaticResource("DataValueConverter")));
            valueLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            valueLabel.FontAttributes = FontAttributes.Bold;
            valueLabel.VerticalTextAlignment = TextAlignment.Center;
            valueLabel.VerticalOptions = LayoutOptions.Center;
            valueLabel.LineBreakMode = LineBreakMode.TailTruncation;
            valueLabel.SetBinding(Label.TextColorProperty, new Binding("ValueTextColor"));
            valueLayout.Children.Add(valueLabel);

            var decimalValueLabel = new Label();
            decimalValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value", converter: (IValueConverter)FindStaticResource("IsDoubleConverter")));
            decimalValueLabel.SetBinding(Label.TextProperty, new Binding("DecimalValueAndPrecision", converter: (IValueConverter)FindStaticResource("DecimalValueConverter")));
            decimalValueLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            decimalValueLabel.FontAttributes = FontAttributes.Bold;
            decimalValueLabel.VerticalTextAlignment = TextAlignment.Center;
            decimalValueLabel.VerticalOptions = LayoutOptions.Center;
            decimalValueLabel.LineBreakMode = LineBreakMode.TailTruncation;
            decimalValueLabel.SetBinding(Label.TextColorProperty, new Binding("ValueTextColor"));
            valueLayout.Children.Add(decimalValueLabel);

            var unitLabel = new Label();
            unitLabel.SetBinding(Label.TextProperty, new Binding("Unit"));
            unitLabel.VerticalTextAlignment = TextAlignment.Center;
            unitLabel.VerticalOptions = LayoutOptions.Fill;
            unitLabel.LineBreakMode = LineBreakMode.NoWrap;
            unitLabel.TextColor = MutedTextColor;
            valueLayout.Children.Add(unitLabel);

            valueScrollView.Content = valueLayout;
            contentGrid.Children.Add(valueScrollView);

            // Range indicators
            var rangeIndicatorsGrid = new Grid();
            Grid.SetRow(rangeIndicatorsGrid, 2);
            Grid.SetColumn(rangeIndicatorsGrid, 1);
            Grid.SetColumnSpan(rangeIndicatorsGrid, 2);
            // The range row shows minimum, progress and maximum only when ShowProgress is true.
            rangeIndicatorsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowProgress"));
            rangeIndicatorsGrid.VerticalOptions = LayoutOptions.Start;
            rangeIndicatorsGrid.Margin = new Thickness(0, 5, 0, 0);
            rangeIndicatorsGrid.ColumnSpacing = 5;
            rangeIndicatorsGrid.InputTransparent = true;
            rangeIndicatorsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            rangeIndicatorsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            rangeIndicatorsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

            var minimumValueLabel = new Label();
            Grid.SetColumn(minimumValueLabel, 0);
            minimumValueLabel.SetBinding(Label.TextProperty, new Binding("DataMinimum"));
            minimumValueLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            minimumValueLabel.TextColor = MutedTextColor;
            rangeIndicatorsGrid.Children.Add(minimumValueLabel);

            var progressBar = new ProgressBar();
            Grid.SetColumn(progressBar, 1);
            progressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("Progress"));
            progressBar.HorizontalOptions = LayoutOptions.Fill;
            progressBar.VerticalOptions = LayoutOptions.Center;
            rangeIndicatorsGrid.Children.Add(progressBar);

            var maximumValueLabel = new Label();
            Grid.SetColumn(maximumValueLabel, 2);
            maximumValueLabel.SetBinding(Label.TextProperty, new Binding("DataMaximum"));
            maximumValueLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            maximumValueLabel.TextColor = MutedTextColor;
            rangeIndicatorsGrid.Children.Add(maximumValueLabel);

            contentGrid.Children.Add(rangeIndicatorsGrid);

            // Multi-select switch
            var multiSelectSwitch = new Switch();
            Grid.SetRow(multiSelectSwitch, 1);
            Grid.SetRowSpan(multiSelectSwitch, 2);
            Grid.SetColumn(multiSelectSwitch, 2);
            multiSelectSwitch.VerticalOptions = LayoutOptions.Start;
            multiSelectSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected"));
            multiSelectSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("MultiSelectVisible"));
            multiSelectSwitch.Scale = 0.9;
            multiSelectSwitch.OnColor = Color.FromArgb("#EF0000");
            contentGrid.Children.Add(multiSelectSwitch);

            outerGrid.Children.Add(contentGrid);
            border.Content = outerGrid;
            generalValueGrid.Children.Add(border);
            return generalValueGrid;
        }

        /// <summary>
        /// The command is bound through the page's own BindingContext, so every item calls the page
        /// view model's DataModelTappedCommand. The item itself is passed as the parameter through
        /// ".".
        /// </summary>
        private TouchBehavior CreateTouchBehavior(Grid generalValueGrid, double? pressedOpacity) {
            var touchBehavior = new TouchBehavior();
            // The behavior gets its BindingContext from the card, so "." resolves to the card's
            // item.
            touchBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: generalValueGrid));
            touchBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.DataModelTappedCommand", source: this));
            touchBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
            // Without a value the behavior keeps its default pressed opacity.
            if (pressedOpacity.HasValue)
                touchBehavior.SetValue(TouchBehavior.PressedOpacityProperty, pressedOpacity.Value);
            return touchBehavior;
        }

        /// <summary>
        /// Looks in the page resources first, then in the application resources. A missing key
        /// returns null, so the binding runs without a converter.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
