/*
 * Builds, in code, the visual template for a blinds item in a data list: a themed rounded card
 * with an icon, a bold name with a lock marker, up and down buttons and a progress bar. Each
 * visual binds by path to the item's binding context, so any item exposing DisplayName,
 * ShowReadOnly and a Value with IconSource, Progress and IsPositionSliderVisible can use it.
 * CreateSimpleBlindsButtonsTemplate assembles the layout and calls CreateBlindsButton twice,
 * passing the buttons grid so each button's touch behavior can read that grid's binding context.
 */
using System;
using System.Collections.Concurrent;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using TcIoTCommunicator.Models;

using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Maui.Graphics;
using MQTTnet.Exceptions;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Helpers.ValueConverter;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Devices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using CommunityToolkit.Maui.Behaviors;
using TcIoTCommunicator.Helpers.Extensions;

namespace TcIoTCommunicator;

public partial class DataView : ContentPage
{
	/// <summary>
	/// Returns a new element tree on each call, with the themed card as the only child of the outer
	/// grid.
	/// </summary>
	internal static Grid CreateSimpleBlindsButtonsTemplate()
	{
		var rootGrid = new Grid();

		Border border = new Border { StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(5, 5, 5, 5) }, Margin = new Thickness(10, 5, 10, 5), Padding = new Thickness(10) };
		// SetAppTheme takes the light-theme value first and the dark-theme value second, so stroke
		// and background follow the system theme.
		border.SetAppTheme<Brush>(Border.StrokeProperty, new SolidColorBrush(Color.FromArgb("#AEB3B8")), new SolidColorBrush(Color.FromArgb("#666666")));
		border.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));

		// Column 0 is a fixed 40-unit icon column; column 1 stacks the title row, the button row
		// and the progress row, each sized to its content.
		var grid = new Grid() { RowSpacing = 0, ColumnSpacing = 5 };

		grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 40 });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

		TintedImage img = new TintedImage();
		Grid.SetColumn(img, 0);
		Grid.SetRow(img, 0);
		// Spanning all three rows keeps the icon beside the whole stack, pinned to the top by its
		// Start alignment.
		Grid.SetRowSpan(img, 3);
		img.VerticalOptions = LayoutOptions.Start;
		img.HorizontalOptions = LayoutOptions.Center;
		img.SetBinding(Image.SourceProperty, "Value.IconSource");
		img.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
		img.HeightRequest = 40;
		img.WidthRequest = 40;

		grid.Children.Add(img);

		Grid labelgrid = new();
		Grid.SetColumn(labelgrid, 1);
		Grid.SetRow(labelgrid, 0);
		labelgrid.VerticalOptions = LayoutOptions.Start;
		labelgrid.RowSpacing = 0;

		// The star column lets the name take the remaining width and truncate at its tail, while
		// the auto column keeps the lock glyph at its natural size on the right.
		labelgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		labelgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		var label = new Label()
		{
			VerticalOptions = LayoutOptions.Start,
			FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
			FontAttributes = FontAttributes.Bold,
			LineBreakMode = LineBreakMode.TailTruncation,
			Margin = new Thickness(0, 0, 0, 5),
		};
		Grid.SetColumn(label, 0);
		label.SetBinding(Label.TextProperty, "DisplayName");

		labelgrid.Children.Add(label);

		var readOnlyLabel = new Label()
		{
			VerticalOptions = LayoutOptions.Center,
			Text = "🔒",
			LineBreakMode = LineBreakMode.NoWrap,
			FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
		};
		Grid.SetColumn(readOnlyLabel, 1);
		readOnlyLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowReadOnly");

		labelgrid.Children.Add(readOnlyLabel);

		grid.Children.Add(labelgrid);

		// Two star columns split the width equally between the up and down buttons.
		var buttonsGrid = new Grid() { StyleId = "SimpleBlindsButtonsGrid", ColumnSpacing = 5, ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)) };
		Grid.SetColumn(buttonsGrid, 1);
		Grid.SetRow(buttonsGrid, 1);

		// The buttons grid is passed before it is placed in the card; the bindings made from it
		// resolve once it inherits the item's context.
		Border buttonUpBorder = CreateBlindsButton("LOCDataListWidgetUpwards", "BlindsWidgetPositionUpClickedCommand", buttonsGrid);
		Grid.SetColumn(buttonUpBorder, 0);
		buttonsGrid.Children.Add(buttonUpBorder);

		Border buttonDownBorder = CreateBlindsButton("LOCDataListWidgetDownwards", "BlindsWidgetPositionDownClickedCommand", buttonsGrid);
		Grid.SetColumn(buttonDownBorder, 1);
		buttonsGrid.Children.Add(buttonDownBorder);

		grid.Children.Add(buttonsGrid);

		var progressBar = new ProgressBar() { Margin = new Thickness(0, 5, 0, 0) };
		Grid.SetColumn(progressBar, 1);
		Grid.SetRow(progressBar, 2);
		progressBar.SetBinding(ProgressBar.ProgressProperty, "Value.Progress");
		// Visibility follows the item's position-slider flag, so the bar is hidden whenever that
		// flag is false.
		progressBar.SetBinding(VisualElement.IsVisibleProperty, "Value.IsPositionSliderVisible");

		grid.Children.Add(progressBar);

		border.Content = grid;
		rootGrid.Children.Add(border);

		return rootGrid;
	}

	/// <summary>
	/// Builds one button as a grey label with white text inside a rounded frame with a transparent
	/// stroke; taps are handled by a TouchBehavior rather than a Button control.
	/// </summary>
	private static Border CreateBlindsButton(string translationKey, string commandPath, Grid referenceGrid)
	{
		Border buttonBorder = new Border { StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(5, 5, 5, 5) }, Stroke = Microsoft.Maui.Controls.Brush.Transparent };

		Label buttonLabel = new Label();
		// The translation key is resolved once, here, by calling ProvideValue directly with a null
		// service provider instead of going through XAML.
		buttonLabel.SetValue(Label.TextProperty, new TranslationExtension { Text = translationKey }.ProvideValue(null));
		buttonLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		buttonLabel.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.4f, 0.4f, 0.4f, 1.0f);
		buttonLabel.TextColor = Microsoft.Maui.Graphics.Colors.White;
		buttonLabel.Padding = new Thickness(5, 10);

		var buttonBehavior = new TouchBehavior();
		// Behaviors do not take on the binding context of the element they are attached to, so the
		// context is bound explicitly to the reference grid's, which is the list item.
		buttonBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: referenceGrid));
		// The command path, such as BlindsWidgetPositionUpClickedCommand, is looked up on that
		// item, and the "." binding passes the item itself as the command parameter.
		buttonBehavior.SetBinding(TouchBehavior.CommandProperty, new Binding(commandPath));
		buttonBehavior.SetBinding(TouchBehavior.CommandParameterProperty, new Binding("."));
		// The button drops to 40% opacity while pressed.
		buttonBehavior.PressedOpacity = 0.4;

		buttonLabel.Behaviors.Add(buttonBehavior);

		buttonBorder.Content = buttonLabel;

		return buttonBorder;
	}
}
