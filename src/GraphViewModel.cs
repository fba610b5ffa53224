/*
 * Plots live values for a chosen set of data fields of one device stream as line series, and shows
 * a QR code that links back to this view. The constructor builds one axis per direction and calls
 * ReloadChart, which creates one value collection and one line series per monitored field, keyed
 * by field name. While the page is visible, each incoming MQTT message is parsed and matching
 * field values are appended to those collections, and a one-second timer sends heartbeats. Axis
 * limit changes drive the zoom flag, and theme changes recolor the axes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public partial class GraphViewModel : MvvmHelpers.BaseViewModel
    {
        #region Private Members

        private readonly MqttService mqttService;
        /// <summary>
        /// Maps each monitored field name to the collection bound as that series' Values;
        /// ReloadChart fills it and MqttService_DataReceived appends to it.
        /// </summary>
        private readonly Dictionary<string, ObservableCollection<double>> _observableValues;

        private System.Threading.Timer timerHeartbeat;

        /// <summary>
        /// Runs on a thread-pool timer thread each period and sends a heartbeat for the current
        /// device and stream.
        /// </summary>
        private async void TimerHeartbeat_elapsed(object state) => await mqttService.SendDeviceHeartbeat(DeviceName, StreamName);

        #endregion

        #region Public Members

        private IEnumerable<DataModel> MonitoredData { get; set; }

        private string NestedStructName { get; set; }

        private string DeviceName { get; set; }

        private string StreamName { get; set; }

        public bool UserIsZooming { get; set; }

        /// <summary>
        /// Fixed at construction: 1 when the smoothing setting is on, otherwise 0, and applied to
        /// every series ReloadChart creates.
        /// </summary>
        private double LineSmoothness { get; set; }

        public Axis[] XAxisList { get; set; }

        public Axis[] YAxisList { get; set; }

        public ObservableCollection<ISeries> Series { get; set; }

        public GraphViewModel(MqttService mqttService, string deviceName, string streamName, IEnumerable<DataModel> values, string nestedStructName)
        {
            this.mqttService = mqttService;
            _observableValues = [];
            DeviceName = deviceName;
            Title = string.Format(Resources.Localization.LocalizationV2.LOCGraphTitle, deviceName);
            StreamName = streamName;
            MonitoredData = values;
            NestedStructName = nestedStructName;
            Series = [];
            // The axes must exist before ThemeChanged and the PropertyChanged subscriptions below,
            // which read the first element of each list.
            XAxisList = [new Axis()];
            YAxisList = [new Axis()];
            LineSmoothness = Settings.GraphSmooth ? 1 : 0;

            ThemeChanged();
            AppThemeHelper.Instance.ThemeChanged += AppThemeHelper_ThemeChanged;
            XAxisList.First().PropertyChanged += Chart_PropertyChanged;
            YAxisList.First().PropertyChanged += Chart_PropertyChanged;

            ReloadChart();
        }

        /// <summary>
        /// Each read builds a new frame whose stroke is white in dark theme and black otherwise, so
        /// a property change notification makes bindings pick up the current theme.
        /// </summary>
        public static DrawMarginFrame DrawMarginFrame => new()
        {
            Stroke = new SolidColorPaint(AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? SKColors.White : SKColors.Black)
        };

        public static SolidColorPaint LegendPaint => new()
        {
            Color = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? SKColors.White : SKColors.Black
        };

        #endregion

        #region Commands

        private Command pageDisappearingCommand;
        private Command reloadGraphCommand;
        private Command resetZoomCommand;
        private Command qrCodeToolbarItemCommand;

        [RelayCommand]
        public async Task PageAppearing()
        {
            try
            {
                // The handler is attached before subscribing, so values that arrive right after
                // the subscription are plotted.
                mqttService.DataReceived += MqttService_DataReceived;

                // Due time 0 and period 1000 ms: the first heartbeat is sent at once, then one
                // each second until PageDisappearingCommand stops the timer.
                timerHeartbeat = new System.Threading.Timer(TimerHeartbeat_elapsed, null, 0, 1000);

                await mqttService.SubscribeToData(DeviceName, StreamName);
                await mqttService.SendDeviceActive(DeviceName, StreamName);
            }
            catch (Exception)
            {
                // On failure the handler and timer stay active; only the toast reports the error.
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCDataListErrorSubscribing, Colors.Red, Colors.White, 1);
            }
        }

        public Command PageDisappearingCommand => pageDisappearingCommand ??= new Command(async (obj) =>
        {
            mqttService.DataReceived -= MqttService_DataReceived;
            // Both arguments -1 (infinite) suspend the timer without disposing it.
            timerHeartbeat.Change(-1, -1);

            try
            {
                await mqttService.UnsubscribeFromData(DeviceName, StreamName);
            }
            catch (Exception) { }
        });

        public Command ReloadGraphCommand => reloadGraphCommand ??= new Command(ReloadChart);

        public Command ResetZoomCommand => resetZoomCommand ??= new Command(ResetZooming);

        public Command QrCodeToolbarItemCommand => qrCodeToolbarItemCommand ??= new Command(() =>
        {
            List<string> monitoredEntries = [];
            string monitoringValue = "";

            // Each entry is "name?displayName" and entries are joined with "~"; for fields A
            // (display "Temp A") and B (display "B") this gives "A?Temp A~B?B", which becomes
            // "A?Temp%20A~B?B" after the space replacement below.
            MonitoredData.ToList().ForEach(x => monitoredEntries.Add($"{x.Name}?{x.DisplayName}"));
            monitoringValue = string.Join("~", monitoredEntries);

            // Without a nested struct name the link carries only device and monitoring; otherwise
            // a data parameter is added with dots turned into dashes, so "Main.Motor" becomes
            // "Main-Motor".
            if (string.IsNullOrEmpty(NestedStructName))
            {
                NavigationService.GetInstance().ShowPopup(new QrPreviewPopup($"tciotcommunicator://v1/navigate&device={DeviceName.Replace(" ", "%20")}&monitoring={monitoringValue.Replace(" ", "%20")}"));
            }
            else
            {
                NavigationService.GetInstance().ShowPopup(new QrPreviewPopup($"tciotcommunicator://v1/navigate&device={DeviceName.Replace(" ", "%20")}&data={NestedStructName.Replace(".", "-")}&monitoring={monitoringValue.Replace(" ", "%20")}"));
            }
        });

        #endregion

        #region Functions

        private void ThemeChanged()
        {
            XAxisList.First().LabelsPaint = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
            YAxisList.First().LabelsPaint = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
            XAxisList.First().TicksPaint = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
            YAxisList.First().TicksPaint = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);

            DrawMarginFrame.Stroke = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
            // Raising the notification makes bound views read the static property again, which
            // returns a new frame colored for the current theme.
            OnPropertyChanged(nameof(DrawMarginFrame));

            LegendPaint.Color = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? SKColors.White : SKColors.Black;
            OnPropertyChanged(nameof(LegendPaint));
        }

        private void AppThemeHelper_ThemeChanged(object sender, EventArgs e)
        {
            ThemeChanged();
        }

        private void ReloadChart()
        {
            // Both collections are rebuilt from scratch, so any plotted history is discarded on
            // reload.
            _observableValues.Clear();
            Series.Clear();

            foreach (DataModel item in MonitoredData)
            {
                // Dictionary.Add throws ArgumentException if two monitored entries share a name,
                // so names must be unique.
                _observableValues.Add(item.Name, []);
                Series.Add(new LineSeries<double>
                {
                    Values = _observableValues[item.Name],
                    LineSmoothness = LineSmoothness,
                    Name = item.Name,
                    Fill = null,
                    DataPadding = new LvcPoint(0, 1)
                });
            }
        }

        private void MqttService_DataReceived(object sender, MqttDataReceivedEventArgs e)
        {
            try
            {
                // The parser returns the flattened fields for the given nested struct name; the
                // other out values are not used here.
                var monitoredFields = DataModelSerializer.Serialize(e.Data,
                                                                    out var _data,
                                                                    out var _dataStructLocked,
                                                                    out var _dataStructSchemaFlattened,
                                                                    out var _rawData,
                                                                    NestedStructName);

                foreach (var line in Series)
                {
                    // Fields are matched to series by exact, case-sensitive name; received fields
                    // with no series are ignored and series with no matching field get no new
                    // point for this message.
                    var monitoredField = monitoredFields.FirstOrDefault(x => x.Name.Equals(line.Name));

                    if (monitoredField != null)
                    {
                        // The key exists because every series name was added to the dictionary in
                        // ReloadChart; a value that cannot convert to double throws and ends in
                        // the toast below, and values appended before that failure stay.
                        _observableValues[monitoredField.Name].Add(Convert.ToDouble(monitoredField.Value));
                    }
                }
            }
            catch (Exception)
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCDataListSomethingWentWrong, Colors.Red);
            }
        }

        private void ResetZooming()
        {
            // Clearing all four limits lets the chart fit the data again; each assignment raises
            // Chart_PropertyChanged, and once all four are cleared the zoom flag is false.
            XAxisList.First().MaxLimit = null;
            XAxisList.First().MinLimit = null;
            YAxisList.First().MaxLimit = null;
            YAxisList.First().MinLimit = null;
        }

        private void Chart_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Axis.MaxLimit) || e.PropertyName == nameof(Axis.MinLimit))
            {
                // The flag is true while any single limit on either axis is set, for example after
                // a pan that only sets the X limits.
                if (XAxisList.First().MinLimit.HasValue || XAxisList.First().MaxLimit.HasValue || YAxisList.First().MinLimit.HasValue || YAxisList.First().MaxLimit.HasValue)
                {
                    UserIsZooming = true;
                    OnPropertyChanged(nameof(UserIsZooming));
                }
                else
                {
                    UserIsZooming = false;
                    OnPropertyChanged(nameof(UserIsZooming));
                }
            }
        }

        #endregion
    }
}
