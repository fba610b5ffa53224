namespace TcIoTCommunicator;

using CommunityToolkit.Maui.Behaviors;
using Helpers.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

public partial class DataView : ContentPage
{
	/// <summary>
	/// Builds the page in code. The page's name scope holds "root" (the widget templates bind the
	/// tap command to root's BindingContext), and the template selector picks one template per
	/// DataModel by ValueType, then WidgetType.
	/// </summary>
	private void InitializeComponent() {
		INameScope pageScope = new NameScope();
		NameScope.SetNameScope(this, pageScope);
		pageScope.RegisterName("root", this);
		var parentValues = new object[] { this };

		var valueTemplate = new DataTemplate();
		valueTemplate.LoadTemplate = LoadValueTemplate;
		var lightingWidgetTemplate = new DataTemplate();
		lightingWidgetTemplate.LoadTemplate = new LightingWidgetTemplateLoader { parentValues = parentValues, pageScope = pageScope }.LoadDataTemplate;
		var simpleBlindsWidgetTemplate = new DataTemplate();
		simpleBlindsWidgetTemplate.LoadTemplate = CreateSimpleBlindsButtonsTemplate;
		var plugWidgetTemplate = CreatePlugWidgetTemplate();
		var ventilationWidgetTemplate = new DataTemplate();
		ventilationWidgetTemplate.LoadTemplate = new VentilationWidgetTemplateLoader { parentValues = parentValues, pageScope = pageScope }.LoadDataTemplate;
		var chargingStationWidgetTemplate = new DataTemplate();
		chargingStationWidgetTemplate.LoadTemplate = new ChargingStationWidgetTemplateLoader().LoadDataTemplate;
		var energyMonitoringWidgetTemplate = new DataTemplate();
		energyMonitoringWidgetTemplate.LoadTemplate = new EnergyMonitoringWidgetTemplateLoader { parentValues = parentValues }.LoadDataTemplate;
		var templateSelector = new DataViewValue_DataTemplateSelector
		{
			ValueTemplate = valueTemplate,
			LightingWidgetTemplate = lightingWidgetTemplate,
			SimpleBlindsWidgetTemplate = simpleBlindsWidgetTemplate,
			PlugWidgetTemplate = plugWidgetTemplate,
			VentilationWidgetTemplate = ventilationWidgetTemplate,
			ChargingStationWidgetTemplate = chargingStationWidgetTemplate,
			EnergyMonitoringWidgetTemplate = energyMonitoringWidgetTemplate,
			BoolSwitchTemplate = CreateBoolSwitchTemplate(),
			NestedStructTemplate = CreateNestedStructTemplate(),
			RgbwWidgetTemplate = CreateRgbwWidgetTemplate(),
			LedWidgetTemplate = CreateLedWidgetTemplate(),
			BlindsWidgetTemplate = CreateBlindsWidgetTemplate(),
			AcWidgetTemplate = CreateAcWidgetTemplate(),
			TimeSwitchWidgetTemplate = CreateTimeSwitchWidgetTemplate(),
			ChartWidgetTemplate = CreateChartWidgetTemplate(),
			GeneralWidgetTemplate = CreateGeneralWidgetTemplate(),
			UnknownWidgetTemplate = CreateUnknownWidgetTemplate()
		};

		// The converters the templates look up are application resources (Styles.xaml); the page
		// holds its templates and their selector.
		Resources.Add("valueTemplate", valueTemplate);
		Resources.Add("lightingWidgetTemplate", lightingWidgetTemplate);
		Resources.Add("simpleBlindsWidgetTemplate", simpleBlindsWidgetTemplate);
		Resources.Add("plugWidgetTemplate", plugWidgetTemplate);
		Resources.Add("ventilationWidgetTemplate", ventilationWidgetTemplate);
		Resources.Add("chargingStationWidgetTemplate", chargingStationWidgetTemplate);
		Resources.Add("energyMonitoringWidgetTemplate", energyMonitoringWidgetTemplate);
		Resources.Add("DataValue_TemplateSelector", templateSelector);

		this.SetBinding(TitleProperty, "PageTitle");
		this.SetBinding(IsBusyProperty, "IsBusy");
		this.SetBinding(IconImageSourceProperty, "Icon");
		SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
		this.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);

		// Appearing subscribes to the data, starts the heartbeat and registers the send and popup
		// messages; Disappearing undoes that.
		var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
		appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageAppearingCommand");
		Behaviors.Add(appearingBehavior);

		var disappearingBehavior = new EventToCommandBehavior { EventName = "Disappearing" };
		disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
		disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageDisappearingCommand");
		Behaviors.Add(disappearingBehavior);

		// Enters graph mode, opens the graph of the selected values, or leaves graph mode; the icon
		// tells which.
		var selectToolbarItem = new ToolbarItem();
		selectToolbarItem.SetBinding(MenuItem.IconImageSourceProperty, "SelectToolbarIcon");
		selectToolbarItem.SetBinding(MenuItem.CommandProperty, "SelectToolbarItemCommand");
		ToolbarItems.Add(selectToolbarItem);

		// ViewEnabled is false while a popup is open (the view model follows the popup messages).
		var pageGrid = new Grid();
		pageGrid.SetBinding(VisualElement.IsEnabledProperty, "ViewEnabled");
		pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

		var errorGrid = new Grid();
		errorGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowError");
		errorGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));
		errorGrid.Padding = new Thickness(10, 5);
		var errorLabel = new Label();
		errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
		errorLabel.TextColor = Colors.Red;
		errorLabel.LineBreakMode = LineBreakMode.WordWrap;
		errorLabel.HorizontalOptions = LayoutOptions.Center;
		errorLabel.HorizontalTextAlignment = TextAlignment.Center;
		errorGrid.Children.Add(errorLabel);
		pageGrid.Children.Add(errorGrid);

		var timestampLabel = new Label();
		Grid.SetRow(timestampLabel, 1);
		timestampLabel.SetBinding(Label.TextProperty, "Timestamp");
		timestampLabel.SetBinding(VisualElement.IsVisibleProperty, "DataReceived");
		timestampLabel.FontSize = 12;
		timestampLabel.TextColor = Color.FromArgb("#AEB3B8");
		timestampLabel.HorizontalOptions = LayoutOptions.Center;
		timestampLabel.HorizontalTextAlignment = TextAlignment.Center;
		pageGrid.Children.Add(timestampLabel);

		var listGrid = new Grid();
		Grid.SetRow(listGrid, 2);
		listGrid.SetBinding(Microsoft.Maui.Controls.Layout.PaddingProperty, "ContentPadding");

		var listeningLabel = new Label();
		listeningLabel.SetValue(Label.TextProperty, ProvideTranslation("LOCDataListListening"));
		listeningLabel.SetBinding(VisualElement.IsVisibleProperty, "NotDataReceived");
		listeningLabel.LineBreakMode = LineBreakMode.WordWrap;
		listeningLabel.VerticalOptions = LayoutOptions.Center;
		listeningLabel.HorizontalOptions = LayoutOptions.Center;
		listeningLabel.HorizontalTextAlignment = TextAlignment.Center;
		listGrid.Children.Add(listeningLabel);

		// Dimmed and not tappable while disconnected.
		var collectionView = new CollectionView();
		collectionView.ItemTemplate = templateSelector;
		collectionView.SetBinding(ItemsView.ItemsSourceProperty, "Data");
		collectionView.SelectionMode = SelectionMode.None;
		collectionView.SetBinding(VisualElement.OpacityProperty, "Opacity");
		collectionView.SetBinding(VisualElement.IsEnabledProperty, "IsConnected");

		var footerLabel = new Label { Text = "" };
		footerLabel.SetBinding(Label.PaddingProperty, "ContentMargin");
		collectionView.Footer = footerLabel;

		listGrid.Children.Add(collectionView);

		// The QR code button floats over the list, at the edge the view model places it; a swipe
		// on it moves it to that edge.
		var qrCodeButton = new Button { Margin = new Thickness(10), WidthRequest = 50, HeightRequest = 50, CornerRadius = 25, BackgroundColor = Constants.Color_PrivalixRed };
		qrCodeButton.SetBinding(Microsoft.Maui.Controls.Button.ImageSourceProperty, "QrCodeToolbarIcon");
		qrCodeButton.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, "QrCodeToolbarItemCommand");
		qrCodeButton.SetBinding(VisualElement.IsVisibleProperty, "QrCodeButtonIsVisible");
		qrCodeButton.SetBinding(View.HorizontalOptionsProperty, "QrCodeButtonHorizontalOptions");
		qrCodeButton.SetBinding(View.VerticalOptionsProperty, "QrCodeButtonVerticalOptions");
		foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Down })
		{
			var swipe = new SwipeGestureRecognizer { Direction = direction, CommandParameter = direction.ToString() };
			swipe.SetBinding(SwipeGestureRecognizer.CommandProperty, "SwipeGestureCommand");
			qrCodeButton.GestureRecognizers.Add(swipe);
		}
		listGrid.Children.Add(qrCodeButton);
		pageGrid.Children.Add(listGrid);

		var disconnectedGrid = new Grid();
		Grid.SetRowSpan(disconnectedGrid, 3);
		disconnectedGrid.SetBinding(VisualElement.IsVisibleProperty, "IsDisconnected");
		disconnectedGrid.BackgroundColor = Colors.Red;
		disconnectedGrid.VerticalOptions = LayoutOptions.End;
		var disconnectedLabel = new Label();
		disconnectedLabel.SetValue(Label.TextProperty, ProvideTranslation("LOCDisconnected"));
		disconnectedLabel.FontAttributes = FontAttributes.Bold;
		disconnectedLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, disconnectedLabel.GetType());
		disconnectedLabel.TextColor = Colors.White;
		disconnectedLabel.VerticalTextAlignment = TextAlignment.End;
		disconnectedLabel.VerticalOptions = LayoutOptions.End;
		disconnectedLabel.HorizontalOptions = LayoutOptions.Center;
		disconnectedLabel.HorizontalTextAlignment = TextAlignment.Center;
		disconnectedGrid.Children.Add(disconnectedLabel);
		pageGrid.Children.Add(disconnectedGrid);

		Content = pageGrid;
	}

	/// <summary>
	/// The plain value row (LoadDataTemplate). Its graph-selection switch also runs
	/// SwitchToggledCommand, so the select toolbar icon follows a toggle made on the switch itself.
	/// </summary>
	private object LoadValueTemplate() {
		var view = (Grid)LoadDataTemplate();
		foreach (var selectionSwitch in view.GetVisualTreeDescendants().OfType<Switch>())
		{
			var toggledBehavior = new EventToCommandBehavior { EventName = "Toggled" };
			toggledBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
			toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwitchToggledCommand");
			selectionSwitch.Behaviors.Add(toggledBehavior);
		}
		return view;
	}

	/// <summary>
	/// Resolves a translation key once at build time, so text will not follow a later language
	/// change.
	/// </summary>
	private static object ProvideTranslation(string key) {
		return new TranslationExtension { Text = key }.ProvideValue(null);
	}

	/// <summary>
	/// What the Lighting template reads: the resource parents (the page) and the enclosing name
	/// scopes, innermost last: pageScope is the page's, holding "root"; the page has no scopes
	/// between it and the template, so the others stay null (skipped).
	/// </summary>
	private sealed partial class LightingWidgetTemplateLoader
	{
		internal object[] parentValues;
		internal INameScope pageScope;
		internal INameScope _scope18 = null;
		internal INameScope _scope55 = null;
		internal INameScope _scope62 = null;
	}

	/// <summary>
	/// What the Ventilation template reads; the same as LightingWidgetTemplateLoader's.
	/// </summary>
	private sealed partial class VentilationWidgetTemplateLoader
	{
		internal object[] parentValues;
		internal INameScope pageScope;
		internal INameScope _scope18 = null;
		internal INameScope _scope55 = null;
		internal INameScope _scope76 = null;
	}

	/// <summary>
	/// What the EnergyMonitoring template reads: the resource parents (the page).
	/// </summary>
	private sealed partial class EnergyMonitoringWidgetTemplateLoader
	{
		internal object[] parentValues;
	}
}
