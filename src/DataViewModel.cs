/*
 * Shows one device stream's values as a live list and sends the user's edits back to the device as
 * commands over the MQTT service. PageAppearing attaches the service events, starts a one-second
 * heartbeat, subscribes and registers messenger handlers. PageDisappearing undoes each of these
 * steps. Incoming payloads reach MqttService_DataReceived, which turns them into DataModel items
 * and merges them into the shared Data collection in place, so bound rows keep their identity and
 * any slider or picker the user is moving. Taps go through DataModelTapped, which opens nested
 * structures, toggles widgets or opens prompts whose results leave through SendRxCommand. A graph
 * mode lets plain values be multi-selected and handed to a graph page, and the toolbar icon
 * follows that state.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace TcIoTCommunicator
{
    public partial class DataViewModel : BaseViewModel
    {
        /// <summary>
        /// Child DataView pages and GraphView pages opened from here receive this same instance.
        /// Its events are attached only between PageAppearing and PageDisappearing, so updates
        /// arrive only while the page is shown.
        /// </summary>
        private readonly MqttService mqttService;
        /// <summary>
        /// Backing list for the rows. MqttService_DataReceived mostly edits rows in place. Only
        /// removals, appends and forced replacements change the collection itself, and those are
        /// run on the main thread because the list is bound to the UI.
        /// </summary>
        private ObservableCollection<DataModel> data;
        /// <summary>
        /// The setter is private and only the constructor calls it, so the collection instance
        /// never changes after construction and bindings never need to rebind to a new list.
        /// </summary>
        public ObservableCollection<DataModel> Data
        {
            get { return data; }
            private set { data = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// On iOS with major version 26 or later, the margin is 5 on the left, top and right and
        /// 100 at the bottom. Elsewhere it is a uniform 5. It is computed on every read and never
        /// raised as changed, so it holds for the page's whole lifetime.
        /// </summary>
        public Thickness ContentMargin
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                    return new Thickness(5, 5, 5, 100);
                else
                    return new Thickness(5);
            }
        }
        /// <summary>
        /// Uses the same platform and version test as ContentMargin, so the two always switch
        /// together: a -100 bottom padding on iOS 26 and later, zero on every other platform.
        /// </summary>
        public Thickness ContentPadding
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                    return new Thickness(0, 0, 0, -100);
                else
                    return new Thickness(0);
            }
        }

        /// <summary>
        /// A new timer is created on each PageAppearing and paused by PageDisappearing. Each tick
        /// sends one heartbeat for this device and stream.
        /// </summary>
        private Timer timerHeartbeat;

        /// <summary>
        /// The device and stream names are set once by the constructor. They address every
        /// subscribe, heartbeat, active notice and command, and they are passed to the child and
        /// graph pages opened from here.
        /// </summary>
        private string DeviceName { get; set; }
        private string StreamName { get; set; }

        /// <summary>
        /// On a nested page, NestedStructPath holds the full dotted path of the struct and
        /// NestedStructName holds its last segment. On the top-level page both stay null, which
        /// QrCodeToolbarItem tests with IsNullOrEmpty to decide whether to add the data parameter.
        /// </summary>
        public string NestedStructName { get; set; }
        public string NestedStructPath { get; set; }
        /// <summary>
        /// Becomes true after the first non-empty struct display name has been applied to the
        /// title. Later payloads then leave PageTitle alone.
        /// </summary>
        private bool StructDisplayNameReceived { get; set; }

        /// <summary>
        /// Starts as the generic list title. The constructor of a nested page replaces it with the
        /// last path segment, and the first struct display name from the data replaces it once
        /// more.
        /// </summary>
        private string pageTitle = Resources.Localization.LocalizationV2.LOCDataListTitle;
        private bool isDisconnected;
        private bool isConnected;
        /// <summary>
        /// Guard against re-entry for MqttService_DataReceived. It is set before the handler's
        /// first await and cleared in its finally block, so even a failing payload does not lock
        /// out later ones.
        /// </summary>
        private bool dataProcessing;
        private bool showError;
        /// <summary>
        /// Defaults to the generic error text. Each catch block in MqttService_DataReceived
        /// overwrites it with a text that matches the exception type before ShowError is turned on.
        /// </summary>
        private string errorMessage = Resources.Localization.LocalizationV2.LOCDataListSomethingWentWrong;
        /// <summary>
        /// Holds the formatted time of the last payload that serialized successfully. It is written
        /// only through the Timestamp property, which raises the change.
        /// </summary>
        private string timestamp;
        private bool graphModeEnabled;
        /// <summary>
        /// Starts true so that the page is usable before any popup message arrives.
        /// </summary>
        private bool viewEnabled = true;

        /// <summary>
        /// Elapsed milliseconds, one entry for each payload whose Serialize call returned, added in
        /// arrival order.
        /// </summary>
        private List<long> serializationTimes = new List<long>();

        /// <summary>
        /// File names of the toolbar icons. The select icon switches between the three names
        /// GetSelectionIcon returns.
        /// </summary>
        private string selectToolbarIcon = "ic_list.png";
        private string qrCodeToolbarIcon = "ic_qrcode.png";
        /// <summary>
        /// The QR button starts in the bottom-right corner, with End on both axes. SwipeGesture
        /// moves it between the corners.
        /// </summary>
        private LayoutOptions qrCodeButtonHorizontalOptions = new LayoutOptions(LayoutAlignment.End, false);
        private LayoutOptions qrCodeButtonVerticalOptions = new LayoutOptions(LayoutAlignment.End, false);

        /// <summary>
        /// Builds a page for the whole stream when nestedStructName is null or empty, or else for
        /// the struct at that dotted path. The connection state is read here and again in
        /// PageAppearing, because no connection events are attached until the page appears.
        /// </summary>
        public DataViewModel(MqttService mqttService, string deviceName, string streamName, string nestedStructName = "")
        {
            DeviceName = deviceName;
            StreamName = streamName;

            if (!string.IsNullOrEmpty(nestedStructName))
            {
                NestedStructPath = nestedStructName;
                // Split on dots keeps the last segment. For example, "Main.Rooms.Kitchen" gives
                // "Kitchen", which is the title until a display name arrives. A path without dots
                // is used whole.
                NestedStructName = NestedStructPath.Split(".").Last();
                PageTitle = NestedStructName;
            }

            // Reads the parameter because the field is assigned only afterwards. The
            // IsDisconnected setter also sets IsConnected to the opposite value and raises
            // Opacity.
            IsDisconnected = !mqttService.IsConnected;

            this.mqttService = mqttService;

            Data = new ObservableCollection<DataModel>();

            // Only iOS gets an Icon set here. Other platforms leave the Icon property untouched.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                Icon = "ic_data.png";
        }

        /// <summary>
        /// The async void signature fits the void callback of System.Threading.Timer. Because
        /// PageAppearing creates the timer with a due time of 0 and a period of 1000, the first
        /// heartbeat goes out at once and then one goes out about every second.
        /// </summary>
        private async void TimerHeartbeat_elapsed(object state)
        {
            await mqttService.SendDeviceHeartbeat(DeviceName, StreamName);
        }

        /// <summary>
        /// Plain notifying property. Besides the bound view, the constructor and the first struct
        /// display name in MqttService_DataReceived write it.
        /// </summary>
        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set only together with ShowError = true in the catch blocks. A successful merge clears
        /// ShowError but leaves the last message in place.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Main connection flag of this class. Setting it also sets IsConnected to the inverse and
        /// raises Opacity, so bindings to all three stay consistent. Setting IsConnected directly
        /// does not update this property.
        /// </summary>
        public bool IsDisconnected
        {
            get { return isDisconnected; }
            set { isDisconnected = value; IsConnected = !value; OnPropertyChanged(); OnPropertyChanged(nameof(Opacity)); }
        }

        /// <summary>
        /// Kept as the inverse of IsDisconnected by that property's setter. It is not written from
        /// anywhere else here.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Raises a change only when the value really changes. A PopupOpenedMessage clears it, and
        /// a PopupClosedMessage or the next PageAppearing restores it.
        /// </summary>
        public bool ViewEnabled
        {
            get { return viewEnabled; }
            set { if (viewEnabled != value) { viewEnabled = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// Dims the list to 0.3 while disconnected and shows it at 1 otherwise. It stores nothing
        /// and relies on the IsDisconnected setter to raise its change.
        /// </summary>
        public double Opacity
        {
            get
            {
                if (!IsDisconnected)
                    return 1;
                else
                    return 0.3;
            }
        }

        /// <summary>
        /// Marks the page disconnected and busy. The heartbeat timer and the data subscription are
        /// left as they are, and the handler for a later ConnectionOpened resubscribes.
        /// </summary>
        private void MqttService_ConnectionClosed(object sender, EventArgs e)
        {
            IsDisconnected = true;
            IsBusy = true;
        }

        /// <summary>
        /// On reconnect, clears the busy state and subscribes again for this device and stream. As
        /// an async void event handler it cannot pass a failure back to the service, so a failed
        /// subscription shows a red toast instead.
        /// </summary>
        private async void MqttService_ConnectionOpened(object sender, EventArgs e)
        {
            IsDisconnected = false;
            IsBusy = false;

            try
            {
                await mqttService.SubscribeToData(DeviceName, StreamName);
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListErrorSubscribing, Colors.Red, Colors.White, 1);
            }
        }

        /// <summary>
        /// Merges one payload into Data. Serialize turns the raw data into fresh DataModel items
        /// plus a timestamp, a forceUpdate flag, names to remove and an optional struct display
        /// name. Removals run first. Each new item then either patches the row with the same Name
        /// or is appended. A field is copied only when it differs, so row objects stay the same and
        /// setters run only for real changes.
        /// </summary>
        private async void MqttService_DataReceived(object sender, MqttDataReceivedEventArgs e)
        {
            Stopwatch stopwatch = new Stopwatch();

            // Skip this update while a previous one is still being processed
            if (dataProcessing) return;
            // The flag is raised before the first await. A payload that arrives while this one
            // waits on main-thread work therefore returns at once and is never replayed, and the
            // next payload carries the newer state.
            dataProcessing = true;

            // Update data
            try
            {
                // The timing covers Serialize and the title check only, not the merge into Data
                // that follows.
                stopwatch.Start();

                // NestedStructPath is passed along with the payload. If Serialize throws, none of
                // the merge below runs, Data stays exactly as it was, and the matching catch block
                // reports the error.
                List<DataModel> newData = DataModelSerializer.Serialize(e.Data, out DateTime timestamp, out bool forceUpdate, out string[] itemsToBeRemoved, out string structDisplayName, NestedStructPath);

                // The title is taken from the data only on nested pages, only when a display name
                // came with the payload, and only the first time.
                if (!string.IsNullOrEmpty(NestedStructPath) && !string.IsNullOrEmpty(structDisplayName))
                {
                    if (!StructDisplayNameReceived)
                    {
                        PageTitle = structDisplayName;
                        StructDisplayNameReceived = true;
                    }
                }

                stopwatch.Stop();
                // Recorded only when Serialize succeeded, because an exception skips straight to
                // the catch blocks.
                serializationTimes.Add(stopwatch.ElapsedMilliseconds);

                // With Retain true, dataIsOnChange is false and the whole description is applied,
                // including metadata and view settings. With Retain false, only live values are
                // merged, and each widget case below stops at its `if (dataIsOnChange) break;`.
                bool dataIsOnChange = !e.Retain;

                // The out variable named timestamp hides the field of the same name, and the field
                // is written only through the property. H is 24-hour time without padding, so
                // 14:05:09.123 renders as 14:05:09.123 and nine in the morning as 9:00:00.000,
                // after the short date in the current culture.
                Timestamp = $"{timestamp.ToShortDateString()} {timestamp.ToString("H:mm:ss.fff")}";

                // Removals match on FullyQualifiedName. A name with no matching row is skipped
                // without error. Each removal is awaited on the main thread, one at a time,
                // because Data is bound to the UI.
                foreach (string itemName in itemsToBeRemoved)
                {
                    if (Data.FirstOrDefault(x => x.FullyQualifiedName.Equals(itemName)) is DataModel item)
                        await MainThread.InvokeOnMainThreadAsync(() => Data.Remove(item));
                }

                foreach (var newItem in newData)
                {
                    // Rows are matched on Name here, unlike the FullyQualifiedName match used for
                    // removals. If two rows share a Name, the first one in list order is updated.
                    var dataItem = Data.FirstOrDefault(x => x.Name.Equals(newItem.Name));
                    if (dataItem != null)
                    {
                        // forceUpdate swaps in the new row object at the same index, so the row
                        // keeps its place in the list, and it skips the field merge entirely. Any
                        // editing flags of the old row are discarded with it.
                        if (forceUpdate)
                        {
                            // The index is taken before the main-thread call so that the removal
                            // and the insert in the lambda use the same position.
                            int index = Data.IndexOf(dataItem);
                            await MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                Data.RemoveAt(index);
                                Data.Insert(index, newItem);
                            });
                            continue;
                        }

                        if (!dataIsOnChange) // Update meta data if whole structure is retained
                        {
                            // Each metadata field is written only when the new value differs, so a
                            // setter runs only for fields that really changed.
                            if (newItem.DisplayName != dataItem.DisplayName)
                                dataItem.DisplayName = newItem.DisplayName;
                            if (newItem.ReadOnly != dataItem.ReadOnly)
                                dataItem.ReadOnly = newItem.ReadOnly;
                            if (newItem.Unit != dataItem.Unit)
                                dataItem.Unit = newItem.Unit;
                            if (newItem.DataMinimum != dataItem.DataMinimum)
                                dataItem.DataMinimum = newItem.DataMinimum;
                            if (newItem.DataMaximum != dataItem.DataMaximum)
                                dataItem.DataMaximum = newItem.DataMaximum;
                            if (newItem.ShowProgress != dataItem.ShowProgress)
                                dataItem.ShowProgress = newItem.ShowProgress;
                            if (newItem.DecimalPrecision != dataItem.DecimalPrecision)
                                dataItem.DecimalPrecision = newItem.DecimalPrecision;
                            if (newItem.ValueTextColorString != dataItem.ValueTextColorString)
                                dataItem.ValueTextColorString = newItem.ValueTextColorString;
                            if (newItem.ValueTextColorDarkString != dataItem.ValueTextColorDarkString)
                                dataItem.ValueTextColorDarkString = newItem.ValueTextColorDarkString;
                        }

                        // The branch follows the existing row's WidgetType, which this merge never
                        // copies. The incoming value must also be of the matching model type.
                        // Otherwise the is-not checks break out and the row keeps its old value.
                        switch (dataItem.WidgetType)
                        {
                            case DataModelWidgetType.None:
                                {
                                    // A null incoming Value keeps the old one. Equals compares
                                    // boxed values by value, so a payload that again carries 5 for
                                    // a row showing 5 does not reassign it.
                                    if (newItem.Value != null && !newItem.Value.Equals(dataItem.Value))
                                        dataItem.Value = newItem.Value;
                                }
                                break;
                            case DataModelWidgetType.Lighting:
                                {
                                    // Lighting: switch state, dim level and mode are live values.
                                    // The slider, visibility and range follow only on retained
                                    // messages.
                                    if (newItem.Value is not LightingWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not LightingWidgetValueModel dataValue)
                                        break;

                                    // A field guarded by a null check counts as absent when it is
                                    // null and keeps its old value, so a partial on-change message
                                    // updates only what it carries.
                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.DimmedPercent != null && newValue.DimmedPercent != dataValue.DimmedPercent)
                                        dataValue.DimmedPercent = newValue.DimmedPercent;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    // On-change messages end here for this widget. The fields
                                    // below are display state that only retained messages refresh.
                                    if (dataIsOnChange)
                                        break;
                                    // The slider position is not overwritten while SliderEditing
                                    // is set, so an incoming value cannot move the thumb out from
                                    // under a user who is dragging it.
                                    if (newValue.DimmedPercent_SliderValue != dataValue.DimmedPercent_SliderValue && !dataValue.SliderEditing)
                                        dataValue.DimmedPercent_SliderValue = newValue.DimmedPercent_SliderValue;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                    if (newValue.IsValueVisible != dataValue.IsValueVisible)
                                        dataValue.IsValueVisible = newValue.IsValueVisible;
                                    if (newValue.IsSliderVisible != dataValue.IsSliderVisible)
                                        dataValue.IsSliderVisible = newValue.IsSliderVisible;
                                    if (newValue.DataMinimum != dataValue.DataMinimum)
                                        dataValue.DataMinimum = newValue.DataMinimum;
                                    if (newValue.DataMaximum != dataValue.DataMaximum)
                                        dataValue.DataMaximum = newValue.DataMaximum;
                                }
                                break;
                            case DataModelWidgetType.RGBW:
                                {
                                    // Same pattern as Lighting, with colour, colour temperature
                                    // and white as extra live values. Each of the three sliders is
                                    // guarded by its own editing flag.
                                    if (newItem.Value is not RGBWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not RGBWidgetValueModel dataValue)
                                        break;

                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.DimmedPercent != null && newValue.DimmedPercent != dataValue.DimmedPercent)
                                        dataValue.DimmedPercent = newValue.DimmedPercent;
                                    if (newValue.RGBColor != null && newValue.RGBColor != dataValue.RGBColor)
                                        dataValue.RGBColor = newValue.RGBColor;
                                    if (newValue.ColorTemperature != null && newValue.ColorTemperature != dataValue.ColorTemperature)
                                        dataValue.ColorTemperature = newValue.ColorTemperature;
                                    if (newValue.White != null && newValue.White != dataValue.White)
                                        dataValue.White = newValue.White;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    // Each slider is checked against its own editing flag, so
                                    // dragging one slider still lets the others follow incoming
                                    // values.
                                    if (newValue.DimmedPercent_SliderValue != dataValue.DimmedPercent_SliderValue && !dataValue.DimmedPercent_SliderEditing)
                                        dataValue.DimmedPercent_SliderValue = newValue.DimmedPercent_SliderValue;
                                    if (newValue.ColorTemperature_SliderValue != dataValue.ColorTemperature_SliderValue && !dataValue.ColorTemperature_SliderEditing)
                                        dataValue.ColorTemperature_SliderValue = newValue.ColorTemperature_SliderValue;
                                    if (newValue.White_SliderValue != dataValue.White_SliderValue && !dataValue.White_SliderEditing)
                                        dataValue.White_SliderValue = newValue.White_SliderValue;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                    if (newValue.IsValueVisible != dataValue.IsValueVisible)
                                        dataValue.IsValueVisible = newValue.IsValueVisible;
                                    if (newValue.IsSliderVisible != dataValue.IsSliderVisible)
                                        dataValue.IsSliderVisible = newValue.IsSliderVisible;
                                    if (newValue.IsColorPaletteVisible != dataValue.IsColorPaletteVisible)
                                        dataValue.IsColorPaletteVisible = newValue.IsColorPaletteVisible;
                                    if (newValue.IsColorTemperatureSliderVisible != dataValue.IsColorTemperatureSliderVisible)
                                        dataValue.IsColorTemperatureSliderVisible = newValue.IsColorTemperatureSliderVisible;
                                    if (newValue.IsWhiteSliderVisible != dataValue.IsWhiteSliderVisible)
                                        dataValue.IsWhiteSliderVisible = newValue.IsWhiteSliderVisible;
                                    if (newValue.DimmedPercent_DataMinimum != dataValue.DimmedPercent_DataMinimum)
                                        dataValue.DimmedPercent_DataMinimum = newValue.DimmedPercent_DataMinimum;
                                    if (newValue.DimmedPercent_DataMaximum != dataValue.DimmedPercent_DataMaximum)
                                        dataValue.DimmedPercent_DataMaximum = newValue.DimmedPercent_DataMaximum;
                                    if (newValue.ColorTemperature_DataMinimum != dataValue.ColorTemperature_DataMinimum)
                                        dataValue.ColorTemperature_DataMinimum = newValue.ColorTemperature_DataMinimum;
                                    if (newValue.ColorTemperature_DataMaximum != dataValue.ColorTemperature_DataMaximum)
                                        dataValue.ColorTemperature_DataMaximum = newValue.ColorTemperature_DataMaximum;
                                }
                                break;
                            case DataModelWidgetType.LED:
                                {
                                    // The LED model is named through its namespace. Red, green,
                                    // blue and white are live values, and each channel slider
                                    // keeps its own editing guard on retained messages.
                                    if (newItem.Value is not Models.WidgetModels.LEDWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not Models.WidgetModels.LEDWidgetValueModel dataValue)
                                        break;

                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.Red != null && newValue.Red != dataValue.Red)
                                        dataValue.Red = newValue.Red;
                                    if (newValue.Green != null && newValue.Green != dataValue.Green)
                                        dataValue.Green = newValue.Green;
                                    if (newValue.Blue != null && newValue.Blue != dataValue.Blue)
                                        dataValue.Blue = newValue.Blue;
                                    if (newValue.White != null && newValue.White != dataValue.White)
                                        dataValue.White = newValue.White;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.Red_SliderValue != dataValue.Red_SliderValue && !dataValue.Red_SliderEditing)
                                        dataValue.Red_SliderValue = newValue.Red_SliderValue;
                                    if (newValue.Green_SliderValue != dataValue.Green_SliderValue && !dataValue.Green_SliderEditing)
                                        dataValue.Green_SliderValue = newValue.Green_SliderValue;
                                    if (newValue.Blue_SliderValue != dataValue.Blue_SliderValue && !dataValue.Blue_SliderEditing)
                                        dataValue.Blue_SliderValue = newValue.Blue_SliderValue;
                                    if (newValue.White_SliderValue != dataValue.White_SliderValue && !dataValue.White_SliderEditing)
                                        dataValue.White_SliderValue = newValue.White_SliderValue;
                                    if (newValue.IsRedVisible != dataValue.IsRedVisible)
                                        dataValue.IsRedVisible = newValue.IsRedVisible;
                                    if (newValue.IsGreenVisible != dataValue.IsGreenVisible)
                                        dataValue.IsGreenVisible = newValue.IsGreenVisible;
                                    if (newValue.IsBlueVisible != dataValue.IsBlueVisible)
                                        dataValue.IsBlueVisible = newValue.IsBlueVisible;
                                    if (newValue.IsWhiteVisible != dataValue.IsWhiteVisible)
                                        dataValue.IsWhiteVisible = newValue.IsWhiteVisible;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                }
                                break;
                            case DataModelWidgetType.Blinds:
                                {
                                    // Blinds have a position and an angle, each with a value, up
                                    // and down flags and a slider. On retained messages the two
                                    // sliders are guarded by PositionSliderEditing and
                                    // AngleSliderEditing.
                                    if (newItem.Value is not BlindsWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not BlindsWidgetValueModel dataValue)
                                        break;

                                    if (newValue.Active != null && newValue.Active != dataValue.Active)
                                        dataValue.Active = newValue.Active;
                                    if (newValue.PositionDown != null && newValue.PositionDown != dataValue.PositionDown)
                                        dataValue.PositionDown = newValue.PositionDown;
                                    if (newValue.PositionUp != null && newValue.PositionUp != dataValue.PositionUp)
                                        dataValue.PositionUp = newValue.PositionUp;
                                    if (newValue.PositionValue != null && newValue.PositionValue != dataValue.PositionValue)
                                        dataValue.PositionValue = newValue.PositionValue;
                                    if (newValue.AngleDown != null && newValue.AngleDown != dataValue.AngleDown)
                                        dataValue.AngleDown = newValue.AngleDown;
                                    if (newValue.AngleUp != null && newValue.AngleUp != dataValue.AngleUp)
                                        dataValue.AngleUp = newValue.AngleUp;
                                    if (newValue.AngleValue != null && newValue.AngleValue != dataValue.AngleValue)
                                        dataValue.AngleValue = newValue.AngleValue;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    // The position and angle sliders update independently, each
                                    // skipped only while its own slider is being dragged.
                                    if (newValue.PositionValue_SliderValue != dataValue.PositionValue_SliderValue && !dataValue.PositionSliderEditing)
                                        dataValue.PositionValue_SliderValue = newValue.PositionValue_SliderValue;
                                    if (newValue.AngleValue_SliderValue != dataValue.AngleValue_SliderValue && !dataValue.AngleSliderEditing)
                                        dataValue.AngleValue_SliderValue = newValue.AngleValue_SliderValue;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                    if (newValue.PositionUnit != dataValue.PositionUnit)
                                        dataValue.PositionUnit = newValue.PositionUnit;
                                    if (newValue.AngleUnit != dataValue.AngleUnit)
                                        dataValue.AngleUnit = newValue.AngleUnit;
                                    if (newValue.IsPositionValueVisible != dataValue.IsPositionValueVisible)
                                        dataValue.IsPositionValueVisible = newValue.IsPositionValueVisible;
                                    if (newValue.IsAngleValueVisible != dataValue.IsAngleValueVisible)
                                        dataValue.IsAngleValueVisible = newValue.IsAngleValueVisible;
                                    if (newValue.IsPositionSliderVisible != dataValue.IsPositionSliderVisible)
                                        dataValue.IsPositionSliderVisible = newValue.IsPositionSliderVisible;
                                    if (newValue.IsAngleSliderVisible != dataValue.IsAngleSliderVisible)
                                        dataValue.IsAngleSliderVisible = newValue.IsAngleSliderVisible;
                                    if (newValue.PositionDataMinimum != dataValue.PositionDataMinimum)
                                        dataValue.PositionDataMinimum = newValue.PositionDataMinimum;
                                    if (newValue.PositionDataMaximum != dataValue.PositionDataMaximum)
                                        dataValue.PositionDataMaximum = newValue.PositionDataMaximum;
                                    if (newValue.AngleDataMinimum != dataValue.AngleDataMinimum)
                                        dataValue.AngleDataMinimum = newValue.AngleDataMinimum;
                                    if (newValue.AngleDataMaximum != dataValue.AngleDataMaximum)
                                        dataValue.AngleDataMaximum = newValue.AngleDataMaximum;
                                }
                                break;
                            case DataModelWidgetType.SimpleBlinds:
                                {
                                    // SimpleBlinds has no slider value, so after the on-change cut
                                    // only slider visibility, range and IconSource are refreshed.
                                    if (newItem.Value is not SimpleBlindsWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not SimpleBlindsWidgetValueModel dataValue)
                                        break;

                                    if (newValue.PositionDown != null && newValue.PositionDown != dataValue.PositionDown)
                                        dataValue.PositionDown = newValue.PositionDown;
                                    if (newValue.PositionUp != null && newValue.PositionUp != dataValue.PositionUp)
                                        dataValue.PositionUp = newValue.PositionUp;
                                    if (newValue.PositionValue != null && newValue.PositionValue != dataValue.PositionValue)
                                        dataValue.PositionValue = newValue.PositionValue;
                                    // Progress is treated like the other live fields: applied on
                                    // every message when present.
                                    if (newValue.Progress != null && newValue.Progress != dataValue.Progress)
                                        dataValue.Progress = newValue.Progress;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.IsPositionSliderVisible != dataValue.IsPositionSliderVisible)
                                        dataValue.IsPositionSliderVisible = newValue.IsPositionSliderVisible;
                                    if (newValue.PositionDataMinimum != dataValue.PositionDataMinimum)
                                        dataValue.PositionDataMinimum = newValue.PositionDataMinimum;
                                    if (newValue.PositionDataMaximum != dataValue.PositionDataMaximum)
                                        dataValue.PositionDataMaximum = newValue.PositionDataMaximum;
                                    if (newValue.IconSource != dataValue.IconSource)
                                        dataValue.IconSource = newValue.IconSource;
                                }
                                break;
                            case DataModelWidgetType.Plug:
                                {
                                    // Plug: only the on state and the mode are live. Retained
                                    // messages add mode visibility and whether the mode can be
                                    // changed.
                                    if (newItem.Value is not PlugWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not PlugWidgetValueModel dataValue)
                                        break;

                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                }
                                break;
                            case DataModelWidgetType.AC:
                                {
                                    // AC: mode, current and requested temperature and the strength
                                    // and lamella modes are live. Precision, unit, range and the
                                    // visibility and changeability flags come only with retained
                                    // messages.
                                    if (newItem.Value is not ACWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not ACWidgetValueModel dataValue)
                                        break;

                                    if (newValue.AcMode != null && newValue.AcMode != dataValue.AcMode)
                                        dataValue.AcMode = newValue.AcMode;
                                    if (newValue.CurrentTemperature != null && newValue.CurrentTemperature != dataValue.CurrentTemperature)
                                        dataValue.CurrentTemperature = newValue.CurrentTemperature;
                                    if (newValue.TemperatureRequest != null && newValue.TemperatureRequest != dataValue.TemperatureRequest)
                                        dataValue.TemperatureRequest = newValue.TemperatureRequest;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;
                                    if (newValue.ModeStrength != null && newValue.ModeStrength != dataValue.ModeStrength)
                                        dataValue.ModeStrength = newValue.ModeStrength;
                                    if (newValue.ModeLamella != null && newValue.ModeLamella != dataValue.ModeLamella)
                                        dataValue.ModeLamella = newValue.ModeLamella;

                                    if (dataIsOnChange)
                                        break;
                                    // The requested-temperature slider keeps its value while
                                    // CurrentTemperatureSliderEditing is set on the existing
                                    // model.
                                    if (newValue.TemperatureRequest_SliderValue != dataValue.TemperatureRequest_SliderValue && !dataValue.CurrentTemperatureSliderEditing)
                                        dataValue.TemperatureRequest_SliderValue = newValue.TemperatureRequest_SliderValue;
                                    if (newValue.DecimalPrecision != dataValue.DecimalPrecision)
                                        dataValue.DecimalPrecision = newValue.DecimalPrecision;
                                    if (newValue.Unit != dataValue.Unit)
                                        dataValue.Unit = newValue.Unit;
                                    if (newValue.DataMinimum != dataValue.DataMinimum)
                                        dataValue.DataMinimum = newValue.DataMinimum;
                                    if (newValue.DataMaximum != dataValue.DataMaximum)
                                        dataValue.DataMaximum = newValue.DataMaximum;
                                    if (newValue.IsTemperatureRequestVisible != dataValue.IsTemperatureRequestVisible)
                                        dataValue.IsTemperatureRequestVisible = newValue.IsTemperatureRequestVisible;
                                    if (newValue.IsSliderVisible != dataValue.IsSliderVisible)
                                        dataValue.IsSliderVisible = newValue.IsSliderVisible;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                    if (newValue.IsModeStrengthVisible != dataValue.IsModeStrengthVisible)
                                        dataValue.IsModeStrengthVisible = newValue.IsModeStrengthVisible;
                                    if (newValue.IsModeStrengthChangeable != dataValue.IsModeStrengthChangeable)
                                        dataValue.IsModeStrengthChangeable = newValue.IsModeStrengthChangeable;
                                    if (newValue.IsModeLamellaVisible != dataValue.IsModeLamellaVisible)
                                        dataValue.IsModeLamellaVisible = newValue.IsModeLamellaVisible;
                                    if (newValue.IsModeLamellaChangeable != dataValue.IsModeLamellaChangeable)
                                        dataValue.IsModeLamellaChangeable = newValue.IsModeLamellaChangeable;
                                }
                                break;
                            case DataModelWidgetType.Ventilation:
                                {
                                    // Ventilation: on state, current value and requested value are
                                    // live, and the request slider is guarded by
                                    // CurrentValueSliderEditing on retained messages.
                                    if (newItem.Value is not VentilationWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not VentilationWidgetValueModel dataValue)
                                        break;

                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.CurrentValue != null && newValue.CurrentValue != dataValue.CurrentValue)
                                        dataValue.CurrentValue = newValue.CurrentValue;
                                    if (newValue.ValueRequest != null && newValue.ValueRequest != dataValue.ValueRequest)
                                        dataValue.ValueRequest = newValue.ValueRequest;
                                    // Mode has no null guard in this widget, so an incoming null
                                    // Mode replaces the existing one on every message.
                                    if (newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.ValueRequest_SliderValue != dataValue.ValueRequest_SliderValue && !dataValue.CurrentValueSliderEditing)
                                        dataValue.ValueRequest_SliderValue = newValue.ValueRequest_SliderValue;
                                    if (newValue.Unit != dataValue.Unit)
                                        dataValue.Unit = newValue.Unit;
                                    if (newValue.DataMinimum != dataValue.DataMinimum)
                                        dataValue.DataMinimum = newValue.DataMinimum;
                                    if (newValue.DataMaximum != dataValue.DataMaximum)
                                        dataValue.DataMaximum = newValue.DataMaximum;
                                    if (newValue.IsOnSwitchVisible != dataValue.IsOnSwitchVisible)
                                        dataValue.IsOnSwitchVisible = newValue.IsOnSwitchVisible;
                                    if (newValue.IsValueRequestVisible != dataValue.IsValueRequestVisible)
                                        dataValue.IsValueRequestVisible = newValue.IsValueRequestVisible;
                                    if (newValue.IsSliderVisible != dataValue.IsSliderVisible)
                                        dataValue.IsSliderVisible = newValue.IsSliderVisible;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                }
                                break;
                            case DataModelWidgetType.TimeSwitch:
                                {
                                    // TimeSwitch: dates, times, the yearly flag, each weekday and
                                    // the mode are live values. The picker values after the cut
                                    // are not overwritten while their picker is being edited.
                                    if (newItem.Value is not TimeSwitchWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not TimeSwitchWidgetValueModel dataValue)
                                        break;

                                    if (newValue.IsTurnedOn != null && newValue.IsTurnedOn != dataValue.IsTurnedOn)
                                        dataValue.IsTurnedOn = newValue.IsTurnedOn;
                                    if (newValue.StartDate != null && newValue.StartDate != dataValue.StartDate)
                                        dataValue.StartDate = newValue.StartDate;
                                    if (newValue.EndDate != null && newValue.EndDate != dataValue.EndDate)
                                        dataValue.EndDate = newValue.EndDate;
                                    if (newValue.StartTime != null && newValue.StartTime != dataValue.StartTime)
                                        dataValue.StartTime = newValue.StartTime;
                                    if (newValue.EndTime != null && newValue.EndTime != dataValue.EndTime)
                                        dataValue.EndTime = newValue.EndTime;
                                    if (newValue.Yearly != null && newValue.Yearly != dataValue.Yearly)
                                        dataValue.Yearly = newValue.Yearly;
                                    if (newValue.Monday != null && newValue.Monday != dataValue.Monday)
                                        dataValue.Monday = newValue.Monday;
                                    if (newValue.Tuesday != null && newValue.Tuesday != dataValue.Tuesday)
                                        dataValue.Tuesday = newValue.Tuesday;
                                    if (newValue.Wednesday != null && newValue.Wednesday != dataValue.Wednesday)
                                        dataValue.Wednesday = newValue.Wednesday;
                                    if (newValue.Thursday != null && newValue.Thursday != dataValue.Thursday)
                                        dataValue.Thursday = newValue.Thursday;
                                    if (newValue.Friday != null && newValue.Friday != dataValue.Friday)
                                        dataValue.Friday = newValue.Friday;
                                    if (newValue.Saturday != null && newValue.Saturday != dataValue.Saturday)
                                        dataValue.Saturday = newValue.Saturday;
                                    if (newValue.Sunday != null && newValue.Sunday != dataValue.Sunday)
                                        dataValue.Sunday = newValue.Sunday;
                                    if (newValue.Mode != null && newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;

                                    if (dataIsOnChange)
                                        break;
                                    // Each of the four pickers has its own editing flag, so
                                    // editing the start date still lets the end date, start time
                                    // and end time follow incoming values.
                                    if (newValue.StartDate_PickerValue != dataValue.StartDate_PickerValue && !dataValue.StartDatePickerEditing)
                                        dataValue.StartDate_PickerValue = newValue.StartDate_PickerValue;
                                    if (newValue.EndDate_PickerValue != dataValue.EndDate_PickerValue && !dataValue.EndDatePickerEditing)
                                        dataValue.EndDate_PickerValue = newValue.EndDate_PickerValue;
                                    if (newValue.StartTime_PickerValue != dataValue.StartTime_PickerValue && !dataValue.StartTimePickerEditing)
                                        dataValue.StartTime_PickerValue = newValue.StartTime_PickerValue;
                                    if (newValue.EndTime_PickerValue != dataValue.EndTime_PickerValue && !dataValue.EndTimePickerEditing)
                                        dataValue.EndTime_PickerValue = newValue.EndTime_PickerValue;
                                    if (newValue.IsStartTimeVisible != dataValue.IsStartTimeVisible)
                                        dataValue.IsStartTimeVisible = newValue.IsStartTimeVisible;
                                    if (newValue.IsEndTimeVisible != dataValue.IsEndTimeVisible)
                                        dataValue.IsEndTimeVisible = newValue.IsEndTimeVisible;
                                    if (newValue.IsStartDateVisible != dataValue.IsStartDateVisible)
                                        dataValue.IsStartDateVisible = newValue.IsStartDateVisible;
                                    if (newValue.IsEndDateVisible != dataValue.IsEndDateVisible)
                                        dataValue.IsEndDateVisible = newValue.IsEndDateVisible;
                                    if (newValue.IsDaysVisible != dataValue.IsDaysVisible)
                                        dataValue.IsDaysVisible = newValue.IsDaysVisible;
                                    // Mode is compared again here without a null guard. On
                                    // retained messages a null Mode is therefore copied even
                                    // though the guarded comparison above skipped it.
                                    if (newValue.Mode != dataValue.Mode)
                                        dataValue.Mode = newValue.Mode;
                                    if (newValue.IsModeVisible != dataValue.IsModeVisible)
                                        dataValue.IsModeVisible = newValue.IsModeVisible;
                                    if (newValue.IsModeChangeable != dataValue.IsModeChangeable)
                                        dataValue.IsModeChangeable = newValue.IsModeChangeable;
                                }
                                break;
                            case DataModelWidgetType.Chart:
                                {
                                    // Chart: the series, identifiers, height and legend labels are
                                    // live. Titles, axis text, range, visibility flags and bar
                                    // colours come only with retained messages.
                                    if (newItem.Value is not ChartWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not ChartWidgetValueModel dataValue)
                                        break;

                                    // The series are compared element by element with
                                    // SequenceEqual, so a new array with the same contents does
                                    // not replace the existing one.
                                    if (newValue.FirstDataSeries != null && !newValue.FirstDataSeries.SequenceEqual(dataValue.FirstDataSeries))
                                        dataValue.FirstDataSeries = newValue.FirstDataSeries;
                                    if (newValue.ComparismDataSeries != null && !newValue.ComparismDataSeries.SequenceEqual(dataValue.ComparismDataSeries))
                                        dataValue.ComparismDataSeries = newValue.ComparismDataSeries;
                                    if (newValue.DataSeriesIdentifier != null && !newValue.DataSeriesIdentifier.SequenceEqual(dataValue.DataSeriesIdentifier))
                                        dataValue.DataSeriesIdentifier = newValue.DataSeriesIdentifier;
                                    // ChartHeight is copied whenever it differs, for on-change
                                    // messages too.
                                    if (newValue.ChartHeight != dataValue.ChartHeight)
                                        dataValue.ChartHeight = newValue.ChartHeight;
                                    if (newValue.LegendLabels != null && !newValue.LegendLabels.SequenceEqual(dataValue.LegendLabels))
                                        dataValue.LegendLabels = newValue.LegendLabels;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.ChartTitle != dataValue.ChartTitle)
                                        dataValue.ChartTitle = newValue.ChartTitle;
                                    if (newValue.IdentifierAxisTitle != dataValue.IdentifierAxisTitle)
                                        dataValue.IdentifierAxisTitle = newValue.IdentifierAxisTitle;
                                    if (newValue.ValueAxisTitle != dataValue.ValueAxisTitle)
                                        dataValue.ValueAxisTitle = newValue.ValueAxisTitle;
                                    if (newValue.ValueAxisUnit != dataValue.ValueAxisUnit)
                                        dataValue.ValueAxisUnit = newValue.ValueAxisUnit;
                                    if (newValue.DataMinimum != dataValue.DataMinimum)
                                        dataValue.DataMinimum = newValue.DataMinimum;
                                    if (newValue.DataMaximum != dataValue.DataMaximum)
                                        dataValue.DataMaximum = newValue.DataMaximum;
                                    if (newValue.LegendVisible != dataValue.LegendVisible)
                                        dataValue.LegendVisible = newValue.LegendVisible;
                                    if (newValue.ValuesVisible != dataValue.ValuesVisible)
                                        dataValue.ValuesVisible = newValue.ValuesVisible;
                                    if (newValue.BarFillColor1 != dataValue.BarFillColor1)
                                        dataValue.BarFillColor1 = newValue.BarFillColor1;
                                    if (newValue.BarFillColor2 != dataValue.BarFillColor2)
                                        dataValue.BarFillColor2 = newValue.BarFillColor2;
                                }
                                break;
                            case DataModelWidgetType.ChargingStation:
                                {
                                    // ChargingStation: the status, power and energy values and the
                                    // three-phase arrays are live. The arrays are compared by
                                    // content, like the chart series.
                                    if (newItem.Value is not ChargingStationWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not ChargingStationWidgetValueModel dataValue)
                                        break;

                                    if (newValue.Status != null && newValue.Status != dataValue.Status)
                                        dataValue.Status = newValue.Status;
                                    if (newValue.BatteryLevel != null && newValue.BatteryLevel != dataValue.BatteryLevel)
                                        dataValue.BatteryLevel = newValue.BatteryLevel;
                                    if (newValue.CurrentPower != null && newValue.CurrentPower != dataValue.CurrentPower)
                                        dataValue.CurrentPower = newValue.CurrentPower;
                                    if (newValue.ThreePhaseMaxPower != null && !newValue.ThreePhaseMaxPower.SequenceEqual(dataValue.ThreePhaseMaxPower))
                                        dataValue.ThreePhaseMaxPower = newValue.ThreePhaseMaxPower;
                                    if (newValue.ThreePhaseCurrentPower != null && !newValue.ThreePhaseCurrentPower.SequenceEqual(dataValue.ThreePhaseCurrentPower))
                                        dataValue.ThreePhaseCurrentPower = newValue.ThreePhaseCurrentPower;
                                    if (newValue.ThreePhaseAmperage != null && !newValue.ThreePhaseAmperage.SequenceEqual(dataValue.ThreePhaseAmperage))
                                        dataValue.ThreePhaseAmperage = newValue.ThreePhaseAmperage;
                                    if (newValue.ThreePhaseVoltage != null && !newValue.ThreePhaseVoltage.SequenceEqual(dataValue.ThreePhaseVoltage))
                                        dataValue.ThreePhaseVoltage = newValue.ThreePhaseVoltage;
                                    if (newValue.ChargingTime != null && newValue.ChargingTime != dataValue.ChargingTime)
                                        dataValue.ChargingTime = newValue.ChargingTime;
                                    if (newValue.ChargingEnergy != null && newValue.ChargingEnergy != dataValue.ChargingEnergy)
                                        dataValue.ChargingEnergy = newValue.ChargingEnergy;
                                    if (newValue.StartCharging != null && newValue.StartCharging != dataValue.StartCharging)
                                        dataValue.StartCharging = newValue.StartCharging;
                                    if (newValue.StopCharging != null && newValue.StopCharging != dataValue.StopCharging)
                                        dataValue.StopCharging = newValue.StopCharging;

                                    if (dataIsOnChange)
                                        break;
                                    // Only the reserve button and the visibility of phases 2 and 3
                                    // wait for retained messages.
                                    if (newValue.IsReserveButtonVisible != dataValue.IsReserveButtonVisible)
                                        dataValue.IsReserveButtonVisible = newValue.IsReserveButtonVisible;
                                    if (newValue.IsPhase2Visible != dataValue.IsPhase2Visible)
                                        dataValue.IsPhase2Visible = newValue.IsPhase2Visible;
                                    if (newValue.IsPhase3Visible != dataValue.IsPhase3Visible)
                                        dataValue.IsPhase3Visible = newValue.IsPhase3Visible;
                                }
                                break;
                            case DataModelWidgetType.EnergyMonitoring:
                                {
                                    // EnergyMonitoring: both the values and their unit arrays are
                                    // live, so a unit change shows up even in on-change messages.
                                    // Only the visibility of phases 2 and 3 waits for the retained
                                    // form.
                                    if (newItem.Value is not EnergyMonitoringWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not EnergyMonitoringWidgetValueModel dataValue)
                                        break;

                                    if (newValue.Status != null && newValue.Status != dataValue.Status)
                                        dataValue.Status = newValue.Status;
                                    if (newValue.ThreePhaseMaxPower != null && !newValue.ThreePhaseMaxPower.SequenceEqual(dataValue.ThreePhaseMaxPower))
                                        dataValue.ThreePhaseMaxPower = newValue.ThreePhaseMaxPower;
                                    if (newValue.ThreePhaseCurrentPower != null && !newValue.ThreePhaseCurrentPower.SequenceEqual(dataValue.ThreePhaseCurrentPower))
                                        dataValue.ThreePhaseCurrentPower = newValue.ThreePhaseCurrentPower;
                                    if (newValue.ThreePhasePowerUnits != null && !newValue.ThreePhasePowerUnits.SequenceEqual(dataValue.ThreePhasePowerUnits))
                                        dataValue.ThreePhasePowerUnits = newValue.ThreePhasePowerUnits;
                                    if (newValue.ThreePhaseAmperage != null && !newValue.ThreePhaseAmperage.SequenceEqual(dataValue.ThreePhaseAmperage))
                                        dataValue.ThreePhaseAmperage = newValue.ThreePhaseAmperage;
                                    if (newValue.ThreePhaseAmperageUnits != null && !newValue.ThreePhaseAmperageUnits.SequenceEqual(dataValue.ThreePhaseAmperageUnits))
                                        dataValue.ThreePhaseAmperageUnits = newValue.ThreePhaseAmperageUnits;
                                    if (newValue.ThreePhaseVoltage != null && !newValue.ThreePhaseVoltage.SequenceEqual(dataValue.ThreePhaseVoltage))
                                        dataValue.ThreePhaseVoltage = newValue.ThreePhaseVoltage;
                                    if (newValue.ThreePhaseVoltageUnits != null && !newValue.ThreePhaseVoltageUnits.SequenceEqual(dataValue.ThreePhaseVoltageUnits))
                                        dataValue.ThreePhaseVoltageUnits = newValue.ThreePhaseVoltageUnits;
                                    if (newValue.PowerQualityFactor != null && newValue.PowerQualityFactor != dataValue.PowerQualityFactor)
                                        dataValue.PowerQualityFactor = newValue.PowerQualityFactor;
                                    if (newValue.CurrentPower != null && newValue.CurrentPower != dataValue.CurrentPower)
                                        dataValue.CurrentPower = newValue.CurrentPower;
                                    if (newValue.PowerUnit != null && newValue.PowerUnit != dataValue.PowerUnit)
                                        dataValue.PowerUnit = newValue.PowerUnit;
                                    if (newValue.Energy != null && newValue.Energy != dataValue.Energy)
                                        dataValue.Energy = newValue.Energy;
                                    if (newValue.EnergyUnit != null && newValue.EnergyUnit != dataValue.EnergyUnit)
                                        dataValue.EnergyUnit = newValue.EnergyUnit;

                                    if (dataIsOnChange)
                                        break;
                                    if (newValue.IsPhase2Visible != dataValue.IsPhase2Visible)
                                        dataValue.IsPhase2Visible = newValue.IsPhase2Visible;
                                    if (newValue.IsPhase3Visible != dataValue.IsPhase3Visible)
                                        dataValue.IsPhase3Visible = newValue.IsPhase3Visible;
                                }
                                break;
                            case DataModelWidgetType.General:
                                {
                                    // General widget with three values. Value1 is a flag that a
                                    // tap toggles, and Value2 and Value3 each have up and down
                                    // flags, a slider, units and a range.
                                    if (newItem.Value is not GeneralWidgetValueModel newValue)
                                        break;
                                    if (dataItem.Value is not GeneralWidgetValueModel dataValue)
                                        break;

                                    if (newValue.Value1 != null && newValue.Value1 != dataValue.Value1)
                                        dataValue.Value1 = newValue.Value1;
                                    if (newValue.Value2Down != null && newValue.Value2Down != dataValue.Value2Down)
                                        dataValue.Value2Down = newValue.Value2Down;
                                    if (newValue.Value2Up != null && newValue.Value2Up != dataValue.Value2Up)
                                        dataValue.Value2Up = newValue.Value2Up;
                                    if (newValue.Value2 != null && newValue.Value2 != dataValue.Value2)
                                        dataValue.Value2 = newValue.Value2;
                                    if (newValue.Value3Down != null && newValue.Value3Down != dataValue.Value3Down)
                                        dataValue.Value3Down = newValue.Value3Down;
                                    if (newValue.Value3Up != null && newValue.Value3Up != dataValue.Value3Up)
                                        dataValue.Value3Up = newValue.Value3Up;
                                    if (newValue.Value3 != null && newValue.Value3 != dataValue.Value3)
                                        dataValue.Value3 = newValue.Value3;
                                    // Mode1 has no null guard, unlike Mode2 and Mode3, so an
                                    // incoming null Mode1 is copied.
                                    if (newValue.Mode1 != dataValue.Mode1)
                                        dataValue.Mode1 = newValue.Mode1;
                                    if (newValue.Mode2 != null && newValue.Mode2 != dataValue.Mode2)
                                        dataValue.Mode2 = newValue.Mode2;
                                    if (newValue.Mode3 != null && newValue.Mode3 != dataValue.Mode3)
                                        dataValue.Mode3 = newValue.Mode3;

                                    if (dataIsOnChange)
                                        break;
                                    // The Value2 and Value3 sliders each keep their value while
                                    // their own editing flag is set.
                                    if (newValue.Value2_SliderValue != dataValue.Value2_SliderValue && !dataValue.Value2SliderEditing)
                                        dataValue.Value2_SliderValue = newValue.Value2_SliderValue;
                                    if (newValue.Value3_SliderValue != dataValue.Value3_SliderValue && !dataValue.Value3SliderEditing)
                                        dataValue.Value3_SliderValue = newValue.Value3_SliderValue;
                                    if (newValue.IsMode1Visible != dataValue.IsMode1Visible)
                                        dataValue.IsMode1Visible = newValue.IsMode1Visible;
                                    if (newValue.IsMode1Changeable != dataValue.IsMode1Changeable)
                                        dataValue.IsMode1Changeable = newValue.IsMode1Changeable;
                                    if (newValue.IsMode2Visible != dataValue.IsMode2Visible)
                                        dataValue.IsMode2Visible = newValue.IsMode2Visible;
                                    if (newValue.IsMode2Changeable != dataValue.IsMode2Changeable)
                                        dataValue.IsMode2Changeable = newValue.IsMode2Changeable;
                                    if (newValue.IsMode3Visible != dataValue.IsMode3Visible)
                                        dataValue.IsMode3Visible = newValue.IsMode3Visible;
                                    if (newValue.IsMode3Changeable != dataValue.IsMode3Changeable)
                                        dataValue.IsMode3Changeable = newValue.IsMode3Changeable;
                                    if (newValue.Value2Unit != dataValue.Value2Unit)
                                        dataValue.Value2Unit = newValue.Value2Unit;
                                    if (newValue.Value3Unit != dataValue.Value3Unit)
                                        dataValue.Value3Unit = newValue.Value3Unit;
                                    if (newValue.Value2DataMaximum != dataValue.Value2DataMaximum)
                                        dataValue.Value2DataMaximum = newValue.Value2DataMaximum;
                                    if (newValue.Value2DataMinimum != dataValue.Value2DataMinimum)
                                        dataValue.Value2DataMinimum = newValue.Value2DataMinimum;
                                    if (newValue.Value3DataMaximum != dataValue.Value3DataMaximum)
                                        dataValue.Value3DataMaximum = newValue.Value3DataMaximum;
                                    if (newValue.Value3DataMinimum != dataValue.Value3DataMinimum)
                                        dataValue.Value3DataMinimum = newValue.Value3DataMinimum;
                                    if (newValue.Icon != dataValue.Icon)
                                        dataValue.Icon = newValue.Icon;
                                    if (newValue.IsValue1SwitchVisible != dataValue.IsValue1SwitchVisible)
                                        dataValue.IsValue1SwitchVisible = newValue.IsValue1SwitchVisible;
                                    if (newValue.IsValue2Visible != dataValue.IsValue2Visible)
                                        dataValue.IsValue2Visible = newValue.IsValue2Visible;
                                    if (newValue.IsValue3Visible != dataValue.IsValue3Visible)
                                        dataValue.IsValue3Visible = newValue.IsValue3Visible;
                                    if (newValue.IsValue2SliderVisible != dataValue.IsValue2SliderVisible)
                                        dataValue.IsValue2SliderVisible = newValue.IsValue2SliderVisible;
                                    if (newValue.IsValue3SliderVisible != dataValue.IsValue3SliderVisible)
                                        dataValue.IsValue3SliderVisible = newValue.IsValue3SliderVisible;
                                    if (newValue.IsValue2SliderValuesVisible != dataValue.IsValue2SliderValuesVisible)
                                        dataValue.IsValue2SliderValuesVisible = newValue.IsValue2SliderValuesVisible;
                                    if (newValue.IsValue3SliderValuesVisible != dataValue.IsValue3SliderValuesVisible)
                                        dataValue.IsValue3SliderValuesVisible = newValue.IsValue3SliderValuesVisible;
                                    if (newValue.IsValue2SliderButtonsVisible != dataValue.IsValue2SliderButtonsVisible)
                                        dataValue.IsValue2SliderButtonsVisible = newValue.IsValue2SliderButtonsVisible;
                                    if (newValue.IsValue3SliderButtonsVisible != dataValue.IsValue3SliderButtonsVisible)
                                        dataValue.IsValue3SliderButtonsVisible = newValue.IsValue3SliderButtonsVisible;
                                    if (newValue.IsValue2SliderButtonsInverted != dataValue.IsValue2SliderButtonsInverted)
                                        dataValue.IsValue2SliderButtonsInverted = newValue.IsValue2SliderButtonsInverted;
                                    if (newValue.IsValue3SliderButtonsInverted != dataValue.IsValue3SliderButtonsInverted)
                                        dataValue.IsValue3SliderButtonsInverted = newValue.IsValue3SliderButtonsInverted;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // A name not yet in Data is appended at the end on the main thread, so new
                        // rows appear in payload order after the existing ones.
                        await MainThread.InvokeOnMainThreadAsync(() => Data.Add(newItem));
                    }
                }

                // DataReceived, NotDataReceived and the select icon are derived from Data and
                // raise no change on their own, so they are raised here once the merge is done.
                SelectToolbarIcon = GetSelectionIcon();
                OnPropertyChanged(nameof(DataReceived));
                OnPropertyChanged(nameof(NotDataReceived));
                // A successful merge hides any error banner left by an earlier failing payload.
                ShowError = false;
            }
            catch (JsonSerializationException ex)
            {
                // C# requires the more specific catches to come before the general one. Each catch
                // shows a red toast whose Details action opens an alert with the exception text,
                // then sets a matching ErrorMessage and shows the banner.
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListErrorUpdatingData, Colors.Red, Colors.White, 1,
                    () => NavigationService.GetInstance().ShowAlert("Serialization Error", ex.Message, Resources.Localization.LocalizationV2.LOCOkButton),
                    "Details");
                ErrorMessage = Resources.Localization.LocalizationV2.LOCDataListSerializationError;
                ShowError = true;
            }
            catch (FormatException ex)
            {
                // A FormatException gets the same toast as above but its own alert title and error
                // message.
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListErrorUpdatingData, Colors.Red, Colors.White, 1,
                    () => NavigationService.GetInstance().ShowAlert("Format Error", ex.Message, Resources.Localization.LocalizationV2.LOCOkButton),
                    "Details");
                ErrorMessage = Resources.Localization.LocalizationV2.LOCDataListFormatError;
                ShowError = true;
            }
            catch (Exception ex)
            {
                // Any other exception uses the generic title and error message, which are also the
                // defaults of ErrorMessage.
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListErrorUpdatingData, Colors.Red, Colors.White, 1,
                    () => NavigationService.GetInstance().ShowAlert("Error", ex.Message, Resources.Localization.LocalizationV2.LOCOkButton),
                    "Details");
                ErrorMessage = Resources.Localization.LocalizationV2.LOCDataListSomethingWentWrong;
                ShowError = true;
            }
            finally
            {
                // Always clears the guard, even after an exception, so the next payload is
                // processed.
                dataProcessing = false;
            }
        }

        /// <summary>
        /// Runs on each appearance of the page. It attaches the three service events, reads the
        /// connection state, starts the heartbeat, subscribes and announces the device as active,
        /// then registers the messenger handlers. PageDisappearing undoes these steps, so the two
        /// calls must alternate, or the service events would get a second copy of each handler.
        /// </summary>
        [RelayCommand]
        public async Task PageAppearing()
        {
            ViewEnabled = true;

            mqttService.DataReceived += MqttService_DataReceived;
            mqttService.ConnectionClosed += MqttService_ConnectionClosed;
            mqttService.ConnectionOpened += MqttService_ConnectionOpened;
            // The connection may have closed or opened while the page was hidden.
            IsDisconnected = !mqttService.IsConnected;
            // The busy state follows disconnection until ConnectionOpened clears it.
            IsBusy = IsDisconnected;
            // With a due time of 0, the first heartbeat is sent at once and then one is sent every
            // 1000 ms.
            timerHeartbeat = new Timer(TimerHeartbeat_elapsed, null, 0, 1000);

            try
            {
                // Subscribing comes first. If it throws, SendDeviceActive is skipped and only the
                // subscribe error toast is shown.
                await mqttService.SubscribeToData(DeviceName, StreamName);
                await mqttService.SendDeviceActive(DeviceName, StreamName);
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListErrorSubscribing, Colors.Red, Colors.White, 1);
            }

            // WeakReferenceMessenger throws when the same recipient registers twice for one
            // message type, so each registration is guarded with IsRegistered.
            if (!WeakReferenceMessenger.Default.IsRegistered<TriggerSendCommandMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<TriggerSendCommandMessage>(this, async (r, m) =>
                {
                    // Any sender of TriggerSendCommandMessage has its key and value sent as a
                    // command for this device and stream, through the same toast reporting as the
                    // page's own commands.
                    await SendRxCommand(m.Value.Key, m.Value.Value);
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<PopupOpenedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<PopupOpenedMessage>(this, (r, m) =>
                {
                    // Locks the page while a popup is open. PopupClosedMessage or the next
                    // PageAppearing turns it back on.
                    ViewEnabled = false;
                });
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<PopupClosedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<PopupClosedMessage>(this, (r, m) =>
                {
                    ViewEnabled = true;
                });
            }
        }

        /// <summary>
        /// Detaches everything PageAppearing attached. Data handling stops first, then the
        /// heartbeat timer is paused with Change(Infinite, Infinite) and the connection and
        /// messenger handlers are removed.
        /// </summary>
        [RelayCommand]
        public async Task PageDisappearing()
        {
            mqttService.DataReceived -= MqttService_DataReceived;
            timerHeartbeat.Change(Timeout.Infinite, Timeout.Infinite);
            // The connection handlers are attached again by PageAppearing.
            mqttService.ConnectionOpened -= MqttService_ConnectionOpened;
            mqttService.ConnectionClosed -= MqttService_ConnectionClosed;
            // Unregistering here lets PageAppearing pass its IsRegistered checks and register
            // fresh handlers next time.
            WeakReferenceMessenger.Default.Unregister<TriggerSendCommandMessage>(this);
            WeakReferenceMessenger.Default.Unregister<PopupOpenedMessage>(this);
            WeakReferenceMessenger.Default.Unregister<PopupClosedMessage>(this);

            try
            {
                // A failure to unsubscribe is ignored, because the page is leaving either way.
                await mqttService.UnsubscribeFromData(DeviceName, StreamName);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// The checks run in this order: graph mode, undefined value, nested struct, widget,
        /// read-only, then the runtime value type. A read-only string[] skips the read-only alert
        /// and reaches the last branch. A writable value of a type not listed passes every branch
        /// and does nothing.
        /// </summary>
        [RelayCommand]
        public async Task DataModelTapped(DataModel item)
        {
            // Rows without a value ignore taps, so no later branch has to handle a null Value.
            if (item == null || item.Value == null)
                return;

            // In graph mode a tap only toggles selection for rows that show the selection
            // checkbox, then refreshes the toolbar icon. Every other tap is ignored.
            if (GraphModeEnabled)
            {
                if (item.MultiSelectVisible)
                {
                    item.IsSelected = !item.IsSelected;
                    SwitchToggled();
                }
                return;
            }

            // An undefined value is only shown, as its ToString text. A nested struct opens a new
            // DataView with a fresh view model that shares this MQTT service and uses the row's
            // FullyQualifiedName as its path, so each level one step deeper goes down one struct.
            if (item.Value is CustomUndefinedObject)
                NavigationService.GetInstance().ShowAlert(Resources.Localization.LocalizationV2.LOCDataListDataUndefined, item.Value.ToString(), Resources.Localization.LocalizationV2.LOCOkButton);
            else if (item.ValueType == DataModelValueType.NestedStruct)
                await NavigationService.GetInstance().PushAsync(new DataView() { BindingContext = new DataViewModel(mqttService, DeviceName, StreamName, item.FullyQualifiedName), Title = item.DisplayName }, true);
            else if (item.ValueType == DataModelValueType.Widget)
            {
                // Read-only widgets ignore taps.
                if (item.ReadOnly)
                    return;

                // A tap on a widget sends the negation of its main flag to a member under the
                // widget's path. For example, Main.Kitchen.Light with IsTurnedOn true sends false
                // to Main.Kitchen.Light.bLight. Types listed with a bare break have no tap action.
                switch (item.WidgetType)
                {
                    case DataModelWidgetType.SimpleBlinds:
                        break;
                    case DataModelWidgetType.AC:
                        break;
                    case DataModelWidgetType.Chart:
                        break;
                    case DataModelWidgetType.ChargingStation:
                        break;
                    case DataModelWidgetType.EnergyMonitoring:
                        break;
                    case DataModelWidgetType.Lighting:
                        if (item.Value is LightingWidgetValueModel lightingValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bLight", !lightingValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.RGBW:
                        if (item.Value is RGBWidgetValueModel rgbwValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bLight", !rgbwValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.LED:
                        if (item.Value is Models.WidgetModels.LEDWidgetValueModel ledValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bOn", !ledValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.Blinds:
                        // Blinds toggle their Active flag through the bActive member, not an on
                        // state.
                        if (item.Value is BlindsWidgetValueModel blindsValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bActive", !blindsValue.Active);
                        break;
                    case DataModelWidgetType.Plug:
                        if (item.Value is PlugWidgetValueModel plugValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bOn", !plugValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.Ventilation:
                        if (item.Value is VentilationWidgetValueModel ventilationValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bOn", !ventilationValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.TimeSwitch:
                        if (item.Value is TimeSwitchWidgetValueModel timeSwitchValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bOn", !timeSwitchValue.IsTurnedOn);
                        break;
                    case DataModelWidgetType.General:
                        if (item.Value is GeneralWidgetValueModel generalValue)
                            await SendRxCommand(item.FullyQualifiedName + ".bValue1", !generalValue.Value1);
                        break;
                    default:
                        break;
                }
            }
            else if (item.ReadOnly && item.Value is not string[])
                NavigationService.GetInstance().ShowAlert(item.DisplayName, item.Value.ToString() + " " + item.Unit, Resources.Localization.LocalizationV2.LOCOkButton);
            else if (item.Value is string)
            {
                // A writable string opens a text prompt filled with the current value. OK sends
                // the typed text unchanged to the row's FullyQualifiedName. The popup is built and
                // shown on the main thread.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    PromptPopup prompt = new PromptPopup(item.DisplayName, item.Value.ToString(), Resources.Localization.LocalizationV2.LOCOkButton, Resources.Localization.LocalizationV2.LOCCancelButton, Keyboard.Text);
                    prompt.okButtonClicked += async (_, e) => await SendRxCommand(item.FullyQualifiedName, (e as PromptEventArgs).Text);
                    NavigationService.GetInstance().ShowPopup(prompt);
                });
            }
            else if ((item.Value is int) || (item.Value is long))
            {
                // Integers use a numeric prompt but are parsed as double in the current culture
                // and cut toward zero by the long cast: 12.7 sends 12 and -3.9 sends -3. Text that
                // does not parse sends nothing.
                PromptPopup prompt = new PromptPopup(item.DisplayName, item.Value.ToString(), Resources.Localization.LocalizationV2.LOCOkButton, Resources.Localization.LocalizationV2.LOCCancelButton, Keyboard.Numeric);
                prompt.okButtonClicked += async (_, e) =>
                {
                    if (double.TryParse((e as PromptEventArgs).Text, out double result))
                        await SendRxCommand(item.FullyQualifiedName, (long)result);
                };
                NavigationService.GetInstance().ShowPopup(prompt);
            }
            else if (item.Value is double)
            {
                // Doubles send the parsed value as it is. Input that does not parse is dropped
                // without a message.
                PromptPopup prompt = new PromptPopup(item.DisplayName, item.Value.ToString(), Resources.Localization.LocalizationV2.LOCOkButton, Resources.Localization.LocalizationV2.LOCCancelButton, Keyboard.Numeric);
                prompt.okButtonClicked += async (_, e) =>
                {
                    if (double.TryParse((e as PromptEventArgs).Text, out double result))
                        await SendRxCommand(item.FullyQualifiedName, result);
                };
                NavigationService.GetInstance().ShowPopup(prompt);
            }
            else if (item.Value is bool boolValue)
            {
                // When neither boolean setting is on, a TRUE/FALSE action sheet is shown on the
                // main thread. bool.TryParse ignores case, and any result other than true or false
                // sends nothing. Otherwise the tap sends the negated value at once.
                if (!Settings.ToggleBoolean && !Settings.DisplayBooleansAsSwitch)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        if (bool.TryParse(await NavigationService.GetInstance().ShowActionSheet(item.DisplayName, new List<string>() { "TRUE", "FALSE" }, Resources.Localization.LocalizationV2.LOCCancelButton), out bool result))
                            await SendRxCommand(item.FullyQualifiedName, result);
                    });
                }
                else
                    await SendRxCommand(item.FullyQualifiedName, !boolValue);
            }
            else if (item.Value is string[] items)
            {
                // String arrays are shown joined with commas, for example "a, b, c", whether or
                // not they are read-only.
                NavigationService.GetInstance().ShowAlert(item.DisplayName, string.Join(", ", items), Resources.Localization.LocalizationV2.LOCOkButton);
            }
        }

        /// <summary>
        /// Computed from Data.Count, so MqttService_DataReceived raises this name and
        /// NotDataReceived by hand after each merge. NotDataReceived gives bindings the inverse.
        /// </summary>
        public bool DataReceived { get { return Data.Count > 0; } }
        public bool NotDataReceived { get { return !DataReceived; } }

        /// <summary>
        /// Cleared after each successful merge and set by each catch block in
        /// MqttService_DataReceived.
        /// </summary>
        public bool ShowError
        {
            get { return showError; }
            set { showError = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Holds the formatted string, not a DateTime, so the view binds to it directly.
        /// </summary>
        public string Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Ignores null and values equal to the current one, so the frequent calls from
        /// GetSelectionIcon raise a change only when the icon really switches.
        /// </summary>
        public string SelectToolbarIcon
        {
            get { return selectToolbarIcon; }
            set { if (value != null && selectToolbarIcon != value) { selectToolbarIcon = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// This class only reads the initial value. Any other writer sets it through this notifying
        /// setter.
        /// </summary>
        public string QrCodeToolbarIcon
        {
            get { return qrCodeToolbarIcon; }
            set { qrCodeToolbarIcon = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Hidden in graph mode. Here only the GraphModeEnabled setter raises its change, so a
        /// change to Settings.EnableQrCodeButton shows up when graph mode next changes.
        /// </summary>
        public bool QrCodeButtonIsVisible
        {
            get { return Settings.EnableQrCodeButton && !GraphModeEnabled; }
        }

        /// <summary>
        /// Recomputes the select icon after a selection change. DataModelTapped also calls it, so
        /// the icon turns to play as soon as any row is selected and back to cancel when none is.
        /// </summary>
        [RelayCommand]
        public void SwitchToggled()
        {
            SelectToolbarIcon = GetSelectionIcon();
        }

        /// <summary>
        /// One toolbar button with three meanings, as set by GetSelectionIcon. The list icon turns
        /// graph mode on, the cancel icon with nothing selected turns it off, and the play icon
        /// opens the graph page with the selected rows. Opening the graph page leaves graph mode on
        /// and keeps the selection.
        /// </summary>
        [RelayCommand]
        public async Task SelectToolbarItem()
        {
            if (GraphModeEnabled)
            {
                if (Data.Any(x => x.IsSelected))
                {
                    List<DataModel> values = Data.Where(x => x.IsSelected).ToList();
                    // The graph page gets its own view model with the same service, device, stream
                    // and path, plus a snapshot list of the selected rows taken at this moment.
                    await NavigationService.GetInstance().PushAsync(new GraphView() { BindingContext = new GraphViewModel(mqttService, DeviceName, StreamName, values, NestedStructPath) }, true);
                    return;
                }
            }

            // Toggled only when nothing is selected, or when graph mode was off. Without a
            // selection the play action is never reached.
            GraphModeEnabled = !GraphModeEnabled;
            SelectToolbarIcon = GetSelectionIcon();
            foreach (var item in Data)
            {
                // Only plain values and boolean-switch values get the selection checkbox.
                // IsSelected itself is not reset when graph mode is turned off.
                if (item.ValueType == DataModelValueType.Value || item.ValueType == DataModelValueType.Value_BoolSwitch)
                    item.MultiSelectVisible = GraphModeEnabled;
            }
        }

        [RelayCommand]
        public void QrCodeToolbarItem()
        {
            // Builds a deep link to this device with spaces in the device name written as %20. On
            // nested pages it also adds the struct path with dots turned into dashes: device "My
            // Device" and path "Main.Rooms" give device=My%20Device&data=Main-Rooms.
            if (string.IsNullOrEmpty(NestedStructPath))
                NavigationService.GetInstance().ShowPopup(new QrPreviewPopup($"tciotcommunicator://v1/navigate&device={DeviceName.Replace(" ", "%20")}"));
            else
                NavigationService.GetInstance().ShowPopup(new QrPreviewPopup($"tciotcommunicator://v1/navigate&device={DeviceName.Replace(" ", "%20")}&data={NestedStructPath.Replace(".", "-")}"));
        }

        /// <summary>
        /// Raises its inverse and the visibility of the QR button together with itself, because
        /// both are computed from this flag.
        /// </summary>
        public bool GraphModeEnabled
        {
            get { return graphModeEnabled; }
            set { graphModeEnabled = value; OnPropertyChanged(); OnPropertyChanged(nameof(NotGraphModeEnabled)); OnPropertyChanged(nameof(QrCodeButtonIsVisible)); }
        }

        /// <summary>
        /// Inverse of GraphModeEnabled for bindings, raised by that property's setter.
        /// </summary>
        public bool NotGraphModeEnabled { get { return !GraphModeEnabled; } }

        /// <summary>
        /// Shared exit point for all commands: it sends to this device and stream and reports the
        /// result as a short green or red toast. Exceptions end here, so prompt handlers, widget
        /// taps and the messenger callback never see a failure.
        /// </summary>
        private async Task SendRxCommand(string valueName, object value)
        {
            try
            {
                await mqttService.SendCommand(DeviceName, StreamName, valueName, value);
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListCommandSent, Colors.Green, Colors.White, 1);
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(Resources.Localization.LocalizationV2.LOCDataListCommandSendError, Colors.Red, Colors.White, 1);
            }
        }

        /// <summary>
        /// Gives the list icon when graph mode is off. With graph mode on, it gives the play icon
        /// once any row is selected and the cancel icon while none is.
        /// </summary>
        private string GetSelectionIcon()
        {
            if (GraphModeEnabled)
            {
                if (Data != null)
                {
                    if (Data.Any(x => x.IsSelected))
                        return "ic_play_arrow.png";
                }
                return "ic_cancel.png";
            }
            else
                return "ic_list.png";
        }

        /// <summary>
        /// The horizontal and vertical alignments are separate notifying properties, so a swipe
        /// changes only one axis and the other keeps its last corner.
        /// </summary>
        public LayoutOptions QrCodeButtonHorizontalOptions
        {
            get { return qrCodeButtonHorizontalOptions; }
            set { qrCodeButtonHorizontalOptions = value; OnPropertyChanged(); }
        }

        public LayoutOptions QrCodeButtonVerticalOptions
        {
            get { return qrCodeButtonVerticalOptions; }
            set { qrCodeButtonVerticalOptions = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Moves the QR button toward the swipe. Left and Right set the horizontal alignment and Up
        /// and Down the vertical one, each to Start or End, so a Left swipe followed by an Up swipe
        /// puts it top-left. Other strings and non-string parameters are ignored.
        /// </summary>
        [RelayCommand]
        public void SwipeGesture(object direction)
        {
            if (direction is string dir)
            {
                if (dir == "Left")
                    QrCodeButtonHorizontalOptions = new LayoutOptions(LayoutAlignment.Start, false);
                else if (dir == "Right")
                    QrCodeButtonHorizontalOptions = new LayoutOptions(LayoutAlignment.End, false);
                else if (dir == "Up")
                    QrCodeButtonVerticalOptions = new LayoutOptions(LayoutAlignment.Start, false);
                else if (dir == "Down")
                    QrCodeButtonVerticalOptions = new LayoutOptions(LayoutAlignment.End, false);
            }
        }
    }
}
