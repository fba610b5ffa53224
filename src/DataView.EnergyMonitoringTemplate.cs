/*
 * Builds, in code, the visual tree for one energy-monitoring card in the data view and returns it
 * as the root of a data template. LoadDataTemplate first resolves a number-formatting converter,
 * then lays out a bordered grid of rows. The rows hold an icon, a title with a lock marker, a
 * status line, three per-phase gauge columns, a power-quality line and an energy/power summary.
 * The static helpers build the repeated pieces, such as phase gauges, value/unit pairs and
 * localized captions. Every binding path is relative to the item the template is applied to:
 * DisplayName and ShowReadOnly on the item itself, and all measurements under its Value property.
 */
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Helpers.Extensions;

namespace TcIoTCommunicator
{
    public partial class DataView : ContentPage
    {
        private sealed partial class EnergyMonitoringWidgetTemplateLoader
        {
            /// <summary>
            /// Shared grey used for secondary text such as the status line and the per-phase
            /// amperage and voltage readings.
            /// </summary>
            private static readonly Color SecondaryTextColor = Color.FromArgb("#AEB3B8");

            /// <summary>
            /// Returns a fresh view tree on each call, so every templated item gets its own
            /// controls; the converter is looked up once per call and shared by all numeric phase
            /// readings built here.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // May be null if the key is not found; the bindings below then pass the raw value
                // through with no conversion.
                IValueConverter digitConverter = FindConverter("DoubleIs3DigitMaxConverter");

                var border = new Border
                {
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5d, 5d, 5d, 5d) },
                    Margin = new Thickness(10d, 5d, 10d, 5d),
                    Padding = new Thickness(10d)
                };
                // SetAppTheme takes the light-theme value first and the dark-theme value second,
                // so the card's stroke and background switch with the system theme.
                border.SetAppTheme<Brush>(Border.StrokeProperty,
                    new SolidColorBrush(Color.FromArgb("#AEB3B8")),
                    new SolidColorBrush(Color.FromArgb("#666666")));
                border.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                    Color.FromArgb("#E5E9EC"),
                    Color.FromArgb("#333333"));

                // Two columns: a fixed 40-unit column matching the icon size, and a star column
                // taking the remaining width. All six rows are Auto-sized, so each takes the
                // height of its content.
                var content = new Grid
                {
                    RowSpacing = 3d,
                    ColumnSpacing = 5d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(new GridLength(40d)),
                        new ColumnDefinition(GridLength.Star)
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    }
                };

                // The icon sits in column 0 and spans rows 0 to 3, so it stays beside the title
                // and status while the text rows stack in column 1.
                var icon = new TintedImage
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 40d,
                    WidthRequest = 40d
                };
                Grid.SetColumn(icon, 0);
                Grid.SetRow(icon, 0);
                Grid.SetRowSpan(icon, 4);
                icon.SetBinding(Image.SourceProperty, new Binding("Value.IconSource"));
                // Tint is black in the light theme and white in the dark theme, so the icon
                // contrasts with the themed background set on the border.
                icon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
                content.Children.Add(icon);

                // Inner title grid: the name takes the star column and the lock marker the Auto
                // column, so a long name truncates instead of pushing the marker out of view.
                var titleGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    RowSpacing = 0d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };
                Grid.SetColumn(titleGrid, 1);
                Grid.SetRow(titleGrid, 0);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName"));
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                titleGrid.Children.Add(nameLabel);

                // Lock marker is shown or hidden by the item's ShowReadOnly value, not by any
                // state held in this class.
                var readOnlyLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Text = "🔒",
                    LineBreakMode = LineBreakMode.NoWrap
                };
                Grid.SetColumn(readOnlyLabel, 1);
                readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowReadOnly"));
                readOnlyLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                titleGrid.Children.Add(readOnlyLabel);

                content.Children.Add(titleGrid);

                var statusLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = SecondaryTextColor,
                    Padding = new Thickness(0d)
                };
                Grid.SetColumn(statusLabel, 1);
                Grid.SetRow(statusLabel, 1);
                statusLabel.SetBinding(Label.TextProperty, new Binding("Value.Status"));
                content.Children.Add(statusLabel);

                // Three equal star columns, one per phase. The grid spans both columns of the
                // card, so the gauges use the card's full width.
                var phasesGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    RowSpacing = 0d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star)
                    }
                };
                Grid.SetColumnSpan(phasesGrid, 2);
                Grid.SetRow(phasesGrid, 3);

                // Only the first phase gets the invisible placeholder row. All three phase grids
                // share this grid's single row, so that row's height follows the tallest phase
                // grid.
                Grid firstPhase = CreatePhaseGrid(0, "Value.FirstPhaseSeries", digitConverter, true);
                Grid.SetColumn(firstPhase, 0);
                phasesGrid.Children.Add(firstPhase);

                // Phases 2 and 3 have visibility bindings and can be hidden per item; phase 1 has
                // no such binding and stays visible.
                Grid secondPhase = CreatePhaseGrid(1, "Value.SecondPhaseSeries", digitConverter, false);
                Grid.SetColumn(secondPhase, 1);
                secondPhase.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsPhase2Visible"));
                phasesGrid.Children.Add(secondPhase);

                Grid thirdPhase = CreatePhaseGrid(2, "Value.ThirdPhaseSeries", digitConverter, false);
                Grid.SetColumn(thirdPhase, 2);
                thirdPhase.SetBinding(VisualElement.IsVisibleProperty, new Binding("Value.IsPhase3Visible"));
                phasesGrid.Children.Add(thirdPhase);

                content.Children.Add(phasesGrid);

                // Row 4 holds the localized power-quality caption followed by the bound quality
                // factor, centered across the card.
                var qualityGrid = new Grid();
                Grid.SetColumnSpan(qualityGrid, 2);
                Grid.SetRow(qualityGrid, 4);

                var qualityStack = new HorizontalStackLayout
                {
                    Spacing = 3d,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(qualityStack, 0);
                qualityStack.Children.Add(CreateTranslatedLabel("LOCEnergyWidgetPowerQuality"));
                qualityStack.Children.Add(CreateBoundLabel("Value.PowerQualityFactor", null));
                qualityGrid.Children.Add(qualityStack);

                content.Children.Add(qualityGrid);

                // Energy on the left and current power on the right, with a "|" separator in the
                // Auto middle column. The left stack is end-aligned and the right one
                // start-aligned, so both sit against the separator.
                var energyGrid = new Grid
                {
                    ColumnSpacing = 6d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    }
                };
                Grid.SetColumnSpan(energyGrid, 2);
                Grid.SetRow(energyGrid, 5);

                var energyStack = new HorizontalStackLayout
                {
                    Spacing = 3d,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(energyStack, 0);
                energyStack.Children.Add(CreateTranslatedLabel("LOCEnergyWidgetEnergy"));
                energyStack.Children.Add(CreateBoundLabel("Value.Energy", null));
                energyStack.Children.Add(CreateBoundLabel("Value.EnergyUnit", null));
                energyGrid.Children.Add(energyStack);

                var separator = new Label { Text = "|" };
                Grid.SetColumn(separator, 1);
                energyGrid.Children.Add(separator);

                var powerStack = new HorizontalStackLayout
                {
                    Spacing = 3d,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(powerStack, 2);
                powerStack.Children.Add(CreateTranslatedLabel("LOCChargingWidgetCurrentEnergy"));
                powerStack.Children.Add(CreateBoundLabel("Value.CurrentPower", null));
                powerStack.Children.Add(CreateBoundLabel("Value.PowerUnit", null));
                energyGrid.Children.Add(powerStack);

                content.Children.Add(energyGrid);

                border.Content = content;

                // The border is wrapped in a plain Grid, and that grid is what the template
                // receives as its root view.
                var root = new Grid();
                root.Children.Add(border);
                return root;
            }

            /// <summary>
            /// Builds one phase column: a gauge chart spanning all four star rows, with the power
            /// reading in row 0, amperage in row 1, voltage in row 2 and, optionally, a placeholder
            /// in row 3. The phase argument is the index into the item's three-phase collections;
            /// for example, phase 1 binds "Value.ThreePhaseVoltage[1]".
            /// </summary>
            private static Grid CreatePhaseGrid(int phase, string seriesPath, IValueConverter converter, bool withPlaceholder)
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star)
                    }
                };

                var chart = new PieChart();
                Grid.SetRowSpan(chart, 4);
                chart.SetBinding(PieChart.SeriesProperty, new Binding(seriesPath));
                // A start rotation of -215 degrees with a 250-degree sweep leaves a 110-degree gap,
                // centred at the bottom when angles run clockwise from the right, which gives the
                // open half-circle gauge shape.
                chart.SetValue(PieChart.InitialRotationProperty, -215d);
                chart.SetValue(PieChart.MaxAngleProperty, 250d);
                // A negative margin lets the chart draw 14 units past the grid cell on every side,
                // so the gauge appears larger than the cell and sits behind the text rows.
                chart.Margin = new Thickness(-14d);
                chart.SetValue(PieChart.MinValueProperty, 0d);
                // Gauge range runs from a fixed 0 up to this phase's bound maximum power, so the
                // series value is drawn as a fraction of that maximum.
                chart.SetBinding(PieChart.MaxValueProperty, new Binding($"Value.ThreePhaseMaxPower[{phase}]"));
                grid.Children.Add(chart);

                var powerStack = new HorizontalStackLayout
                {
                    Spacing = 1d,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(powerStack, 0);
                // Only the numeric reading goes through the converter; the unit label beside it is
                // bound without conversion.
                powerStack.Children.Add(CreateValueLabel($"Value.ThreePhaseCurrentPower[{phase}]", converter, NamedSize.Small, null));
                powerStack.Children.Add(CreateValueLabel($"Value.ThreePhasePowerUnits[{phase}]", null, NamedSize.Small, null));
                grid.Children.Add(powerStack);

                grid.Children.Add(CreateMeasurementStack(1, $"Value.ThreePhaseAmperage[{phase}]", $"Value.ThreePhaseAmperageUnits[{phase}]", converter));
                grid.Children.Add(CreateMeasurementStack(2, $"Value.ThreePhaseVoltage[{phase}]", $"Value.ThreePhaseVoltageUnits[{phase}]", converter));

                if (withPlaceholder)
                {
                    // Opacity 0 hides the text but keeps it in layout, so row 3 still reserves one
                    // line of height below the voltage reading.
                    var placeholder = new Label
                    {
                        Text = "Placeholder",
                        Opacity = 0d
                    };
                    Grid.SetRow(placeholder, 3);
                    grid.Children.Add(placeholder);
                }

                return grid;
            }

            /// <summary>
            /// Puts a value label and its unit label side by side in the given row, both in micro
            /// size and the secondary color. The 2-unit top padding separates the pair from the row
            /// above.
            /// </summary>
            private static HorizontalStackLayout CreateMeasurementStack(int row, string valuePath, string unitPath, IValueConverter converter)
            {
                var stack = new HorizontalStackLayout
                {
                    Spacing = 1d,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0d, 2d, 0d, 0d)
                };
                Grid.SetRow(stack, row);
                stack.Children.Add(CreateValueLabel(valuePath, converter, NamedSize.Micro, SecondaryTextColor));
                stack.Children.Add(CreateValueLabel(unitPath, null, NamedSize.Micro, SecondaryTextColor));
                return stack;
            }

            /// <summary>
            /// A null textColor leaves the label's default color, which is how the power reading in
            /// CreatePhaseGrid keeps the normal text color while measurements turn grey.
            /// </summary>
            private static Label CreateValueLabel(string path, IValueConverter converter, NamedSize size, Color textColor)
            {
                Label label = CreateBoundLabel(path, converter);
                if (textColor != null)
                {
                    label.TextColor = textColor;
                }
                label.FontSize = Device.GetNamedSize(size, typeof(Label));
                return label;
            }

            private static Label CreateBoundLabel(string path, IValueConverter converter)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
                return label;
            }

            /// <summary>
            /// The caption is resolved once through TranslationExtension with no service provider
            /// and stored as a fixed value, not bound. The label therefore shows whatever text
            /// ProvideValue returns when the template is built.
            /// </summary>
            private static Label CreateTranslatedLabel(string key)
            {
                var label = new Label();
                object text = new TranslationExtension { Text = key }.ProvideValue(null);
                label.SetValue(Label.TextProperty, text);
                return label;
            }

            /// <summary>
            /// Searches parentValues in order, then the application resources, and returns the
            /// first match for the key. If the first match found is not an IValueConverter, the as
            /// cast returns null and the search stops there without trying later sources.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out object value))
                        {
                            return value as IValueConverter;
                        }
                    }
                }

                // Reached only when no parent element holds the key; returns null when there is no
                // current application or the key is absent there too.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue as IValueConverter;
                }

                return null;
            }
        }
    }
}
