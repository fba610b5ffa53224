/*
 * Builds, entirely in code, the visual tree for one lighting widget card, which is used as a data
 * template for an item whose properties (DisplayName, ReadOnly, ShowReadOnly) and whose Value
 * object (mode, dim percentage, limits, switch state) are shown through bindings. LoadDataTemplate
 * creates a fresh named root grid, a themed border and a four-by-four content grid, and returns
 * the root. Gestures and slider drags are sent to commands through toolkit behaviors. The two
 * helpers resolve references while the tree is built: FindByName searches a chain of name scopes
 * for elements such as root, and FindResource looks up converters in the parent elements and then
 * in the application resources. Both throw when nothing is found, so template loading fails rather
 * than leaving a binding without a source or converter.
 */
using System.Collections.Generic;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator
{
    public partial class DataView : global::Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class LightingWidgetTemplateLoader
        {
            /// <summary>
            /// Returns a new tree on every call, so each templated item gets its own controls, name
            /// scope and behaviors. The root grid is returned as object to suit the data template
            /// loader signature.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Shared by the mode label, unit label and min/max labels, so the secondary text
                // keeps the same color in both themes.
                Color secondaryTextColor = Color.FromArgb("#AEB3B8");

                Grid widgetLightingGrid = new Grid();
                // Gives the template its own name scope and registers the root under its name, so
                // FindByName checks this local scope first.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(widgetLightingGrid, nameScope);
                ((INameScope)nameScope).RegisterName("widgetLightingGrid", widgetLightingGrid);
                // Only fills in StyleId when nothing set it earlier, so a value assigned elsewhere
                // is kept.
                if (widgetLightingGrid.StyleId == null)
                {
                    widgetLightingGrid.StyleId = "widgetLightingGrid";
                }

                Border cardBorder = new Border();
                // SetAppTheme takes the light-theme value first and the dark-theme value second,
                // so the stroke and background switch with the system theme.
                cardBorder.SetAppTheme<Brush>(Border.StrokeProperty, new SolidColorBrush(Color.FromArgb("#AEB3B8")), new SolidColorBrush(Color.FromArgb("#666666")));
                cardBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));
                cardBorder.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(5.0, 5.0, 5.0, 5.0) };
                cardBorder.Margin = new Thickness(10.0, 5.0, 10.0, 5.0);
                cardBorder.Padding = new Thickness(10.0);

                Grid contentGrid = new Grid();
                contentGrid.RowSpacing = 0.0;
                contentGrid.ColumnSpacing = 5.0;
                // Layout is four columns (icon at a fixed 40 matching the icon size, name taking
                // the remaining width, switch, lock) and four auto rows (title, mode, value,
                // slider). Only the icon spans all rows, and rows 1 to 3 use columns 1 to 3.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40.0) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Tap area covering the whole card
                Grid tapArea = new Grid();
                // Added first and spanning every cell, so it sits beneath the other children. The
                // icon, name label, switch and lock label are input transparent, so a tap on them
                // reaches this grid and runs the tap command.
                Grid.SetColumnSpan(tapArea, 4);
                Grid.SetRowSpan(tapArea, 4);
                TouchBehavior tapBehavior = new TouchBehavior();
                // Behaviors do not inherit a binding context, so each behavior here binds its
                // BindingContext to the root grid's context, which is the templated item.
                tapBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetLightingGrid));
                // The command comes from the BindingContext of the element named root. That
                // element is resolved once, at load time, through the scope chain. With the
                // parameter binding to ".", the item itself is passed to the command.
                tapBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("BindingContext.DataModelTappedCommand", source: FindByName(nameScope, "root")));
                tapBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
                tapBehavior.PressedOpacity = 0.4;
                tapArea.Behaviors.Add(tapBehavior);
                contentGrid.Children.Add(tapArea);

                TintedImage iconImage = new TintedImage();
                Grid.SetColumn(iconImage, 0);
                Grid.SetRow(iconImage, 0);
                Grid.SetRowSpan(iconImage, 4);
                iconImage.VerticalOptions = LayoutOptions.Start;
                iconImage.HorizontalOptions = LayoutOptions.Center;
                iconImage.SetBinding(Image.SourceProperty, new Binding("Value.IconSource"));
                iconImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
                iconImage.HeightRequest = 40.0;
                iconImage.WidthRequest = 40.0;
                // Taps pass through to the tap area underneath.
                iconImage.InputTransparent = true;
                contentGrid.Children.Add(iconImage);

                Label displayNameLabel = new Label();
                Grid.SetColumn(displayNameLabel, 1);
                // Vertical placement of the title comes from the item's Value, so the title can
                // move within row 0 depending on the state of the item.
                displayNameLabel.SetBinding(View.VerticalOptionsProperty, new Binding("Value.DisplayNameAlignment"));
                displayNameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
                displayNameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                displayNameLabel.FontAttributes = FontAttributes.Bold;
                displayNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                displayNameLabel.InputTransparent = true;
                contentGrid.Children.Add(displayNameLabel);

                Switch turnedOnSwitch = new Switch();
                Grid.SetColumn(turnedOnSwitch, 2);
                turnedOnSwitch.VerticalOptions = LayoutOptions.Center;
                turnedOnSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Value.IsTurnedOn"));
                turnedOnSwitch.OnColor = Color.FromArgb("#FFD800");
                turnedOnSwitch.ThumbColor = Colors.White;
                // Because the switch is input transparent, the user cannot toggle it directly. It
                // only shows Value.IsTurnedOn, and a tap on it falls through to the card's tap
                // command.
                turnedOnSwitch.InputTransparent = true;
                // The vertical margin differs only on Android. Other platforms get a zero margin.
                turnedOnSwitch.Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0, -10) : new Thickness(0);
                contentGrid.Children.Add(turnedOnSwitch);

                Label readOnlyLabel = new Label();
                Grid.SetColumn(readOnlyLabel, 3);
                readOnlyLabel.VerticalOptions = LayoutOptions.Center;
                readOnlyLabel.Text = "🔒";
                readOnlyLabel.LineBreakMode = LineBreakMode.NoWrap;
                // Visibility follows ShowReadOnly on the item itself, not on Value.
                readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReadOnly"));
                readOnlyLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                readOnlyLabel.InputTransparent = true;
                contentGrid.Children.Add(readOnlyLabel);

                // Mode selector
                HorizontalStackLayout modeLayout = new HorizontalStackLayout();
                // Row 1 spans columns 1 to 3, under the title and across the switch and lock
                // columns. The negative top margin pulls it up toward the title.
                Grid.SetColumn(modeLayout, 1);
                Grid.SetColumnSpan(modeLayout, 3);
                Grid.SetRow(modeLayout, 1);
                modeLayout.HorizontalOptions = LayoutOptions.Start;
                // When IsModeVisible is false, the whole row, including its tap handling, is
                // hidden.
                modeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeVisible"));
                modeLayout.Margin = new Thickness(0.0, -5.0, 0.0, 5.0);
                TouchBehavior modeBehavior = new TouchBehavior();
                // This command binds relative to the item, not to root, so
                // LightsWidgetModeClickedCommand is looked up on the item. The item is also passed
                // as the parameter.
                modeBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetLightingGrid));
                modeBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding("LightsWidgetModeClickedCommand"));
                modeBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
                modeBehavior.PressedOpacity = 0.4;
                modeLayout.Behaviors.Add(modeBehavior);

                TintedImage expanderImage = new TintedImage();
                expanderImage.VerticalOptions = LayoutOptions.Center;
                expanderImage.HorizontalOptions = LayoutOptions.Center;
                expanderImage.Source = ImageSource.FromFile("ic_expander.png");
                expanderImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsModeChangeable"));
                expanderImage.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
                expanderImage.HeightRequest = 15.0;
                expanderImage.WidthRequest = 15.0;
                modeLayout.Children.Add(expanderImage);

                Label modeLabel = new Label();
                modeLabel.VerticalOptions = LayoutOptions.Center;
                modeLabel.HorizontalOptions = LayoutOptions.Start;
                modeLabel.SetBinding(Label.TextProperty, new Binding("Value.Mode"));
                // InputTransparent is bound to IsModeChangeable through the resource registered as
                // InvertBoolConverter. FindResource throws if that key is missing, so the resource
                // must exist for the template to load.
                modeLabel.SetBinding(VisualElement.InputTransparentProperty, new Binding("Value.IsModeChangeable", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                modeLabel.TextColor = secondaryTextColor;
                modeLabel.Padding = new Thickness(0.0);
                modeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                modeLabel.HeightRequest = 20.0;
                modeLayout.Children.Add(modeLabel);
                contentGrid.Children.Add(modeLayout);

                // Dim value with unit
                HorizontalStackLayout valueLayout = new HorizontalStackLayout();
                Grid.SetColumn(valueLayout, 1);
                Grid.SetColumnSpan(valueLayout, 3);
                Grid.SetRow(valueLayout, 2);
                valueLayout.HorizontalOptions = LayoutOptions.Start;
                valueLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsValueVisible"));
                valueLayout.InputTransparent = true;

                Label outOfBoundsLabel = new Label();
                Grid.SetColumn(outOfBoundsLabel, 0);
                outOfBoundsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.OutOfBounds"));
                outOfBoundsLabel.Text = "❗";
                outOfBoundsLabel.TextColor = Colors.Red;
                outOfBoundsLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                outOfBoundsLabel.FontAttributes = FontAttributes.Bold;
                valueLayout.Children.Add(outOfBoundsLabel);

                Label dimmedPercentLabel = new Label();
                Grid.SetColumn(dimmedPercentLabel, 1);
                dimmedPercentLabel.SetBinding(Label.TextProperty, new Binding("Value.DimmedPercent"));
                dimmedPercentLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                dimmedPercentLabel.FontAttributes = FontAttributes.Bold;
                dimmedPercentLabel.VerticalTextAlignment = TextAlignment.Center;
                dimmedPercentLabel.VerticalOptions = LayoutOptions.Fill;
                dimmedPercentLabel.LineBreakMode = LineBreakMode.TailTruncation;
                // Text color comes from Value.OutOfBounds through the OutOfBoundsToTextColor
                // resource. The marker label above is bound to the same flag.
                dimmedPercentLabel.SetBinding(Label.TextColorProperty, new Binding("Value.OutOfBounds", converter: (IValueConverter)FindResource("OutOfBoundsToTextColor")));
                valueLayout.Children.Add(dimmedPercentLabel);

                Label unitLabel = new Label();
                Grid.SetColumn(unitLabel, 2);
                unitLabel.SetBinding(Label.TextProperty, new Binding("Value.Unit"));
                unitLabel.VerticalTextAlignment = TextAlignment.Center;
                unitLabel.VerticalOptions = LayoutOptions.Fill;
                unitLabel.LineBreakMode = LineBreakMode.NoWrap;
                unitLabel.TextColor = secondaryTextColor;
                valueLayout.Children.Add(unitLabel);
                contentGrid.Children.Add(valueLayout);

                // Dimming slider
                Grid sliderGrid = new Grid();
                Grid.SetColumn(sliderGrid, 1);
                Grid.SetRow(sliderGrid, 3);
                Grid.SetColumnSpan(sliderGrid, 3);
                sliderGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsSliderVisible"));
                sliderGrid.Margin = new Thickness(0.0, 3.0, 0.0, 5.0);
                sliderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                sliderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                sliderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Border sliderValueBorder = new Border();
                Grid.SetColumn(sliderValueBorder, 1);
                // The bubble is shown only while Value.SliderEditing is true. Its top margin of
                // -20 lifts it above the slider track.
                sliderValueBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.SliderEditing"));
                sliderValueBorder.HorizontalOptions = LayoutOptions.Center;
                sliderValueBorder.VerticalOptions = LayoutOptions.Start;
                // The theme colors are reversed compared with the card, and the label inside swaps
                // white and black to match, so the text stays readable in either theme.
                sliderValueBorder.SetAppTheme<Brush>(Border.StrokeProperty, new SolidColorBrush(Color.FromArgb("#666666")), new SolidColorBrush(Color.FromArgb("#E5E9EC")));
                sliderValueBorder.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#666666"), Color.FromArgb("#E5E9EC"));
                sliderValueBorder.Margin = new Thickness(0.0, -20.0, 0.0, 0.0);
                sliderValueBorder.Padding = new Thickness(1.0);
                Label sliderValueLabel = new Label();
                // Bound to the same Value.DimmedPercent_SliderValue path as the slider's Value, so
                // the bubble shows the number the slider holds while it is being dragged.
                sliderValueLabel.SetBinding(Label.TextProperty, new Binding("Value.DimmedPercent_SliderValue"));
                sliderValueLabel.SetAppThemeColor(Label.TextColorProperty, Colors.White, Colors.Black);
                sliderValueBorder.Content = sliderValueLabel;
                sliderGrid.Children.Add(sliderValueBorder);

                Label minimumLabel = new Label();
                Grid.SetColumn(minimumLabel, 1);
                minimumLabel.SetBinding(Label.TextProperty, new Binding("Value.DataMinimum"));
                // Min and max sit at the bottom corners of the cell, start and end. The -5 bottom
                // margin pulls them below the track.
                minimumLabel.VerticalOptions = LayoutOptions.End;
                minimumLabel.HorizontalOptions = LayoutOptions.Start;
                minimumLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                minimumLabel.TextColor = secondaryTextColor;
                minimumLabel.Margin = new Thickness(0.0, 0.0, 0.0, -5.0);
                sliderGrid.Children.Add(minimumLabel);

                Label maximumLabel = new Label();
                Grid.SetColumn(maximumLabel, 1);
                maximumLabel.SetBinding(Label.TextProperty, new Binding("Value.DataMaximum"));
                maximumLabel.VerticalOptions = LayoutOptions.End;
                maximumLabel.HorizontalOptions = LayoutOptions.End;
                maximumLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                maximumLabel.TextColor = secondaryTextColor;
                maximumLabel.Margin = new Thickness(0.0, 0.0, 0.0, -5.0);
                sliderGrid.Children.Add(maximumLabel);

                Slider dimmingSlider = new Slider();
                Grid.SetColumn(dimmingSlider, 1);
                // The slider's range comes from the same Value.DataMinimum and Value.DataMaximum
                // paths as the labels. The fallback values apply when the binding path cannot be
                // resolved.
                dimmingSlider.SetBinding(Slider.MinimumProperty, new Binding("Value.DataMinimum") { FallbackValue = "-10000" });
                dimmingSlider.SetBinding(Slider.MaximumProperty, new Binding("Value.DataMaximum") { FallbackValue = "10000" });
                // Slider.Value binds two-way by default in MAUI, so moving the thumb writes back
                // to Value.DimmedPercent_SliderValue.
                dimmingSlider.SetBinding(Slider.ValueProperty, new Binding("Value.DimmedPercent_SliderValue"));
                // Uses ReadOnly on the item: when it is true, the slider ignores touch but still
                // shows the value.
                dimmingSlider.SetBinding(VisualElement.InputTransparentProperty, new Binding("ReadOnly"));
                // The filled part of the track is colored from Value.IsTurnedOn through the
                // Lighting_BoolToColorConverter resource, so it reflects the on/off state.
                dimmingSlider.SetBinding(Slider.MinimumTrackColorProperty, new Binding("Value.IsTurnedOn", converter: (IValueConverter)FindResource("Lighting_BoolToColorConverter")));
                dimmingSlider.ThumbColor = Colors.White;
                dimmingSlider.HorizontalOptions = LayoutOptions.Fill;
                dimmingSlider.VerticalOptions = LayoutOptions.Start;
                dimmingSlider.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);

                // DragStarted and DragCompleted are each forwarded to a command on the item, with
                // the item as the parameter. Together they mark the start and end of a drag.
                EventToCommandBehavior dragStartedBehavior = new EventToCommandBehavior();
                dragStartedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetLightingGrid));
                dragStartedBehavior.EventName = "DragStarted";
                dragStartedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("LightsWidgetSliderDragStartedCommand"));
                dragStartedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                dimmingSlider.Behaviors.Add(dragStartedBehavior);

                EventToCommandBehavior dragCompletedBehavior = new EventToCommandBehavior();
                dragCompletedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: widgetLightingGrid));
                dragCompletedBehavior.EventName = "DragCompleted";
                dragCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("LightsWidgetSliderDragCompleteCommand"));
                dragCompletedBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                dimmingSlider.Behaviors.Add(dragCompletedBehavior);

                sliderGrid.Children.Add(dimmingSlider);
                contentGrid.Children.Add(sliderGrid);
                // The tree is assembled from the inside out: content grid into the card border,
                // and card border into the named root.
                cardBorder.Content = contentGrid;
                widgetLightingGrid.Children.Add(cardBorder);
                return widgetLightingGrid;
            }

            /// <summary>
            /// Searches the local template scope first, then _scope62, _scope55, _scope18 and
            /// pageScope in that order, and returns the first non-null match. Null scopes are
            /// skipped by the null-conditional call. If no scope knows the name, it throws. For
            /// example, root is not registered in the local scope, so its lookup always moves on to
            /// the later scopes.
            /// </summary>
            private object FindByName(INameScope localScope, string name)
            {
                INameScope[] scopes = new INameScope[] { localScope, _scope62, _scope55, _scope18, pageScope };
                foreach (INameScope scope in scopes)
                {
                    object element = scope?.FindByName(name);
                    if (element != null)
                    {
                        return element;
                    }
                }
                // Throwing here stops template loading instead of creating a binding with a null
                // source.
                throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
            }

            /// <summary>
            /// Looks up a resource key the way a static resource lookup would: parentValues are
            /// walked in order, and the first VisualElement whose Resources contain the key wins.
            /// Entries that are not VisualElements are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }
                // Application-level resources are checked only after every parent has been tried,
                // so a key defined on a parent takes precedence over the same key in the
                // application.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                // A missing key is an error at template load time, not a silently null converter.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
