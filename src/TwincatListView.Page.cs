/*
 * Builds the page in code: a pull-to-refresh device list with empty-state messages, a
 * recent-connections button menu and a disconnected banner, all bound by property name.
 */
namespace TcIoTCommunicator;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Views;
using Helpers;
using Helpers.Extensions;
using Helpers.ValueConverter;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

public partial class TwincatListView : ContentPage
{
	private void InitializeComponent() {
		root = this;
		exFabButtonList = new VerticalStackLayout();
		exFab = new Button();

		var isListNotNullOrEmptyConverter = new IsListNotNullOrEmptyConverter();

		var twincatDeviceTemplate = new DataTemplate();
		twincatDeviceTemplate.LoadTemplate = new DeviceTemplateLoader { root = this }.LoadDataTemplate;
		var templateSelector = new DataViewValue_DataTemplateSelector { GeneralTwinCatDeviceTemplate = twincatDeviceTemplate };
		var templateResources = new ResourceDictionary();
		templateResources.Add("twincatDeviceTemplate", twincatDeviceTemplate);
		templateResources.Add("DataValue_TemplateSelector", templateSelector);

		this.SetBinding(TitleProperty, "Title");
		this.SetBinding(IsBusyProperty, "IsBusy");
		this.SetBinding(IconImageSourceProperty, "Icon");
		SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
		this.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);

		Resources.Add("InvertBoolConverter", new InvertBoolConverter());
		Resources.Add("CutTextToXCharsConverter", new CutTextToXCharsConverter());
		Resources.Add("IsListNotNullOrEmptyConverter", isListNotNullOrEmptyConverter);
		Resources.Add(templateResources);

		var appearingBehavior = new EventToCommandBehavior { EventName = "Appearing" };
		appearingBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
		appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PageAppearingCommand");
		Behaviors.Add(appearingBehavior);

		var refreshToolbarItem = new ToolbarItem();
		refreshToolbarItem.SetValue(MenuItem.TextProperty, ProvideTranslation("LOCTcListToolbarRefresh"));
		refreshToolbarItem.IconImageSource = ImageSource.FromFile("ic_refresh.png");
		refreshToolbarItem.SetBinding(MenuItem.CommandProperty, "RefreshCommand");
		ToolbarItems.Add(refreshToolbarItem);

		var pageGrid = new Grid();

		var refreshView = new RefreshView();
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
		refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
		refreshView.SetBinding(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "ContentPadding");

		var collectionView = new CollectionView();
		collectionView.ItemTemplate = templateSelector;
		collectionView.SetBinding(ItemsView.ItemsSourceProperty, "ListTwincat");
		collectionView.SelectionMode = SelectionMode.None;
		collectionView.SetBinding(StructuredItemsView.HeaderProperty, "ConnectionDetailsText");

		var footerLabel = new Label { Text = "" };
		footerLabel.SetBinding(Label.PaddingProperty, "ContentMargin");
		collectionView.Footer = footerLabel;

		var headerTemplate = new DataTemplate();
		headerTemplate.LoadTemplate = new HeaderTemplateLoader { root = this }.LoadDataTemplate;
		collectionView.HeaderTemplate = headerTemplate;

		var emptyViewGrid = new Grid();

		var detailsMissingGrid = new Grid();
		detailsMissingGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowConnectionDetailsMissing");
		var detailsMissingLabel = new Label();
		detailsMissingLabel.SetValue(Label.TextProperty, ProvideTranslation("LOCTcListConnectionDetailsMissing"));
		detailsMissingLabel.LineBreakMode = LineBreakMode.WordWrap;
		detailsMissingLabel.VerticalOptions = LayoutOptions.Center;
		detailsMissingLabel.HorizontalOptions = LayoutOptions.Center;
		detailsMissingGrid.Children.Add(detailsMissingLabel);
		emptyViewGrid.Children.Add(detailsMissingGrid);

		var settingsChangedGrid = new Grid();
		settingsChangedGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowSettingsChanged");
		settingsChangedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		settingsChangedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		var settingsChangedLabel = new Label();
		settingsChangedLabel.SetValue(Label.TextProperty, ProvideTranslation("LOCTcListSettingsChanged"));
		settingsChangedLabel.LineBreakMode = LineBreakMode.WordWrap;
		settingsChangedLabel.VerticalOptions = LayoutOptions.Center;
		settingsChangedLabel.HorizontalOptions = LayoutOptions.Center;
		settingsChangedGrid.Children.Add(settingsChangedLabel);
		var reconnectButton = new Button();
		reconnectButton.SetValue(Button.TextProperty, ProvideTranslation("LOCTcListReconnect"));
		reconnectButton.SetBinding(Button.CommandProperty, "CheckUpdatedSettingsCommand");
		reconnectButton.VerticalOptions = LayoutOptions.Center;
		reconnectButton.HorizontalOptions = LayoutOptions.Center;
		Grid.SetRow(reconnectButton, 1);
		settingsChangedGrid.Children.Add(reconnectButton);
		emptyViewGrid.Children.Add(settingsChangedGrid);

		collectionView.EmptyView = emptyViewGrid;
		refreshView.Content = collectionView;
		pageGrid.Children.Add(refreshView);

		var bottomStack = new VerticalStackLayout();
		bottomStack.VerticalOptions = LayoutOptions.End;
		bottomStack.InputTransparent = true;
		bottomStack.CascadeInputTransparent = false;

		exFabButtonList.HorizontalOptions = LayoutOptions.End;
		exFabButtonList.VerticalOptions = LayoutOptions.End;
		exFabButtonList.SetBinding(BindableLayout.ItemsSourceProperty, "RecentConnectionsList");
		exFabButtonList.Padding = new Thickness(10);
		exFabButtonList.Margin = new Thickness(0, 0, -300, 0);
		exFabButtonList.Spacing = 5;
		exFabButtonList.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecentConnectionsList", converter: isListNotNullOrEmptyConverter));
		var recentConnectionTemplate = new DataTemplate();
		recentConnectionTemplate.LoadTemplate = new RecentConnectionTemplateLoader { root = this }.LoadDataTemplate;
		BindableLayout.SetItemTemplate(exFabButtonList, recentConnectionTemplate);
		bottomStack.Children.Add(exFabButtonList);

		exFab.ImageSource = ImageSource.FromFile("ic_star_white_36pt.png");
		exFab.BackgroundColor = Constants.Color_PrivalixRed;
		exFab.HorizontalOptions = LayoutOptions.End;
		exFab.VerticalOptions = LayoutOptions.End;
		exFab.Margin = new Thickness(10);
		exFab.WidthRequest = 50;
		exFab.HeightRequest = 50;
		exFab.CornerRadius = 25;
		exFab.Clicked += ExFab_Clicked;
		exFab.SetBinding(VisualElement.IsVisibleProperty, new Binding("RecentConnectionsList", converter: isListNotNullOrEmptyConverter));
		bottomStack.Children.Add(exFab);

		var disconnectedExpander = new Expander();
		disconnectedExpander.SetBinding(VisualElement.IsVisibleProperty, "IsDisconnected");
		disconnectedExpander.BackgroundColor = Colors.Red;
		disconnectedExpander.VerticalOptions = LayoutOptions.End;

		var disconnectedHeader = new Grid();
		var disconnectedLabel = new Label();
		disconnectedLabel.SetValue(Label.TextProperty, ProvideTranslation("LOCDisconnected"));
		disconnectedLabel.FontAttributes = FontAttributes.Bold;
		disconnectedLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, disconnectedLabel.GetType());
		disconnectedLabel.TextColor = Colors.White;
		disconnectedLabel.VerticalTextAlignment = TextAlignment.End;
		disconnectedLabel.VerticalOptions = LayoutOptions.End;
		disconnectedLabel.HorizontalOptions = LayoutOptions.Center;
		disconnectedLabel.HorizontalTextAlignment = TextAlignment.Center;
		disconnectedHeader.Children.Add(disconnectedLabel);

		var expanderImage = new TintedImage();
		expanderImage.Source = ImageSource.FromFile("ic_expander.png");
		expanderImage.SetValue(TintedImage.TintColorProperty, Colors.White);
		expanderImage.Rotation = 0;
		expanderImage.HorizontalOptions = LayoutOptions.End;
		expanderImage.HeightRequest = 20;
		expanderImage.Margin = new Thickness(0, 0, 5, 0);
		expanderImage.SetBinding(VisualElement.IsVisibleProperty, "IsDisconnectedErrorMessageFilled");
		var expandedTrigger = new DataTrigger(typeof(Image));
		expandedTrigger.Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander)));
		expandedTrigger.Value = "True";
		expandedTrigger.Setters.Add(new Setter { Property = VisualElement.RotationProperty, Value = 180d });
		expanderImage.Triggers.Add(expandedTrigger);
		disconnectedHeader.Children.Add(expanderImage);
		disconnectedExpander.Header = disconnectedHeader;

		var errorMessageGrid = new Grid();
		errorMessageGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));
		var errorMessageLabel = new Label();
		errorMessageLabel.SetBinding(Label.TextProperty, "IsDisconnectedErrorMessage");
		errorMessageLabel.LineBreakMode = LineBreakMode.WordWrap;
		errorMessageLabel.FontSize = Device.GetNamedSize(NamedSize.Small, errorMessageLabel.GetType());
		errorMessageLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
		errorMessageLabel.VerticalTextAlignment = TextAlignment.End;
		errorMessageLabel.VerticalOptions = LayoutOptions.End;
		errorMessageLabel.HorizontalOptions = LayoutOptions.Center;
		errorMessageLabel.HorizontalTextAlignment = TextAlignment.Center;
		errorMessageGrid.Children.Add(errorMessageLabel);
		disconnectedExpander.Content = errorMessageGrid;

		bottomStack.Children.Add(disconnectedExpander);
		pageGrid.Children.Add(bottomStack);
		Content = pageGrid;
	}

	/// <summary>
	/// Calls the translation markup extension directly with a null service provider and returns
	/// whatever value it produces for the key.
	/// </summary>
	private static object ProvideTranslation(string key) {
		return new TranslationExtension { Text = key }.ProvideValue(null);
	}
}
