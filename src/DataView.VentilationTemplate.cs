/*
 * Builds in code the visual tree of one ventilation tile used as a data template item. The tile is
 * a themed rounded card whose four-row grid holds the icon, name, on switch and lock marker, then
 * a tappable operating-mode row, a horizontally clipped row of current and requested values, and a
 * slider for the requested value. Every element binds to the item the template is applied to,
 * mostly to paths under its Value property. Behaviors copy that item from the outer grid, the
 * whole-tile command's source comes from FindByName across a chain of name scopes, and converters
 * come from FindStaticResource, which throws when a key is absent.
 */
using System.Collections.Generic;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public partial class DataView : ContentPage
{
    private sealed partial class VentilationWidgetTemplateLoader
    {
        /// <summary>
        /// Each call creates a fresh element tree and returns its outer grid, so every realized
        /// item gets its own controls and name scope. The outer grid is registered in its scope
        /// before anything else because several later bindings use it as their source for the item.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // Shared grey for unit, mode and slider-range text; the card stroke below repeats the
            // same value as a literal.
            var secondaryTextColor = Color.FromArgb("#AEB3B8");

            var widgetVentilationGrid = new Grid();
            // A new scope per call keeps names from different realized items apart; only the outer
            // grid is registered in it, so lookups of any other name fall through to the enclosing
            // scopes searched by FindByName.
            var nameScope = new NameScope();
            NameScope.SetNameScope(widgetVentilationGrid, nameScope);
            ((INameScope)nameScope).RegisterName("widgetVentilationGrid", widgetVentilationGrid);
            // StyleId is filled only when still null, so a value already set is kept.
            if (widgetVentilationGrid.StyleId == null)
                widgetVentilationGrid.StyleId = "widgetVentilationGrid";

            var cardBorder = new Border
            {
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(10)
            };
            // SetAppThemeColor takes the light value first and the dark value second, and the
            // stroke and background follow theme changes while the app runs.
            cardBorder.SetAppThemeColor(Border.StrokeProperty, Color.FromArgb("#AEB3B8"), Color.FromArgb("#666666"));
            cardBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));

            // Column 0 is a fixed 40 units for the icon, column 1 takes the remaining width for
            // text, and columns 2 and 3 size to the switch and lock marker. Rows are header, mode,
            // values and slider, each sized to its content, and with zero row spacing a row whose
            // content is hidden adds no gap.
            var contentGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            // Tap area over the whole tile
            var tapArea = new Grid();
            // The tap area is added first and spans all four rows and columns, so it lies beneath
            // every later child; children marked InputTransparent let touches reach it.
            Grid.SetColumnSpan(tapArea, 4);
            Grid.SetRowSpan(tapArea, 4);
            var tapBehavior = new TouchBehavior();
            // Behaviors do not inherit the binding context of the element they are attached to, so
            // the context is copied from the outer grid, which holds the item.
            tapBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetVentilationGrid));
            // The command lives on the context of the element named root, not on the item. At this
            // point the new scope holds only the outer grid, so root is found in one of the
            // enclosing scopes.
            tapBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.DataModelTappedCommand", source: FindByName(nameScope, "root")));
            // A path of "." passes the item itself as the parameter, so the handler knows which
            // tile was tapped.
            tapBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
            tapBehavior.PressedOpacity = 0.4;
            tapArea.Behaviors.Add(tapBehavior);
            contentGrid.Children.Add(tapArea);

            var iconImage = new TintedImage
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(iconImage, 0);
            Grid.SetRow(iconImage, 0);
            // Spanning rows 0 to 2 keeps the icon beside the header, mode and values rows, while
            // the slider row uses columns 1 to 3 only.
            Grid.SetRowSpan(iconImage, 3);
            iconImage.SetBinding(Image.SourceProperty, new Binding("Value.IconSource"));
            iconImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            iconImage.HeightRequest = 40;
            iconImage.WidthRequest = 40;
            // Input transparency lets a tap on the icon fall through to the tile area beneath.
            iconImage.InputTransparent = true;
            contentGrid.Children.Add(iconImage);

            var nameLabel = new Label { VerticalOptions = LayoutOptions.Start };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
            nameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            nameLabel.FontAttributes = FontAttributes.Bold;
            nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
            nameLabel.InputTransparent = true;
            contentGrid.Children.Add(nameLabel);

            var onSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(onSwitch, 2);
            // The switch only shows the state from Value.IsTurnedOn; because it is input
            // transparent the user cannot flip it here, and a tap on it counts as a tap on the
            // tile.
            onSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Value.IsTurnedOn"));
            onSwitch.ThumbColor = Colors.White;
            onSwitch.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsOnSwitchVisible"));
            onSwitch.InputTransparent = true;
            // On Android a margin of -10 at top and bottom shrinks the space the switch claims in
            // the Auto-sized header row; other platforms get no margin.
            onSwitch.Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0, -10) : new Thickness(0);
            contentGrid.Children.Add(onSwitch);

            var readOnlyLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "🔒",
                LineBreakMode = LineBreakMode.NoWrap
            };
            Grid.SetColumn(readOnlyLabel, 3);
            // Unlike most bindings here, the lock marker reads ShowReadOnly on the item itself
            // rather than under Value.
            readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReadOnly"));
            readOnlyLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            readOnlyLabel.InputTransparent = true;
            contentGrid.Children.Add(readOnlyLabel);

            // Operating mode
            var modeLayout = new HorizontalStackLayout { Margin = new Thickness(0, 0, 0, 0) };
            Grid.SetColumn(modeLayout, 1);
            Grid.SetColumnSpan(modeLayout, 3);
            Grid.SetRow(modeLayout, 1);
            // The whole mode row hides when Value.IsModeVisible is false, and its Auto row then
            // takes no height.
            modeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeVisible"));
            modeLayout.HorizontalOptions = LayoutOptions.Start;
            // This command is looked up on the item, unlike the tile tap whose command sits on
            // root's context. The mode layout is not input transparent, so a tap on it is caught
            // here rather than by the tile area beneath.
            var modeBehavior = new TouchBehavior();
            modeBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetVentilationGrid));
            modeBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("VentilationWidgetModeClickedCommand"));
            modeBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
            modeBehavior.PressedOpacity = 0.4;
            modeLayout.Behaviors.Add(modeBehavior);

            var expanderImage = new TintedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("ic_expander.png")
            };
            // The expander arrow is shown only while Value.IsModeChangeable is true.
            expanderImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeChangeable"));
            expanderImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            expanderImage.HeightRequest = 15;
            expanderImage.WidthRequest = 15;
            modeLayout.Children.Add(expanderImage);

            var modeLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            modeLabel.SetBinding(Label.TextProperty, new Binding("Value.Mode"));
            // The label's input transparency comes from Value.IsModeChangeable passed through the
            // converter stored as InvertBoolConverter. The lookup throws KeyNotFoundException if
            // no reachable dictionary holds that key, and the cast throws if the resource is not a
            // converter.
            modeLabel.SetBinding(VisualElement.InputTransparentProperty,
                new Binding("Value.IsModeChangeable", converter: (IValueConverter)FindStaticResource("InvertBoolConverter")));
            modeLabel.TextColor = secondaryTextColor;
            modeLabel.Padding = new Thickness(0);
            modeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            modeLayout.Children.Add(modeLabel);
            contentGrid.Children.Add(modeLayout);

            // Current and requested values
            var valuesScrollView = new ScrollView
            {
                InputTransparent = true,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            // Being input transparent, the scroll view cannot be scrolled by touch; it clips a
            // values row wider than columns 1 to 3 instead of widening the grid, and taps pass
            // through to the tile.
            Grid.SetColumn(valuesScrollView, 1);
            Grid.SetColumnSpan(valuesScrollView, 3);
            Grid.SetRow(valuesScrollView, 2);

            var valuesLayout = new HorizontalStackLayout { Spacing = 3, InputTransparent = true };

            // The current-value group stays visible; only the warning mark inside it depends on
            // Value.OutOfBounds.
            var currentValueLayout = new HorizontalStackLayout { IsVisible = true, Spacing = 2 };
            Grid.SetColumn(currentValueLayout, 0);

            var outOfBoundsLabel = new Label();
            outOfBoundsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.OutOfBounds"));
            outOfBoundsLabel.Text = "❗";
            outOfBoundsLabel.TextColor = Colors.Red;
            outOfBoundsLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            outOfBoundsLabel.FontAttributes = FontAttributes.Bold;
            currentValueLayout.Children.Add(outOfBoundsLabel);

            var currentValueLabel = new Label();
            currentValueLabel.SetBinding(Label.TextProperty, new Binding("Value.CurrentValue"));
            currentValueLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            currentValueLabel.FontAttributes = FontAttributes.Bold;
            currentValueLabel.VerticalTextAlignment = TextAlignment.Center;
            currentValueLabel.VerticalOptions = LayoutOptions.Fill;
            currentValueLabel.LineBreakMode = LineBreakMode.TailTruncation;
            // Text color follows Value.OutOfBounds through the OutOfBoundsToTextColor converter,
            // resolved the same way as the mode label's converter.
            currentValueLabel.SetBinding(Label.TextColorProperty,
                new Binding("Value.OutOfBounds", converter: (IValueConverter)FindStaticResource("OutOfBoundsToTextColor")));
            currentValueLayout.Children.Add(currentValueLabel);

            var currentUnitLabel = new Label();
            // The same Value.Unit is shown after both the current and the requested value.
            currentUnitLabel.SetBinding(Label.TextProperty, new Binding("Value.Unit"));
            currentUnitLabel.VerticalTextAlignment = TextAlignment.Center;
            currentUnitLabel.VerticalOptions = LayoutOptions.Fill;
            currentUnitLabel.LineBreakMode = LineBreakMode.NoWrap;
            currentUnitLabel.TextColor = secondaryTextColor;
            currentValueLayout.Children.Add(currentUnitLabel);
            valuesLayout.Children.Add(currentValueLayout);

            var arrowLabel = new Label
            {
                Text = "⇒",
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = LineBreakMode.NoWrap
            };
            // The arrow and the requested-value group both bind Value.IsValueRequestVisible, so
            // they appear and hide together.
            arrowLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsValueRequestVisible"));
            valuesLayout.Children.Add(arrowLabel);

            var valueRequestLayout = new HorizontalStackLayout();
            Grid.SetColumn(valueRequestLayout, 2);
            valueRequestLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsValueRequestVisible"));
            valueRequestLayout.Spacing = 2;

            var valueRequestLabel = new Label();
            valueRequestLabel.SetBinding(Label.TextProperty, new Binding("Value.ValueRequest"));
            valueRequestLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            valueRequestLabel.FontAttributes = FontAttributes.Bold;
            valueRequestLabel.VerticalTextAlignment = TextAlignment.Center;
            valueRequestLabel.VerticalOptions = LayoutOptions.Fill;
            valueRequestLabel.LineBreakMode = LineBreakMode.TailTruncation;
            // The requested value gets its own theme colors, light first and dark second, setting
            // it apart from the current value.
            valueRequestLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromArgb("#000080"), Color.FromArgb("#0080ff"));
            valueRequestLayout.Children.Add(valueRequestLabel);

            var requestUnitLabel = new Label();
            requestUnitLabel.SetBinding(Label.TextProperty, new Binding("Value.Unit"));
            requestUnitLabel.VerticalTextAlignment = TextAlignment.Center;
            requestUnitLabel.VerticalOptions = LayoutOptions.Fill;
            requestUnitLabel.LineBreakMode = LineBreakMode.NoWrap;
            requestUnitLabel.TextColor = secondaryTextColor;
            valueRequestLayout.Children.Add(requestUnitLabel);
            valuesLayout.Children.Add(valueRequestLayout);

            valuesScrollView.Content = valuesLayout;
            contentGrid.Children.Add(valuesScrollView);

            // Slider for the requested value
            var sliderGrid = new Grid();
            Grid.SetColumn(sliderGrid, 1);
            Grid.SetRow(sliderGrid, 3);
            Grid.SetColumnSpan(sliderGrid, 3);
            // The slider row appears only when Value.IsSliderVisible is true; inside its three
            // columns the minimum icon and maximum icon size to content around a slider that takes
            // the rest.
            sliderGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsSliderVisible"));
            sliderGrid.Margin = new Thickness(0, 3, 0, 5);
            sliderGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            sliderGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            sliderGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

            var sliderValueBorder = new Border();
            Grid.SetColumn(sliderValueBorder, 1);
            // The bubble showing the value being dragged is visible while
            // Value.CurrentValueSliderEditing is true; its top margin of -20 lifts it above the
            // slider that shares its inner column.
            sliderValueBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.CurrentValueSliderEditing"));
            sliderValueBorder.HorizontalOptions = LayoutOptions.Center;
            sliderValueBorder.VerticalOptions = LayoutOptions.Start;
            sliderValueBorder.SetAppThemeColor(Border.StrokeProperty, Color.FromArgb("#666666"), Color.FromArgb("#E5E9EC"));
            sliderValueBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#666666"), Color.FromArgb("#E5E9EC"));
            sliderValueBorder.Margin = new Thickness(0, -20, 0, 0);
            sliderValueBorder.Padding = new Thickness(1);

            var sliderValueLabel = new Label();
            sliderValueLabel.SetBinding(Label.TextProperty, new Binding("Value.ValueRequest_SliderValue"));
            sliderValueLabel.SetAppThemeColor(Label.TextColorProperty, Colors.White, Colors.Black);
            sliderValueBorder.Content = sliderValueLabel;
            sliderGrid.Children.Add(sliderValueBorder);

            // The minimum and maximum labels share the slider's column, aligned to its bottom left
            // and bottom right, and a -5 bottom margin pulls each slightly below the cell.
            var minimumLabel = new Label();
            Grid.SetColumn(minimumLabel, 1);
            minimumLabel.SetBinding(Label.TextProperty, new Binding("Value.DataMinimum"));
            minimumLabel.VerticalOptions = LayoutOptions.End;
            minimumLabel.HorizontalOptions = LayoutOptions.Start;
            minimumLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            minimumLabel.TextColor = secondaryTextColor;
            minimumLabel.Margin = new Thickness(0, 0, 0, -5);
            sliderGrid.Children.Add(minimumLabel);

            var maximumLabel = new Label();
            Grid.SetColumn(maximumLabel, 1);
            maximumLabel.SetBinding(Label.TextProperty, new Binding("Value.DataMaximum"));
            maximumLabel.VerticalOptions = LayoutOptions.End;
            maximumLabel.HorizontalOptions = LayoutOptions.End;
            maximumLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            maximumLabel.TextColor = secondaryTextColor;
            maximumLabel.Margin = new Thickness(0, 0, 0, -5);
            sliderGrid.Children.Add(maximumLabel);

            var sliderMinImage = new TintedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sliderMinImage, 0);
            sliderMinImage.SetBinding(Image.SourceProperty, new Binding("Value.SliderMinIconSource"));
            sliderMinImage.BackgroundColor = Colors.Transparent;
            sliderMinImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            sliderMinImage.HeightRequest = 25;
            sliderMinImage.WidthRequest = 25;
            sliderGrid.Children.Add(sliderMinImage);

            var valueSlider = new Slider();
            Grid.SetColumn(valueSlider, 1);
            // When Value.DataMinimum or Value.DataMaximum cannot be resolved, the bounds take
            // these fallback strings; the Slider itself keeps Value within whatever bounds it has.
            valueSlider.SetBinding(Slider.MinimumProperty, new Binding("Value.DataMinimum") { FallbackValue = "-10000" });
            valueSlider.SetBinding(Slider.MaximumProperty, new Binding("Value.DataMaximum") { FallbackValue = "10000" });
            // Value.ValueRequest_SliderValue feeds both the slider and the bubble label, so the
            // bubble shows the same number the thumb stands on.
            valueSlider.SetBinding(Slider.ValueProperty, new Binding("Value.ValueRequest_SliderValue"));
            // Here ReadOnly is read on the item, not under Value; when it is true the slider
            // ignores touches.
            valueSlider.SetBinding(VisualElement.InputTransparentProperty, new Binding("ReadOnly"));
            valueSlider.ThumbColor = Colors.White;
            valueSlider.HorizontalOptions = LayoutOptions.Fill;
            valueSlider.VerticalOptions = LayoutOptions.Start;
            valueSlider.Margin = new Thickness(0, 0, 0, 5);

            // Drag start and drag end each run a command on the item with the item as parameter,
            // letting it tell an ongoing drag from a finished one. Each behavior copies its
            // binding context from the outer grid for the same reason as the tap behaviors.
            var dragStartedBehavior = new EventToCommandBehavior();
            dragStartedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetVentilationGrid));
            dragStartedBehavior.EventName = "DragStarted";
            dragStartedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("VentilationWidgetSliderDragStartedCommand"));
            dragStartedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
            valueSlider.Behaviors.Add(dragStartedBehavior);

            var dragCompletedBehavior = new EventToCommandBehavior();
            dragCompletedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetVentilationGrid));
            dragCompletedBehavior.EventName = "DragCompleted";
            dragCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("VentilationWidgetSliderDragCompleteCommand"));
            dragCompletedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
            valueSlider.Behaviors.Add(dragCompletedBehavior);
            sliderGrid.Children.Add(valueSlider);

            var sliderMaxImage = new TintedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(sliderMaxImage, 2);
            sliderMaxImage.SetBinding(Image.SourceProperty, new Binding("Value.SliderMaxIconSource"));
            sliderMaxImage.BackgroundColor = Colors.Transparent;
            sliderMaxImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
            sliderMaxImage.HeightRequest = 25;
            sliderMaxImage.WidthRequest = 25;
            sliderGrid.Children.Add(sliderMaxImage);

            contentGrid.Children.Add(sliderGrid);

            // The content grid goes inside the card, and the card goes inside the outer grid that
            // carries the name scope; that outer grid is what the caller gets back.
            cardBorder.Content = contentGrid;
            widgetVentilationGrid.Children.Add(cardBorder);
            return widgetVentilationGrid;
        }

        /// <summary>
        /// Searches the template's own scope first, then the three stored scopes and the page
        /// scope, in that order, and returns the first element found under the name. A null scope
        /// is skipped by the null-conditional call, and null comes back when no scope knows the
        /// name.
        /// </summary>
        private object FindByName(INameScope templateScope, string name)
        {
            foreach (INameScope scope in new INameScope[] { templateScope, _scope76, _scope55, _scope18, pageScope })
            {
                var element = scope?.FindByName(name);
                if (element != null)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Walks parentValues in stored order and returns the first hit in a visual element's or an
        /// application's resources; entries of other types are passed over. Application.Current is
        /// tried last, and a key found nowhere raises KeyNotFoundException instead of returning
        /// null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            foreach (var parent in parentValues)
            {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    return value;
                if (parent is Application application && application.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
                return currentValue;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
