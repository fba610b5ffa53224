/*
 * Builds the charging-station card for a data template entirely in code. LoadDataTemplate nests
 * grids, pie charts and labels. Small helpers set grid placement, bindings, light and dark values,
 * translated text and tap commands, and each helper returns the object it was given so the calls
 * can be nested inside one initializer. Every binding path is resolved against the binding context
 * the card receives, so that object must expose DisplayName, ShowReadOnly and the Value.* members
 * used below. Converters are read from the application resources while the tree is built, so those
 * resources must be loaded before LoadDataTemplate is called.
 */
using CommunityToolkit.Maui.Behaviors;
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers.Extensions;

namespace TcIoTCommunicator;

public partial class DataView : ContentPage
{
	private sealed partial class ChargingStationWidgetTemplateLoader
	{
		/// <summary>
		/// This builds the station card in code. The layout is a 40-unit icon column next to a star
		/// column, with seven auto rows. Rows 0–2 hold the name, read-only mark and status. Row 3
		/// holds the three phase gauges, row 4 time and battery, row 5 energy and power, and row 6
		/// the action labels. Each gauge is a partial pie. MaxAngle 250 with rotation −215 leaves a
		/// gap at the bottom, and MaxValue is bound to that phase's maximum power so the arc shows
		/// the share of the limit. The negative margin of −14 enlarges the pie under the three
		/// value lines stacked on top of it. Only the first phase has a transparent fourth-row
		/// label. It fills the last star row so the first column keeps its height when phases 2 and
		/// 3 are hidden.
		/// </summary>
		internal object LoadDataTemplate()
		{
			// The root grid is created before the card tree because the three CommandBehavior
			// calls inside the initializer need a reference to it. They read its BindingContext,
			// so this grid must be the object that receives the item's context.
			var widgetChargingStationGrid = new Grid { StyleId = "widgetChargingStationGrid" };

			// The Border is wrapped twice. The inner Themed call sets the stroke brush and the
			// outer call sets the background colour. Each call returns the same Border, so the
			// order only decides which property is registered first and does not change the
			// result.
			widgetChargingStationGrid.Children.Add(Themed(Themed(new Border
			{
				StrokeShape = new RoundRectangle
				{
					CornerRadius = 5
				},
				Margin = new Thickness(10, 5, 10, 5),
				Padding = new Thickness(10),
				Content = new Grid
				{
					RowSpacing = 3,
					ColumnSpacing = 5,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = 40 },
						new ColumnDefinition { Width = GridLength.Star }
					},
					Children =
					{
						At(Themed(Bound(new Helpers.TintedImage
						{
							VerticalOptions = LayoutOptions.Start,
							HorizontalOptions = LayoutOptions.Center,
							HeightRequest = 40,
							WidthRequest = 40
						}, Image.SourceProperty, "Value.IconSource"), Helpers.TintedImage.TintColorProperty, Colors.Black, Colors.White), column: 0, row: 0, rowSpan: 4),
						At(new Grid
						{
							VerticalOptions = LayoutOptions.Start,
							RowSpacing = 0,
							ColumnDefinitions =
							{
								new ColumnDefinition {Width = GridLength.Star },
								new ColumnDefinition {Width = GridLength.Auto }
							},
							Children =
							{
								At(Bound(new Label
								{
									VerticalOptions = LayoutOptions.Start,
									FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
									FontAttributes = FontAttributes.Bold,
									LineBreakMode = LineBreakMode.TailTruncation
								}, Label.TextProperty, "DisplayName"), column: 0),
								At(Bound(new Label
								{
									VerticalOptions = LayoutOptions.Center,
									Text = "🔒",
									LineBreakMode = LineBreakMode.NoWrap,
									FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label))
								}, VisualElement.IsVisibleProperty, "ShowReadOnly"), column: 1)
							}
						}, column: 1, row: 0),
						At(Bound(new Label
						{
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Start,
							TextColor = Color.FromRgb (174, 179, 184),
							Padding = new Thickness (0),
						}, Label.TextProperty, "Value.Status"), column: 1, row: 1),
						At(new Grid
						{
							VerticalOptions = LayoutOptions.Start,
							RowSpacing = 0,
							ColumnDefinitions =
							{
								new ColumnDefinition {Width = GridLength.Star },
								new ColumnDefinition {Width = GridLength.Star},
								new ColumnDefinition {Width = GridLength.Star},
							},
							Children =
							{
								At(new Grid
								{
									RowDefinitions = { new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star) },
									Children =
									{
										At(Bound(Bound(new PieChart
										{
											InitialRotation = -215,
											MaxAngle = 250,
											Margin = new Thickness (-14),
											MinValue = 0
										}, PieChart.SeriesProperty, "Value.FirstPhaseSeries"), PieChart.MaxValueProperty, "Value.ThreePhaseMaxPower[0]"), column: 0, row: 0, rowSpan: 4),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Children =
											{
												Bound(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseCurrentPower[0]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, "LOCChargingWidgetCurrentEnergyUnit")
											}
										}, column: 0, row: 0),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseAmperage[0]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetAmperageUnit")
											}
										}, column: 0, row: 1),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseVoltage[0]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetVoltageUnit")
											}
										}, column: 0, row: 2),
										At(new Label
										{
											Text = "Placeholder",
											Opacity = 0
										}, column: 0, row: 3)
									}
								}, column: 0),
								At(Bound(new Grid
								{
									RowDefinitions = { new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star) },
									Children =
									{
										At(Bound(Bound(new PieChart
										{
											InitialRotation = -215,
											MaxAngle = 250,
											Margin = new Thickness (-14),
											MinValue = 0
										}, PieChart.SeriesProperty, "Value.SecondPhaseSeries"), PieChart.MaxValueProperty, "Value.ThreePhaseMaxPower[1]"), column: 0, row: 0, rowSpan: 4),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Children =
											{
												Bound(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseCurrentPower[1]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, "LOCChargingWidgetCurrentEnergyUnit")
											}
										}, column: 0, row: 0),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseAmperage[1]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetAmperageUnit")
											}
										}, column: 0, row: 1),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseVoltage[1]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetVoltageUnit")
											}
										}, column: 0, row: 2)
									}
								}, VisualElement.IsVisibleProperty, "Value.IsPhase2Visible"), column: 1),
								At(Bound(new Grid
								{
									RowDefinitions = { new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star), new RowDefinition (GridLength.Star) },
									Children =
									{
										At(Bound(Bound(new PieChart
										{
											InitialRotation = -215,
											MaxAngle = 250,
											Margin = new Thickness (-14),
											MinValue = 0
										}, PieChart.SeriesProperty, "Value.ThirdPhaseSeries"), PieChart.MaxValueProperty, "Value.ThreePhaseMaxPower[2]"), column: 0, row: 0, rowSpan: 4),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Children =
											{
												Bound(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseCurrentPower[2]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
												}, "LOCChargingWidgetCurrentEnergyUnit")
											}
										}, column: 0, row: 0),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseAmperage[2]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetAmperageUnit")
											}
										}, column: 0, row: 1),
										At(new HorizontalStackLayout
										{
											Spacing = 1,
											HorizontalOptions = LayoutOptions.Center,
											Padding = new Thickness (0, 2, 0, 0),
											Children =
											{
												Bound(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, Label.TextProperty, "Value.ThreePhaseVoltage[2]", Converter("DoubleTo3DigitMaxConverter")),
												Translated(new Label
												{
													TextColor = Color.FromRgb (174, 179, 184),
													FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label))
												}, "LOCChargingWidgetVoltageUnit")
											}
										}, column: 0, row: 2)
									}
								}, VisualElement.IsVisibleProperty, "Value.IsPhase3Visible"), column: 2)
							}
						}, column: 0, row: 3, columnSpan: 2),
						At(new Grid
						{
							ColumnDefinitions =
							{
								new ColumnDefinition {Width = GridLength.Star},
								new ColumnDefinition {Width = GridLength.Auto},
								new ColumnDefinition {Width = GridLength.Star}
							},
							ColumnSpacing = 6,
							Children =
							{
								At(new HorizontalStackLayout
								{
									Spacing = 3,
									HorizontalOptions = LayoutOptions.End,
									Children =
									{
										Translated(new Label(), "LOCChargingWidgetChargingTime"),
										Bound(new Label(), Label.TextProperty, "Value.ChargingTime", Converter("IntToTimespanConverter"))
									}
								}, column: 0),
								At(new Label
								{
									Text = "|"
								}, column: 1),
								At(new HorizontalStackLayout
								{
									Spacing = 3,
									HorizontalOptions = LayoutOptions.Start,
									Children =
									{
										Translated(new Label(), "LOCChargingWidgetBatteryLevel"),
										Bound(new Label(), Label.TextProperty, "Value.BatteryLevel"),
										Translated(new Label(), "LOCChargingWidgetBatteryLevelUnit")
									}
								}, column: 2)
							}
						}, column: 0, row: 4, columnSpan: 2),
						At(new Grid
						{
							ColumnDefinitions =
							{
								new ColumnDefinition {Width = GridLength.Star},
								new ColumnDefinition {Width = GridLength.Auto},
								new ColumnDefinition {Width = GridLength.Star}
							},
							ColumnSpacing = 6,
							Children =
							{
								At(new HorizontalStackLayout
								{
									Spacing = 3,
									HorizontalOptions = LayoutOptions.End,
									Children =
									{
										Translated(new Label(), "LOCChargingWidgetChargingEnergy"),
										Bound(new Label(), Label.TextProperty, "Value.ChargingEnergy"),
										Translated(new Label(), "LOCChargingWidgetKiloWattHourUnit")
									}
								}, column: 0),
								At(new Label
								{
									Text = "|"
								}, column: 1),
								At(new HorizontalStackLayout
								{
									Spacing = 3,
									HorizontalOptions = LayoutOptions.Start,
									Children =
									{
										Translated(new Label(), "LOCChargingWidgetCurrentEnergy"),
										Bound(new Label(), Label.TextProperty, "Value.CurrentPower"),
										Translated(new Label(), "LOCChargingWidgetCurrentEnergyUnit")
									}
								}, column: 2)
							}
						}, column: 0, row: 5, columnSpan: 2),
						At(new FlexLayout
						{
							JustifyContent = Microsoft.Maui.Layouts.FlexJustify.SpaceEvenly,
							Children =
							{
								At(Themed(Translated(new Label
								{
									FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
									Padding = 5,
									Behaviors =
									{
										CommandBehavior(widgetChargingStationGrid, "ChargingStationWidgetStartCommand")
									}
								}, "LOCChargingWidgetStart"), Label.TextColorProperty, Color.FromArgb ("#007aff"), Color.FromArgb ("#0a84ff")), column: 0),
								At(Themed(Translated(new Label
								{
									FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
									Padding = 5,
									Behaviors =
									{
										CommandBehavior(widgetChargingStationGrid, "ChargingStationWidgetStopCommand")
									}
								}, "LOCChargingWidgetStop"), Label.TextColorProperty, Color.FromArgb ("#007aff"), Color.FromArgb ("#0a84ff")), column: 1),
								At(Bound(Themed(Translated(new Label
								{
									FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
									Padding = 5,
									Behaviors =
									{
										CommandBehavior(widgetChargingStationGrid, "ChargingStationWidgetReserveCommand")
									}
								}, "LOCChargingWidgetReserve"), Label.TextColorProperty, Color.FromArgb ("#007aff"), Color.FromArgb ("#0a84ff")), VisualElement.IsVisibleProperty, "Value.IsReserveButtonVisible"), column: 2)
							}
						}, column: 0, row: 6, columnSpan: 2)
					}
				}
			}, Border.StrokeProperty, new SolidColorBrush(Color.FromArgb("#AEB3B8")), new SolidColorBrush(Color.FromArgb("#666666"))), VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333")));

			// This returns the same grid that the command behaviors use as their context source.
			// Returning another element, or wrapping this grid in a new root, would not change
			// what those behaviors read, because they stay bound to this grid's BindingContext.
			return widgetChargingStationGrid;
		}

		/// <summary>
		/// Places a view inside a parent Grid and returns it, so placement can be written inline
		/// around any element.
		/// </summary>
		private static T At<T>(T view, int column = 0, int row = 0, int columnSpan = 1, int rowSpan = 1) where T : BindableObject
		{
			// All four attached values are set on each call, so the span defaults of 1 are written
			// explicitly, not left unset. For example, At(label, column: 1, row: 1) puts the label
			// in the second column and second row with a span of one cell each way.
			Grid.SetColumn(view, column);
			Grid.SetRow(view, row);
			Grid.SetColumnSpan(view, columnSpan);
			// A rowSpan larger than the parent's row count is clamped by the Grid. In the phase
			// grids, a rowSpan of 4 lets the pie cover all four star rows, so the value lines sit
			// on top of it.
			Grid.SetRowSpan(view, rowSpan);
			// The view is returned unchanged so the result can go straight into a Children
			// collection or into another helper.
			return view;
		}

		/// <summary>
		/// Attaches a one-property binding whose source is the element's inherited binding context
		/// and returns the element.
		/// </summary>
		private static T Bound<T>(T target, BindableProperty property, string path, IValueConverter converter = null) where T : BindableObject
		{
			// Without an explicit source, the path is resolved against the BindingContext that
			// flows down from the card root. Indexed paths such as Value.ThreePhaseMaxPower[0]
			// read one element of a collection. Phase 1 uses index 0, phase 2 index 1 and phase 3
			// index 2, so each gauge needs that collection to hold at least three entries. When
			// converter is null, the raw value goes to the property with the binding engine's
			// default conversion.
			target.SetBinding(property, new Binding(path, converter: converter));
			// Returning the target lets two Bound calls stack on one chart, one for Series and one
			// for MaxValue.
			return target;
		}

		/// <summary>
		/// Gives one property separate values for the light and dark app themes. The value switches
		/// when the theme changes at run time, not only when the card is built.
		/// </summary>
		private static T Themed<T, TValue>(T target, BindableProperty property, TValue light, TValue dark) where T : BindableObject
		{
			// Both values must suit the property's type. Brushes are passed for
			// Border.StrokeProperty and Colors for BackgroundColorProperty and TextColorProperty,
			// which is why the method is generic in TValue.
			target.SetAppTheme(property, light, dark);
			// The target is returned so Themed can wrap Bound or Translated, as on the tinted
			// image and the action labels.
			return target;
		}

		/// <summary>
		/// Sets a label's text from a translation key by calling the markup extension in code, the
		/// way XAML would.
		/// </summary>
		private static Label Translated(Label label, string key)
		{
			// ProvideValue receives a null service provider, so TranslationExtension must produce
			// its value without one. The result is written with SetValue, not bound. Any update
			// after construction therefore depends on what the extension returns.
			label.SetValue(Label.TextProperty, new TranslationExtension { Text = key }.ProvideValue(null));
			// The label is returned so Translated can sit inside Themed or directly in a stack's
			// Children.
			return label;
		}

		/// <summary>
		/// Looks up a shared converter by resource key each time a binding needs one.
		/// </summary>
		private static IValueConverter Converter(string key)
		{
			// The ResourceDictionary indexer throws KeyNotFoundException when the key is missing.
			// The cast throws InvalidCastException when the resource is not an IValueConverter.
			// Both errors surface while the template is being built, not when the value is
			// displayed.
			return (IValueConverter)Application.Current.Resources[key];
		}

		/// <summary>
		/// Builds the tap behavior for an action label. The command and its parameter are taken
		/// from the card root's binding context, not from the label.
		/// </summary>
		private static TouchBehavior CommandBehavior(Grid source, string commandPath)
		{
			// PressedOpacity 0.4 dims the label to 40% opacity while it is held down. This is the
			// only pressed-state feedback the action labels have.
			var behavior = new TouchBehavior
			{
				PressedOpacity = 0.4
			};
			// The behavior is tied to the root grid's BindingContext through a binding with an
			// explicit source. It follows the grid if the template's context is replaced later,
			// for example when the card is reused for another item. A single copy of the value at
			// build time would not follow that change.
			behavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: source));
			// commandPath is resolved against that shared context. The command is therefore looked
			// up on whatever object the card is bound to, under names such as
			// ChargingStationWidgetStartCommand. If the path is missing, the binding yields no
			// command and the tap does nothing.
			behavior.SetBinding(TouchBehavior.CommandProperty, new Binding(commandPath));
			// The path "." passes the whole binding context as the command parameter, so one
			// command on that object can act on the card that was tapped.
			behavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
			// A new behavior is created for each label because a behavior instance is attached to
			// one element. The three action labels each call this method separately.
			return behavior;
		}
	}
}
