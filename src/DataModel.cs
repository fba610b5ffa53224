/*
 * Holds one displayed variable as a bindable item and turns user actions on its widget into
 * outgoing write requests. Each property setter compares the old and new value and raises
 * PropertyChanged only on a real change. Computed properties such as Progress, ValueTextColor and
 * DecimalValueAndPrecision are re-announced from the setters they depend on. Value holds either a
 * plain value or a widget value model, and every widget command first checks which model type
 * Value holds at that moment, so a command for another widget does nothing. Writes leave as
 * TriggerSendCommandMessage instances on the default weak messenger, keyed by FullyQualifiedName
 * plus a member suffix. The class must stay partial because the toolkit generates a command
 * property, named after the method with a Command suffix, for each RelayCommand method.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Models.WidgetModels;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public partial class DataModel : INotifyPropertyChanged
    {

        //Icon source binding in name separate widget layout
        string nestedStructIconSource = Constants.SupportedDeviceIcons["TwinCAT"];
        /// <summary>
        /// Setting a different source also recomputes IconIsMultiColor, so the two stay in step.
        /// IconIsMultiColor is true only while the source equals the supported-icon entry this
        /// field is initialised with, and false for any other, empty or null source. Both fields
        /// start in that matching state, so no setter call is needed to make them agree.
        /// </summary>
        public string NestedStructIconSource
        {
            get => nestedStructIconSource;
            set
            {
                if (nestedStructIconSource != value)
                {
                    nestedStructIconSource = value;
                    OnPropertyChanged(nameof(NestedStructIconSource));

                    // The IsNullOrEmpty test runs first, so a null source takes the false branch
                    // and Equals is never called on null.
                    if (!string.IsNullOrEmpty(nestedStructIconSource) && nestedStructIconSource.Equals(Constants.SupportedDeviceIcons["TwinCAT"]))
                        IconIsMultiColor = true;
                    else
                        IconIsMultiColor = false;
                }
            }
        }

        //Different colors for TwinCAT logo
        bool iconIsMultiColor = true;
        /// <summary>
        /// NestedStructIconSource writes this on every source change. A direct assignment here
        /// holds only until the next source change overwrites it.
        /// </summary>
        public bool IconIsMultiColor
        {
            get => iconIsMultiColor;
            set
            {
                if (iconIsMultiColor != value)
                {
                    iconIsMultiColor = value;
                    OnPropertyChanged(nameof(IconIsMultiColor));
                }
            }
        }
        

        //KeyValuePair Name for Status Label
        public string Name { get; set; }

        //Fully KeyValuePair Name for Notificaiton Popup
        public string FullyQualifiedName { get; set; }
        
        //KeyValuePair Name for Status Label
        string displayName;
        /// <summary>
        /// The comparison is plain string equality, so assigning the same text again raises
        /// nothing, while a change in case counts as a change.
        /// </summary>
        public string DisplayName
        {
            get => displayName;
            set
            {
                if (DisplayName != value)
                {
                    displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        //Icon for Status Label
        bool iconVisible = false;
        public bool IconVisible
        {
            get => iconVisible;
            set
            {
                if (iconVisible != value)
                {
                    iconVisible = value;
                    OnPropertyChanged(nameof(IconVisible));
                }
            }
        }

        //KeyValuePair Value for Status Label  
        object value = "";
        /// <summary>
        /// Most of the class depends on this one object. The widget commands pattern-match it
        /// against their value model type, MultiSelectVisible reads its type, Progress parses its
        /// text, and DecimalValueAndPrecision formats it. The field starts as an empty string
        /// without going through the setter. If the constructor then passes an empty string, Equals
        /// finds no change, so the stored value stays empty instead of becoming a space.
        /// </summary>
        public object Value
        {
            get => value;
            set
            {
                // A change is detected with Equals. A null current value always accepts the new
                // one. Reassigning the same object instance, such as the same widget value model,
                // raises no notification.
                if (Value == null || !Value.Equals(value))
                {
                    // The setter parameter named value hides the field, so the field can only be
                    // reached through this.value.
                    this.value = value;
                    // An empty string is stored as a single space. The stored space never equals a
                    // later empty string, so each further empty assignment passes the change check
                    // and raises Value again. For example, assigning "" twice gives two
                    // notifications, and both times a space is stored.
                    if (Value is string && Value.Equals(string.Empty))
                        this.value = " ";

                    OnPropertyChanged(nameof(Value));

                    // DecimalValueAndPrecision is re-announced only when the new value is a
                    // double. For every other type that property returns null.
                    if (Value is double)
                        OnPropertyChanged(nameof(DecimalValueAndPrecision));

                    // Notify that Progress has changed
                    if (ShowProgress)
                        OnPropertyChanged(nameof(Progress));
                }
            }
        }

        /// <summary>
        /// Joins the number and DecimalPrecision with a vertical bar. For example, 3.14159 with
        /// precision 2 gives "3.14159|2", and with the starting precision it gives "3.14159|-1".
        /// The double is formatted with the current culture, so the decimal separator can be a
        /// comma, which a consumer splitting on the bar has to allow for.
        /// </summary>
        public string DecimalValueAndPrecision { get => Value is double ? $"{Value}|{DecimalPrecision}" : null; }

        /// <summary>
        /// NaN means no minimum has been set, and Progress returns 0 while either bound is NaN.
        /// Because NaN != NaN is true, assigning NaN again passes the change check and raises a
        /// notification every time.
        /// </summary>
        double dataMinimum = double.NaN;
        /// <summary>
        /// Changing a bound does not re-announce Progress or OutOfBounds. Both refresh only on the
        /// next Value change while ShowProgress is true, or when a binding reads Progress again.
        /// </summary>
        public double DataMinimum
        {
            get => dataMinimum;
            set
            {
                if (DataMinimum != value)
                {
                    dataMinimum = value;
                    OnPropertyChanged(nameof(DataMinimum));
                }
            }
        }

        /// <summary>
        /// Follows the same rules as DataMinimum: it is unset until assigned, and assigning NaN
        /// always raises a change.
        /// </summary>
        double dataMaximum = double.NaN;
        public double DataMaximum
        {
            get => dataMaximum;
            set
            {
                if (DataMaximum != value)
                {
                    dataMaximum = value;
                    OnPropertyChanged(nameof(DataMaximum));
                }
            }
        }

        //Is the value is Out Of Bounds.
        bool outOfBounds;
        /// <summary>
        /// There is no equality check, so every assignment raises both OutOfBounds and
        /// ValueTextColor, even when the flag keeps its value. Progress assigns it on every read
        /// whose value parses as a number.
        /// </summary>
        public bool OutOfBounds
        {
            get => outOfBounds;
            set
            {
                outOfBounds = value;
                OnPropertyChanged(nameof(OutOfBounds));
                OnPropertyChanged(nameof(ValueTextColor));
            }
        }

        //Progress value between 0-1 for the ProgressBar
        public double Progress
        {
            // Maps the value linearly so that DataMinimum gives 0 and DataMaximum gives 1, without
            // clamping. Reading this property also writes OutOfBounds, which turns ValueTextColor
            // red for results below 0 or above 1. The Value setter raises Progress only while
            // ShowProgress is true, so the bound view's read is what keeps OutOfBounds current.
            get
            {
                // If either bound is missing, the getter returns 0 and leaves OutOfBounds
                // unchanged from its last value.
                if (double.IsNaN(DataMinimum) || double.IsNaN(DataMaximum))
                    return 0;

                // This reads the backing field, not the Value property. Parsing uses the
                // current culture. Any value whose text does not parse as a number gives a
                // progress of 0, for example a widget model or a word.
                if (double.TryParse(value.ToString(), out double result))
                {
                    // With minimum 0 and maximum 200, a value of 50 gives 0.25 and a value of 250
                    // gives 1.25, which marks the item out of bounds. A maximum below the minimum
                    // reverses direction: with minimum 100 and maximum 0, a value of 25 gives
                    // 0.75. With equal bounds, a different value gives an infinity, which counts
                    // as out of bounds, while an equal value gives NaN, which fails both
                    // comparisons and does not.
                    var progress = (result - DataMinimum) / (DataMaximum - DataMinimum);

                    // Check the value bounds
                    OutOfBounds = progress < 0 || progress > 1;

                    // The unclamped ratio is returned, so a bound progress bar receives values
                    // outside 0 to 1 whenever the item is out of bounds.
                    return progress;
                }
                else
                    return 0;
            }
        }

        //Whether or not to show the progress bar
        bool showProgress;
        /// <summary>
        /// Turning this on does not raise Progress by itself. The next Value change does.
        /// </summary>
        public bool ShowProgress
        {
            get => showProgress;
            set
            {
                if (ShowProgress != value)
                {
                    showProgress = value;
                    OnPropertyChanged(nameof(ShowProgress));
                }
            }
        }

        //Decimal precision for the progress bar
        int decimalPrecision = -1;
        /// <summary>
        /// The value -1 is the starting value, and DecimalValueAndPrecision passes it through
        /// unchanged.
        /// </summary>
        public int DecimalPrecision
        {
            get => decimalPrecision;
            set
            {
                if (DecimalPrecision != value)
                {
                    decimalPrecision = value;
                    OnPropertyChanged(nameof(DecimalPrecision));
                }
            }
        }

        //Unit for the progress bar
        string unit;
        public string Unit
        {
            get => unit;
            set
            {
                if (Unit != value)
                {
                    unit = value;
                    OnPropertyChanged(nameof(Unit));
                }
            }
        }

        //Is the view item on a read-only plc variable
        bool readOnly;
        /// <summary>
        /// Every command that sends a write checks this flag first, except the time-switch day
        /// toggles, the time and date pickers and the charging-station buttons. Those send whatever
        /// the flag says. Drag-start commands only set editing flags and never send, so they ignore
        /// it.
        /// </summary>
        public bool ReadOnly
        {
            get => readOnly;
            set
            {
                if (ReadOnly != value)
                {
                    readOnly = value;
                    OnPropertyChanged(nameof(ReadOnly));
                }
            }
        }

        //Should the readonly symbol be shown in editor layout
        bool showReadOnly;
        public bool ShowReadOnly
        {
            get => showReadOnly;
            set
            {
                if (ShowReadOnly != value)
                {
                    showReadOnly = value;
                    OnPropertyChanged(nameof(ShowReadOnly));
                }
            }
        }

        // Text color of Value in case of changed value
        string valueTextColorString;
        /// <summary>
        /// Either colour string re-announces ValueTextColor, because that property reads both
        /// strings as well as the theme.
        /// </summary>
        public string ValueTextColorString
        {
            get => valueTextColorString;
            set
            {
                if (valueTextColorString != value)
                {
                    valueTextColorString = value;
                    OnPropertyChanged(nameof(ValueTextColorString));
                    OnPropertyChanged(nameof(ValueTextColor));
                }
            }
        }

        // Dark-mode text color of Value in case of changed value
        string valueTextColorDarkString;
        public string ValueTextColorDarkString
        {
            get => valueTextColorDarkString;
            set
            {
                if (valueTextColorDarkString != value)
                {
                    valueTextColorDarkString = value;
                    OnPropertyChanged(nameof(ValueTextColorDarkString));
                    OnPropertyChanged(nameof(ValueTextColor));
                }
            }
        }

        // Actual text color of Value in case of changed value
        // If value is out of bounds, color is red.
        // Needs both Dark-Mode and normal colors to work correctly.
        public Color ValueTextColor
        {
            // Picks the colour in a fixed order. Out of bounds always wins as red. After that come
            // the configured strings, chosen by theme. Last is a built-in pair: one colour for the
            // light theme and one for every other theme, including an unspecified one. A string
            // that Color.TryParse cannot read falls back to the built-in colour for the current
            // theme instead of failing.
            get
            {
                if (OutOfBounds)
                    return Colors.Red;

                // When only the normal string is set, it applies under every theme as long as it
                // parses, so a dark theme shows the same colour as a light one.
                if (!string.IsNullOrEmpty(ValueTextColorString) && string.IsNullOrEmpty(ValueTextColorDarkString))
                {
                    if (Color.TryParse(ValueTextColorString, out var color))
                        return color;
                    
                    return AppInfo.RequestedTheme == AppTheme.Light ? Color.FromArgb("#000080") : Color.FromArgb("#0080ff");
                }

                // When both strings are set, the normal string applies only under the light theme
                // and the dark string under any other theme. Each one falls back to its own
                // built-in colour if it fails to parse.
                if (!string.IsNullOrEmpty(ValueTextColorString) && !string.IsNullOrEmpty(ValueTextColorDarkString))
                {
                    if (AppInfo.RequestedTheme == AppTheme.Light)
                    {
                        if (Color.TryParse(ValueTextColorString, out var color))
                            return color;
                        
                        return Color.FromArgb("#000080");
                    }
                    else
                    {
                        if (Color.TryParse(ValueTextColorDarkString, out var color))
                            return color;

                        return Color.FromArgb("#0080ff");
                    }
                }

                // When only the dark string is set, the light theme ignores it and uses the
                // built-in light colour.
                if (string.IsNullOrEmpty(ValueTextColorString) && !string.IsNullOrEmpty(ValueTextColorDarkString))
                {
                    if (AppInfo.RequestedTheme == AppTheme.Light)
                        return Color.FromArgb("#000080");
                    else
                    {
                        if (Color.TryParse(ValueTextColorDarkString, out var color))
                            return color;
                        else
                            return Color.FromArgb("#0080ff");
                    }
                }
                
                // Neither string is set, so only the theme decides the colour.
                return AppInfo.RequestedTheme == AppTheme.Light ? Color.FromArgb("#000080") : Color.FromArgb("#0080ff");
            }
        }

        //Is the multiSelectCheckBox Item visible.
        bool multiSelectVisible = false;
        /// <summary>
        /// The stored flag is computed once, from whatever Value holds at the moment of assignment.
        /// A string or a string array forces false no matter what is assigned. A later change of
        /// Value does not recompute the flag, so it has to be assigned after Value has its final
        /// type. There is no equality check, so every assignment raises a notification.
        /// </summary>
        public bool MultiSelectVisible
        {
            get => multiSelectVisible;
            set
            {
                multiSelectVisible = !((Value is string) || (Value is string[])) && value;
                OnPropertyChanged(nameof(MultiSelectVisible));
            }
        }

        //Is the plc variable selected in multiselect.
        bool isSelected = false;
        /// <summary>
        /// Independent of MultiSelectVisible: hiding the checkbox does not clear the selection.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        //Value type of widget.
        DataModelValueType valueType;
        /// <summary>
        /// Stored and announced only. The widget commands decide by the runtime type of Value, not
        /// by this field or by WidgetType.
        /// </summary>
        public DataModelValueType ValueType
        {
            get => valueType;
            set
            {
                if (valueType != value)
                {
                    valueType = value;
                    OnPropertyChanged(nameof(ValueType));
                }
            }
        }

        //Widget type of widget.
        DataModelWidgetType widgetType;
        public DataModelWidgetType WidgetType
        {
            get => widgetType;
            set
            {
                if (widgetType != value)
                {
                    widgetType = value;
                    OnPropertyChanged(nameof(WidgetType));
                }
            }
        }

        //Constructor for plc variables
        public DataModel(string name, object value, string displayName, string fullyQualifiedName, DataModelValueType valueType = DataModelValueType.Value)
        {
            // Each property is assigned through its setter and raises PropertyChanged, but no
            // handler can be attached yet.
            Name = name;
            DisplayName = displayName;
            FullyQualifiedName = fullyQualifiedName;
            // Value is set while ShowProgress is still false and both bounds are NaN, so no
            // Progress read or OutOfBounds update happens here.
            Value = value;
            // ValueType defaults to DataModelValueType.Value when the caller leaves it out.
            ValueType = valueType;

            // ValueTextColor depends on AppInfo.RequestedTheme, which raises nothing on this
            // object. The theme event re-evaluates bound colours. The singleton's event holds this
            // handler, and through it this instance, weakly.
            AppThemeHelper.Instance.ThemeChanged += (_, _) => OnPropertyChanged(nameof(ValueTextColor));
        }


        //WIDGET HELPERS
        [RelayCommand]
        public void LightsWidgetSliderDragStarted()
        {
            // Only marks the lighting model as being dragged. Nothing is sent until the matching
            // DragComplete, so one drag produces a single write.
            if(Value is LightingWidgetValueModel valueModel)
                valueModel.SliderEditing = true;
        }
        /// <summary>
        /// The editing flag is cleared before the ReadOnly check, so it is reset even on a
        /// read-only item. The slider value is then written once to the ".nLight" member of this
        /// variable. If Value no longer holds a lighting model, nothing happens at all.
        /// </summary>
        [RelayCommand]

        public void LightsWidgetSliderDragComplete()
        {
            if (Value is LightingWidgetValueModel valueModel)
            {
                valueModel.SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nLight", valueModel.DimmedPercent_SliderValue)));
            }
        }
        /// <summary>
        /// Opens a list of the model's Modes and writes the chosen entry to ".sMode". It needs a
        /// lighting model, a writable item and IsModeChangeable. These conditions are checked
        /// before dispatch and are not checked again after the sheet closes.
        /// </summary>
        [RelayCommand]
        public void LightsWidgetModeClicked()
        {
            if (Value is LightingWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                // The sheet is shown through the main-thread dispatcher. The command returns at
                // once, and the write happens later from the async callback.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    // Any result other than the localized cancel label is sent as the mode text,
                    // so the same LocalizationV2 string must be used for both the button and this
                    // check.
                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }

        /// <summary>
        /// Same drag pattern as the lighting slider, using the RGB model's brightness editing flag.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetSliderDragStarted()
        {
            if (Value is RGBWidgetValueModel valueModel)
                valueModel.DimmedPercent_SliderEditing = true;
        }
        /// <summary>
        /// Clears the brightness flag, then sends the slider value to ".nLight", the same member
        /// name the lighting widget writes.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetSliderDragComplete()
        {
            if (Value is RGBWidgetValueModel valueModel)
            {
                valueModel.DimmedPercent_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nLight", valueModel.DimmedPercent_SliderValue)));
            }
        }

        /// <summary>
        /// Marks the colour temperature slider as being dragged. Nothing is sent at this point.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetColorTemperatureSliderDragStarted()
        {
            if (Value is RGBWidgetValueModel valueModel)
                valueModel.ColorTemperature_SliderEditing = true;
        }
        /// <summary>
        /// Clears the colour temperature flag first, then writes its slider value to
        /// ".nColorTemperature" when the item is writable.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetColorTemperatureSliderDragComplete()
        {
            if (Value is RGBWidgetValueModel valueModel)
            {
                valueModel.ColorTemperature_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nColorTemperature", valueModel.ColorTemperature_SliderValue)));
            }
        }

        /// <summary>
        /// Marks the RGB model's white slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetWhiteSliderDragStarted()
        {
            if (Value is RGBWidgetValueModel valueModel)
                valueModel.White_SliderEditing = true;
        }
        /// <summary>
        /// Clears the white flag first, then writes the white slider value to ".nWhite" when the
        /// item is writable.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetWhiteSliderDragComplete()
        {
            if (Value is RGBWidgetValueModel valueModel)
            {
                valueModel.White_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nWhite", valueModel.White_SliderValue)));
            }
        }

        /// <summary>
        /// Mode picker for the RGB model. It has the same guards and the same ".sMode" target as
        /// the lighting version.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetModeClicked()
        {
            if (Value is RGBWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }
        /// <summary>
        /// Opens a colour picker seeded with the model's RGBColor, or with a fixed default colour
        /// when that is null. The popup is shown without waiting. Writes happen only from the
        /// ColorConfirmed handler: hue first, then saturation.
        /// </summary>
        [RelayCommand]
        public void RGBWidgetOpenColorPicker()
        {
            if (Value is RGBWidgetValueModel widgetValueModel && !ReadOnly)
            {
                var popup = new ColorPickerPopup(widgetValueModel.RGBColor ?? Colors.LightGoldenrodYellow);

                if (!ReadOnly)
                {
                    // The handler captures this item, so FullyQualifiedName is read when the
                    // colour is confirmed, not when the popup opens.
                    popup.ColorConfirmed += (sender, e) =>
                    {
                        // GetHue returns a value from 0 to 1. It is scaled to degrees and
                        // truncated toward zero, so 0.5 sends 180 and 0.9999 sends 359.
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nHueValue", (int)(360*(e as ColorPickerEventArgs).NewColor.GetHue()))));

                        double lum = (e as ColorPickerEventArgs).NewColor.GetLuminosity();

                        // 100 × (lum − 1) / −0.5 is the same as 200 × (1 − lum). Luminosity 1
                        // gives 0, 0.75 gives 50 and 0.5 gives 100. A darker colour counts as 0.5,
                        // so 100 is the most sent. The hue message is sent before this one.
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nSaturation", (int)Math.Round(100 * ((Math.Max(lum, 0.5) - 1) / -0.5)))));
                    };
                }

                // Not awaited, so the method returns before the user has picked anything.
                NavigationService.GetInstance().ShowPopup(popup);
            }
        }

        /// <summary>
        /// Marks the LED model's red slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderRedDragStarted()
        {
            if (Value is LEDWidgetValueModel valueModel)
                valueModel.Red_SliderEditing = true;
        }
        /// <summary>
        /// Clears the red flag first, then writes the red slider value to ".nRed" when the item is
        /// writable.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderRedDragComplete()
        {
            if (Value is LEDWidgetValueModel valueModel)
            {
                valueModel.Red_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nRed", valueModel.Red_SliderValue)));
            }
        }
        /// <summary>
        /// Marks the green slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderGreenDragStarted()
        {
            if (Value is LEDWidgetValueModel valueModel)
                valueModel.Green_SliderEditing = true;
        }
        /// <summary>
        /// Clears the green flag first, then writes the green slider value to ".nGreen" when the
        /// item is writable.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderGreenDragComplete()
        {
            if (Value is LEDWidgetValueModel valueModel)
            {
                valueModel.Green_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nGreen", valueModel.Green_SliderValue)));
            }
        }
        /// <summary>
        /// Marks the blue slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderBlueDragStarted()
        {
            if (Value is LEDWidgetValueModel valueModel)
                valueModel.Blue_SliderEditing = true;
        }
        /// <summary>
        /// Clears the blue flag first, then writes the blue slider value to ".nBlue" when the item
        /// is writable.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderBlueDragComplete()
        {
            if (Value is LEDWidgetValueModel valueModel)
            {
                valueModel.Blue_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nBlue", valueModel.Blue_SliderValue)));
            }
        }
        /// <summary>
        /// Marks the LED model's white slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderWhiteDragStarted()
        {
            if (Value is LEDWidgetValueModel valueModel)
                valueModel.White_SliderEditing = true;
        }
        /// <summary>
        /// Clears the white flag first, then writes the white slider value to ".nWhite" when the
        /// item is writable.
        /// </summary>
        [RelayCommand]
        public void LedWidgetSliderWhiteDragComplete()
        {
            if (Value is LEDWidgetValueModel valueModel)
            {
                valueModel.White_SliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nWhite", valueModel.White_SliderValue)));
            }
        }

        /// <summary>
        /// Mode picker for the LED model, using the same guards and ".sMode" target as the other
        /// mode commands.
        /// </summary>
        [RelayCommand]
        public void LedWidgetModeClicked()
        {
            if (Value is LEDWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }
        /// <summary>
        /// Seeds the picker from the stored colour channels when all of them are present, and
        /// otherwise from a fixed default. On confirm it writes four members in order: red, green,
        /// blue, then white.
        /// </summary>
        [RelayCommand]
        public void LedWidgetOpenColorPicker()
        {
            if (Value is LEDWidgetValueModel widgetValueModel && !ReadOnly)
            {
                ColorPickerPopup popup;

                // All three channels must be non-null. If even one is missing, the default colour
                // is used for the whole picker.
                if (widgetValueModel.Red != null && widgetValueModel.Green != null && widgetValueModel.Blue != null)
                {
                    // Channel values run up to 32767, the Int16 maximum. Dividing by 32767.0 gives
                    // the 0 to 1 range that Color.FromRgb takes with doubles, so 16384 becomes
                    // about 0.5.
                    int r = (int)widgetValueModel.Red;
                    int g = (int)widgetValueModel.Green;
                    int b = (int)widgetValueModel.Blue;

                    popup = new ColorPickerPopup(Color.FromRgb(r/32767.0, g/32767.0, b/32767.0));
                }
                else
                    popup = new ColorPickerPopup(Colors.LightGoldenrodYellow);

                if (!ReadOnly)
                {
                    popup.ColorConfirmed += (sender, e) =>
                    {
                        // Each confirmed channel, from 0 to 1, is scaled back to 0 to 32767.
                        // Convert.ToInt16 rounds halves to the even integer, so a channel of 0.5
                        // gives 16383.5 and sends 16384.
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nRed", Convert.ToInt16(32767.0 * (e as ColorPickerEventArgs).NewColor.Red))));
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nGreen", Convert.ToInt16(32767.0 * (e as ColorPickerEventArgs).NewColor.Green))));
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nBlue", Convert.ToInt16(32767.0 * (e as ColorPickerEventArgs).NewColor.Blue))));
                        // White is written as 0 after the three colour channels, so confirming any
                        // colour resets the white member.
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nWhite", 0)));
                    };
                }

                // Shown without awaiting; the four writes come later from the handler.
                NavigationService.GetInstance().ShowPopup(popup);
            }
        }

        /// <summary>
        /// Marks the blinds position slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetPositionSliderDragStarted()
        {
            if (Value is BlindsWidgetValueModel valueModel)
                valueModel.PositionSliderEditing = true;
        }
        /// <summary>
        /// Clears the position flag first, then writes the slider value to ".nPositionRequest" when
        /// the item is writable.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetPositionSliderDragComplete()
        {
            if (Value is BlindsWidgetValueModel model)
            {
                model.PositionSliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nPositionRequest", model.PositionValue_SliderValue)));
            }
        }
        /// <summary>
        /// Marks the blinds angle slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetAngleSliderDragStarted()
        {
            if (Value is BlindsWidgetValueModel valueModel)
                valueModel.AngleSliderEditing = true;
        }
        /// <summary>
        /// Clears the angle flag first, then writes the slider value to ".nAngleRequest" when the
        /// item is writable.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetAngleSliderDragComplete()
        {
            if (Value is BlindsWidgetValueModel model)
            {
                model.AngleSliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nAngleRequest", model.AngleValue_SliderValue)));
            }
        }

        /// <summary>
        /// Mode picker for the full blinds model. The simple blinds model has no mode command.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetModeClicked()
        {
            if (Value is BlindsWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }

        /// <summary>
        /// Toggles the down request for either blinds model type, trying the full model first. When
        /// down is currently false, up is written as false first and down is then written as true.
        /// When down is true, only down is written, as false. When down is null, the up write is
        /// skipped and null is sent, because negating a null bool? stays null.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetPositionDownClicked()
        {
            if (Value is BlindsWidgetValueModel widgetValueModel)
            {
                if (!ReadOnly)
                {
                    if (widgetValueModel.PositionDown != null)
                    {
                        if (widgetValueModel.PositionDown == false)
                            WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionUp", false)));
                    }

                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionDown", !widgetValueModel.PositionDown)));
                }
            }

            else if (Value is SimpleBlindsWidgetValueModel simpleWidgetValueModel)
            {
                if (!ReadOnly)
                {
                    if (simpleWidgetValueModel.PositionDown != null)
                    {
                        if (simpleWidgetValueModel.PositionDown == false)
                            WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionUp", false)));
                    }

                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionDown", !simpleWidgetValueModel.PositionDown)));
                }
            }
        }

        /// <summary>
        /// Mirror of the down command. When up is currently false, down is written as false first,
        /// and up is then written as the negation of its current value.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetPositionUpClicked()
        {
            if (Value is BlindsWidgetValueModel widgetValueModel)
            {
                if (!ReadOnly)
                {
                    if (widgetValueModel.PositionUp != null)
                    {
                        if (widgetValueModel.PositionUp == false)
                            WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionDown", false)));
                    }

                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionUp", !widgetValueModel.PositionUp)));
                }
            }
            else if (Value is SimpleBlindsWidgetValueModel simpleWidgetValueModel)
            {
                if (!ReadOnly)
                {
                    if (simpleWidgetValueModel.PositionUp != null)
                    {
                        if (simpleWidgetValueModel.PositionUp == false)
                            WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionDown", false)));
                    }

                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bPositionUp", !simpleWidgetValueModel.PositionUp)));
                }
            }
        }
        /// <summary>
        /// Same clear-then-toggle pattern for the angle, with down cleared of up. There is no
        /// branch for the simple blinds model, so it does nothing for that model.
        /// </summary>
        [RelayCommand]

        public void BlindsWidgetAngleDownClicked()
        {
            if (Value is BlindsWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if (widgetValueModel.AngleDown != null)
                {
                    if (widgetValueModel.AngleDown == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bAngleUp", false)));
                }
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bAngleDown", !widgetValueModel.AngleDown)));
            }
        }

        /// <summary>
        /// Angle up: when up is false, down is written as false first, and up is then toggled.
        /// </summary>
        [RelayCommand]
        public void BlindsWidgetAngleUpClicked()
        {
            if (Value is BlindsWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if (widgetValueModel.AngleUp != null)
                {
                    if (widgetValueModel.AngleUp == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bAngleDown", false)));
                }
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bAngleUp", !widgetValueModel.AngleUp)));
            }
        }

        /// <summary>
        /// Mode picker for the plug model, gated by its IsModeChangeable.
        /// </summary>
        [RelayCommand]

        public void PlugWidgetModeClicked()
        {
            if (Value is PlugWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }

        /// <summary>
        /// Mode picker for the air-conditioning model. It writes ".sMode" like the other widgets.
        /// </summary>
        [RelayCommand]

        public void AcWidgetModeClicked()
        {
            if (Value is ACWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }

        /// <summary>
        /// Same picker flow, but it lists ModesStrength, is gated by IsModeStrengthChangeable and
        /// writes ".sMode_Strength".
        /// </summary>
        [RelayCommand]
        public void AcWidgetModeStrengthClicked()
        {
            if (Value is ACWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeStrengthChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.ModesStrength, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode_Strength", action)));
                });
            }
        }

        /// <summary>
        /// Lists ModesLamella, is gated by IsModeLamellaChangeable and writes ".sMode_Lamella".
        /// </summary>
        [RelayCommand]
        public void AcWidgetModeLamellaClicked()
        {
            if (Value is ACWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeLamellaChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.ModesLamella, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode_Lamella", action)));
                });
            }
        }

        /// <summary>
        /// Marks the temperature slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void AcWidgetSliderDragStarted()
        {
            if (Value is ACWidgetValueModel valueModel)
                valueModel.CurrentTemperatureSliderEditing = true;
        }
        /// <summary>
        /// Clears the flag first. The slider value is divided by 10 before sending, so a slider
        /// value of 215 is written to ".nTemperatureRequest" as 21.5.
        /// </summary>
        [RelayCommand]
        public void AcWidgetSliderDragComplete()
        {
            if (Value is ACWidgetValueModel model)
            {
                model.CurrentTemperatureSliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nTemperatureRequest", model.TemperatureRequest_SliderValue / 10.0)));
            }
        }

        /// <summary>
        /// Mode picker for the ventilation model.
        /// </summary>
        [RelayCommand]
        public void VentilationWidgetModeClicked()
        {
            if (Value is VentilationWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }
        
        /// <summary>
        /// Marks the ventilation value slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void VentilationWidgetSliderDragStarted()
        {
            if (Value is VentilationWidgetValueModel valueModel)
                valueModel.CurrentValueSliderEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the slider value unscaled to ".nValueRequest" when
        /// the item is writable.
        /// </summary>
        [RelayCommand]
        public void VentilationWidgetSliderDragComplete()
        {
            if (Value is VentilationWidgetValueModel model)
            {
                model.CurrentValueSliderEditing = false;

                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nValueRequest", model.ValueRequest_SliderValue)));
            }
        }

        /// <summary>
        /// Mode picker for the time-switch model. Unlike the other time-switch commands, it checks
        /// ReadOnly.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetModeClicked()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsModeChangeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode", action)));
                });
            }
        }

        /// <summary>
        /// Writes the negation of the model's current Monday flag to ".bMonday". There is no
        /// ReadOnly check. Each click sends the opposite of the last value the model holds, so two
        /// clicks before the model refreshes send the same value twice.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetMonday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bMonday", !widgetValueModel.Monday)));
        }

        /// <summary>
        /// Same toggle for Tuesday, written to ".bTuesday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetTuesday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bTuesday", !widgetValueModel.Tuesday)));
        }

        /// <summary>
        /// Same toggle for Wednesday, written to ".bWednesday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetWednesday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bWednesday", !widgetValueModel.Wednesday)));
        }

        /// <summary>
        /// Same toggle for Thursday, written to ".bThursday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetThursday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bThursday", !widgetValueModel.Thursday)));
        }

        /// <summary>
        /// Same toggle for Friday, written to ".bFriday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetFriday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bFriday", !widgetValueModel.Friday)));
        }

        /// <summary>
        /// Same toggle for Saturday, written to ".bSaturday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetSaturday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bSaturday", !widgetValueModel.Saturday)));
        }

        /// <summary>
        /// Same toggle for Sunday, written to ".bSunday".
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetSunday()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bSunday", !widgetValueModel.Sunday)));
        }

        /// <summary>
        /// Toggles the yearly flag through ".bYearly", with the same missing ReadOnly check as the
        /// day toggles.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetYearly()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bYearly", !widgetValueModel.Yearly)));
        }

        /// <summary>
        /// Marks the start time picker as being edited. The write happens on unfocus.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetTimePickerStartFocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                widgetValueModel.StartTimePickerEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the picked time. The write is sent on every unfocus,
        /// even when the time is unchanged, and without a ReadOnly check.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetTimePickerStartUnfocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
            {
                widgetValueModel.StartTimePickerEditing = false;
                // The picked time of day is added to DateTime.UnixEpoch, giving that time on the
                // epoch day with Kind Utc. For example, 07:30 is sent as 07:30 on that day.
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.tStartTime", DateTime.UnixEpoch.Add(widgetValueModel.StartTime_PickerValue))));
            }
            
        }
        /// <summary>
        /// Marks the end time picker as being edited.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetTimePickerEndFocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                widgetValueModel.EndTimePickerEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the end time to ".tEndTime" using the same epoch-day
        /// conversion as the start time.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetTimePickerEndUnfocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
            {
                widgetValueModel.EndTimePickerEditing = false;
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.tEndTime", DateTime.UnixEpoch.Add(widgetValueModel.EndTime_PickerValue))));
            }
        }

        /// <summary>
        /// Marks the start date picker as being edited.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetDatePickerStartFocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                widgetValueModel.StartDatePickerEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the picked start date to ".dStartDate" as it is, with
        /// no conversion and no ReadOnly check.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetDatePickerStartUnfocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
            {
                widgetValueModel.StartDatePickerEditing = false;
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.dStartDate", widgetValueModel.StartDate_PickerValue)));
            }

        }
        /// <summary>
        /// Marks the end date picker as being edited.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetDatePickerEndFocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
                widgetValueModel.EndDatePickerEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the picked end date to ".dEndDate" as it is.
        /// </summary>
        [RelayCommand]
        public void TimeSwitchWidgetDatePickerEndUnfocused()
        {
            if (Value is TimeSwitchWidgetValueModel widgetValueModel)
            {
                widgetValueModel.EndDatePickerEditing = false;
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.dEndDate", widgetValueModel.EndDate_PickerValue)));
            }

        }

        /// <summary>
        /// Sends true to ".bStartCharging" on every press. It does not toggle, does not read the
        /// model's contents and does not check ReadOnly.
        /// </summary>
        [RelayCommand]
        public void ChargingStationWidgetStart()
        {
            if (Value is ChargingStationWidgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bStartCharging", true)));
        }

        /// <summary>
        /// Sends true to ".bStopCharging" on every press, under the same rules as start.
        /// </summary>
        [RelayCommand]
        public void ChargingStationWidgetStop()
        {
            if (Value is ChargingStationWidgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bStopCharging", true)));
        }

        /// <summary>
        /// Sends true to ".bReserveCharging" on every press, under the same rules as start.
        /// </summary>
        [RelayCommand]
        public void ChargingStationWidgetReserve()
        {
            if (Value is ChargingStationWidgetValueModel)
                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bReserveCharging", true)));
        }

        /// <summary>
        /// Marks the general model's second value slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue2SliderDragStarted()
        {
            if (Value is GeneralWidgetValueModel valueModel)
                valueModel.Value2SliderEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the slider value to ".nValue2Request" when the item
        /// is writable.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue2SliderDragComplete()
        {
            if (Value is GeneralWidgetValueModel valueModel)
            {
                valueModel.Value2SliderEditing = false;
                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nValue2Request", valueModel.Value2_SliderValue)));
            }
        }
        /// <summary>
        /// Marks the third value slider as being dragged.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue3SliderDragStarted()
        {
            if (Value is GeneralWidgetValueModel valueModel)
                valueModel.Value3SliderEditing = true;
        }
        /// <summary>
        /// Clears the flag first, then writes the slider value to ".nValue3Request" when the item
        /// is writable.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue3SliderDragComplete()
        {
            if (Value is GeneralWidgetValueModel valueModel)
            {
                valueModel.Value3SliderEditing = false;
                if (!ReadOnly)
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.nValue3Request", valueModel.Value3_SliderValue)));
            }
        }

        /// <summary>
        /// First of three numbered mode pickers on the general model. It uses Modes1, is gated by
        /// IsMode1Changeable and writes ".sMode1".
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetMode1Clicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsMode1Changeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes1, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode1", action)));
                });
            }
        }

        /// <summary>
        /// Uses Modes2, is gated by IsMode2Changeable and writes ".sMode2".
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetMode2Clicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsMode2Changeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes2, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode2", action)));
                });
            }
        }

        /// <summary>
        /// Uses Modes3, is gated by IsMode3Changeable and writes ".sMode3".
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetMode3Clicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly && widgetValueModel.IsMode3Changeable)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    string action = await NavigationService.GetInstance().ShowActionSheet(null, widgetValueModel.Modes3, LocalizationV2.LOCCancelButton);

                    if (action != LocalizationV2.LOCCancelButton)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.sMode3", action)));
                });
            }
        }
        /// <summary>
        /// Same clear-then-toggle pattern as the blinds buttons, for the second value. When down is
        /// false, up is written as false first. Down is then sent negated, and a null down sends
        /// null.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue2DownClicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if(widgetValueModel.Value2Down != null)
                {
                    if (widgetValueModel.Value2Down == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue2Up", false)));
                }

                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue2Down", !widgetValueModel.Value2Down)));
            }
        }

        /// <summary>
        /// For the second value: when up is false, down is written as false first, and up is then
        /// toggled.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue2UpClicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if (widgetValueModel.Value2Up != null)
                {
                    if (widgetValueModel.Value2Up == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue2Down", false)));
                }

                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue2Up", !widgetValueModel.Value2Up)));
            }
        }

        /// <summary>
        /// Down button for the third value. It clears up when down is false, then toggles down.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue3DownClicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if (widgetValueModel.Value3Down != null)
                {
                    if (widgetValueModel.Value3Down == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue3Up", false)));
                }

                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue3Down", !widgetValueModel.Value3Down)));
            }
        }

        /// <summary>
        /// Up button for the third value. It clears down when up is false, then toggles up.
        /// </summary>
        [RelayCommand]
        public void GeneralWidgetValue3UpClicked()
        {
            if (Value is GeneralWidgetValueModel widgetValueModel && !ReadOnly)
            {
                if (widgetValueModel.Value3Up != null)
                {
                    if (widgetValueModel.Value3Up == false)
                        WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue3Down", false)));
                }

                WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new KeyValuePair<string, object>($"{FullyQualifiedName}.bValue3Up", !widgetValueModel.Value3Up)));
            }
        }

        /// <summary>
        /// Raised by the property setters, by Value for its derived properties, and by the theme
        /// handler attached in the constructor.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Every call in this class passes nameof explicitly, so the CallerMemberName default is
        /// never used by these calls. The event arguments are created only when a handler is
        /// attached, because the null-conditional call skips evaluating them otherwise.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
