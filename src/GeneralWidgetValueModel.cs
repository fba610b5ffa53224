#region Using Directives

using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

#endregion

namespace TcIoTCommunicator
{
    /// <summary>
    /// Object for GeneralWidgetVal
    /// </summary>
    public class GeneralWidgetValueModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Value of Bool Value In-/Output
        /// </summary>
        private bool? value1;

        /// <summary>
        /// Value of Bool Value Up
        /// </summary>
        private bool? value2Up;

        /// <summary>
        /// Value of Bool Value Down
        /// </summary>
        private bool? value2Down;

        /// <summary>
        /// Value of Int Value
        /// </summary>
        private int? value2;

        /// <summary>
        /// Value of SliderEditing property - enables/disables Int Value sensing while Slider is moving
        /// </summary>
        private bool value2SliderEditing;

        /// <summary>
        /// Value of Int Slider Value In-/Output
        /// </summary>
        private int? value2_SliderValue;

        /// <summary>
        /// Value of Bool Value Up
        /// </summary>
        private bool? value3Up;

        /// <summary>
        /// Value of Bool Value Down
        /// </summary>
        private bool? value3Down;

        /// <summary>
        /// Value of Int Value
        /// </summary>
        private int? value3;

        /// <summary>
        /// Value of SliderEditing property - enables/disables Int Value sensing while Slider is moving
        /// </summary>
        private bool value3SliderEditing;
        
        /// <summary>
        /// Value of Int Slider Value In-/Output
        /// </summary>
        private int? value3_SliderValue;
        
        /// <summary>
        /// Value of Mode Possibilities
        /// </summary>
        private List<string>? modes1;

        /// <summary>
        /// Value of Mode
        /// </summary>
        private string? mode1;

        /// <summary>
        /// Value of Mode Possibilities
        /// </summary>
        private List<string>? modes2;

        /// <summary>
        /// Value of Mode
        /// </summary>
        private string? mode2;

        /// <summary>
        /// Value of Mode Possibilities
        /// </summary>
        private List<string>? modes3;

        /// <summary>
        /// Value of Mode
        /// </summary>
        private string? mode3;

        /// <summary>
        /// Value of Icon Source
        /// </summary>
        private string icon = "";

        /// <summary>
        /// Value of MatColor
        /// </summary>
        private Microsoft.Maui.Graphics.Color? color;

        /// <summary>
        /// Unit for Value2
        /// </summary>
        private string? value2Unit;

        /// <summary>
        /// Value of the Data Minimum (e.g. for the slider)
        /// </summary>
        private double value2DataMinimum = double.NaN;

        /// <summary>
        /// Value of the Data Maximum (e.g. for the slider)
        /// </summary>
        private double value2DataMaximum = double.NaN;

        /// <summary>
        /// Unit for Value3
        /// </summary>
        private string? value3Unit;

        /// <summary>
        /// Value of the Data Minimum (e.g. for the slider)
        /// </summary>
        private double value3DataMinimum = double.NaN;

        /// <summary>
        /// Value of the Data Maximum (e.g. for the slider)
        /// </summary>
        private double value3DataMaximum = double.NaN;

        /// <summary>
        /// Bool value for the visibility of the Bool Value In-/Output
        /// </summary>
        private bool isValue1SwitchVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Value In-/Output
        /// </summary>
        private bool isValue2Visible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Value In-/Output
        /// </summary>
        private bool isValue3Visible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Value In-/Output
        /// </summary>
        private bool isValue2SliderVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Value In-/Output
        /// </summary>
        private bool isValue3SliderVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Values (before and after the Slider)
        /// </summary>
        private bool isValue2SliderValuesVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Values (before and after the Slider)
        /// </summary>
        private bool isValue3SliderValuesVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Buttons
        /// (relative change of slider value)
        /// </summary>
        private bool isValue2SliderButtonsVisible = false;

        /// <summary>
        /// Bool value for the visibility of the Int Slider Buttons
        /// (relative change of slider value)
        /// </summary>
        private bool isValue3SliderButtonsVisible = false;

        /// <summary>
        /// Bool value for the inversion of the Buttons for the Int Slider
        /// </summary>
        private bool isValue2SliderButtonsInverted = false;

        /// <summary>
        /// Bool value for the inversion of the Buttons for the Int Slider
        /// </summary>
        private bool isValue3SliderButtonsInverted = false;

        /// <summary>
        /// Bool value for the visibility of the ModeList
        /// </summary>
        private bool isMode1Visible = false;

        /// <summary>
        /// Bool value for the changeability of the Mode
        /// </summary>
        private bool isMode1Changeable = false;

        /// <summary>
        /// Bool value for the visibility of the ModeList
        /// </summary>
        private bool isMode2Visible = false;

        /// <summary>
        /// Bool value for the changeability of the Mode
        /// </summary>
        private bool isMode2Changeable = false;

        /// <summary>
        /// Bool value for the visibility of the ModeList
        /// </summary>
        private bool isMode3Visible = false;

        /// <summary>
        /// Bool value for the changeability of the Mode
        /// </summary>
        private bool isMode3Changeable = false;

        /// <summary>
        /// The event that is fired when any child property changes its value
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Standard constructor
        /// </summary>
        public GeneralWidgetValueModel()
        {
            // The handler captures this instance and is attached to the shared AppThemeHelper
            // instance, which holds it weakly.
            AppThemeHelper.Instance.ThemeChanged += (_, _) =>
            {
                // IconSource and the out-of-bounds flags do not read any theme state in this
                // class. Raising their names makes bound views read them again, so theme-dependent
                // presentation of the icon and the out-of-bounds state refreshes after a theme
                // switch.
                OnPropertyChanged(nameof(IconSource));
                OnPropertyChanged(nameof(Value2OutOfBounds));
                OnPropertyChanged(nameof(Value3OutOfBounds));
            };
        }

        /// <summary>
        /// Gets or sets the value of the Bool In-/Output
        /// </summary>
        public bool? Value1
        {
            get => value1;
            set
            {
                // Each setter returns early when the value is unchanged, so bindings that write
                // back the same value cause no repeated notifications.
                if (value1 != value)
                {
                    value1 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Up Bool In-/Output
        /// </summary>
        public bool? Value2Up
        {
            get => value2Up;
            set
            {
                if (value2Up != value)
                {
                    value2Up = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Down Bool In-/Output
        /// </summary>
        public bool? Value2Down
        {
            get => value2Down;
            set
            {
                if (value2Down != value)
                {
                    value2Down = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Int In-/Output
        /// </summary>
        public int? Value2
        {
            get => value2;
            set
            {
                // Nullable comparison treats null as a distinct value. A change from null to 0 or
                // from 0 to null counts as a change and notifies.
                if (value2 != value)
                {
                    value2 = value;

                    // While the user drags the slider, Value2SliderEditing is true and incoming
                    // values only update Value2, so the thumb is not pulled away from under the
                    // finger. Otherwise the slider value follows Value2. This copy runs before the
                    // notifications below, so listeners of Value2_SliderValue hear about the
                    // change before listeners of Value2.
                    if (!Value2SliderEditing)
                        Value2_SliderValue = value;

                    OnPropertyChanged();
                    // Value2OutOfBounds uses lifted comparisons of int? against double. A null
                    // Value2 or a NaN bound makes each comparison false, so the flag is false by
                    // default. For example, Value2 = 120 with maximum 100 gives true, and Value2 =
                    // 120 with both bounds still NaN gives false.
                    OnPropertyChanged(nameof(Value2OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for enabling/disabling sensing of int values while sliding
        /// </summary>
        public bool Value2SliderEditing
        {
            get => value2SliderEditing;
            set
            {
                // Turning editing off does not copy Value2 into the slider value. The slider
                // catches up only on the next actual change of Value2, because setting Value2 to
                // the value it already holds returns early.
                if (value2SliderEditing != value)
                {
                    value2SliderEditing = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Int In-/Output
        /// </summary>
        public int? Value2_SliderValue
        {
            get => value2_SliderValue;
            set
            {
                if (value2_SliderValue != value)
                {
                    value2_SliderValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Up Bool In-/Output
        /// </summary>
        public bool? Value3Up
        {
            get => value3Up;
            set
            {
                if (value3Up != value)
                {
                    value3Up = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Down Bool In-/Output
        /// </summary>
        public bool? Value3Down
        {
            get => value3Down;
            set
            {
                if (value3Down != value)
                {
                    value3Down = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Int In-/Output
        /// </summary>
        public int? Value3
        {
            get => value3;
            set
            {
                // Nullable comparison treats null as a distinct value. A change from null to 0 or
                // from 0 to null counts as a change and notifies.
                if (value3 != value)
                {
                    value3 = value;

                    // While the user drags the slider, Value3SliderEditing is true and incoming
                    // values only update Value3, so the thumb is not pulled away from under the
                    // finger. Otherwise the slider value follows Value3. This copy runs before the
                    // notifications below, so listeners of Value3_SliderValue hear about the
                    // change before listeners of Value3.
                    if (!Value3SliderEditing)
                        Value3_SliderValue = value;

                    OnPropertyChanged();
                    // Value3OutOfBounds uses lifted comparisons of int? against double. A null
                    // Value3 or a NaN bound makes each comparison false, so the flag is false
                    // until real limits are set. For example, Value3 = -5 with minimum 0 gives
                    // true.
                    OnPropertyChanged(nameof(Value3OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for enabling/disabling sensing of int values while sliding
        /// </summary>
        public bool Value3SliderEditing
        {
            get => value3SliderEditing;
            set
            {
                // Turning editing off does not copy Value3 into the slider value. The slider
                // catches up only on the next actual change of Value3, because setting Value3 to
                // the value it already holds returns early.
                if (value3SliderEditing != value)
                {
                    value3SliderEditing = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the Int In-/Output
        /// </summary>
        public int? Value3_SliderValue
        {
            get => value3_SliderValue;
            set
            {
                if (value3_SliderValue != value)
                {
                    value3_SliderValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode list
        /// </summary>
        public List<string>? Modes1
        {
            get => modes1;
            set
            {
                // List<string> is compared by reference. Assigning a new list with the same items
                // still notifies. Changing the current list in place notifies nothing, so the
                // screen only sees new modes when a different list instance is assigned.
                if (modes1 != value)
                {
                    modes1 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode
        /// </summary>
        public string? Mode1
        {
            get => mode1;
            set
            {
                // String != compares content, so assigning an equal mode string raises no
                // notification.
                if (mode1 != value)
                {
                    mode1 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode list
        /// </summary>
        public List<string>? Modes2
        {
            get => modes2;
            set
            {
                // List<string> is compared by reference. Changing the current list in place
                // notifies nothing; assign a new list instance to refresh the screen.
                if (modes2 != value)
                {
                    modes2 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode
        /// </summary>
        public string? Mode2
        {
            get => mode2;
            set
            {
                if (mode2 != value)
                {
                    mode2 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode list
        /// </summary>
        public List<string>? Modes3
        {
            get => modes3;
            set
            {
                // List<string> is compared by reference. Changing the current list in place
                // notifies nothing; assign a new list instance to refresh the screen.
                if (modes3 != value)
                {
                    modes3 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the mode
        /// </summary>
        public string? Mode3
        {
            get => mode3;
            set
            {
                if (mode3 != value)
                {
                    mode3 = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the icon
        /// </summary>
        public string Icon
        {
            get => icon;
            set
            {
                // Unlike the other setters, there is no equality check here. Every assignment,
                // even of the same name, raises all three notifications. IconSource and
                // IsIconVisible are derived from Icon, so they are announced together with it.
                icon = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IconSource));
                OnPropertyChanged(nameof(IsIconVisible));
            }
        }

        /// <summary>
        /// Gets an asset path from mapping inside Constants - SupportedDeviceIcons
        /// </summary>
        public string IconSource => Constants.SupportedDeviceIcons.TryGetValue(Icon, out var path)
            ? path
            : "";

        /// <summary>
        /// Gets the LayoutOptions -> used to align the text properly
        /// </summary>
        public Microsoft.Maui.Controls.LayoutOptions DisplayNameAlignment =>
            IsValue2SliderVisible 
                || IsValue3SliderVisible 
                || IsMode1Visible 
                || IsMode2Visible 
                || IsMode3Visible 
                || IsValue2Visible 
                || IsValue3Visible

                // The label goes left, if either a slider, a mode or any additional values to the left are present
                ? Microsoft.Maui.Controls.LayoutOptions.Start

                // The label goes in the middle, if not
                : Microsoft.Maui.Controls.LayoutOptions.Center;

        /// <summary>
        /// Gets or sets the color
        /// </summary>
        public Microsoft.Maui.Graphics.Color? Color
        {
            get => color;
            set
            {
                if (color != value)
                {
                    color = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit for Value2
        /// </summary>
        public string? Value2Unit
        {
            get => value2Unit;
            set
            {
                if (value2Unit != value)
                {
                    value2Unit = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the data minimum for Value2
        /// </summary>
        public double Value2DataMinimum
        {
            get => value2DataMinimum;
            set
            {
                // The bounds start as NaN, and NaN != NaN is true. Assigning NaN again therefore
                // passes this check and raises both notifications every time. Finite values behave
                // normally.
                if (value2DataMinimum != value)
                {
                    value2DataMinimum = value;
                    OnPropertyChanged();
                    // Value2OutOfBounds depends on this bound, so it must be re-announced here.
                    // Without that, a changed limit would leave the screen showing the old
                    // out-of-bounds state.
                    OnPropertyChanged(nameof(Value2OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets or sets the data maximum for Value2
        /// </summary>
        public double Value2DataMaximum
        {
            get => value2DataMaximum;
            set
            {
                // The bounds start as NaN, and NaN != NaN is true. Assigning NaN again therefore
                // passes this check and raises both notifications every time.
                if (value2DataMaximum != value)
                {
                    value2DataMaximum = value;
                    OnPropertyChanged();
                    // Value2OutOfBounds depends on this bound, so it must be re-announced here.
                    // Without that, a changed limit would leave the screen showing the old
                    // out-of-bounds state.
                    OnPropertyChanged(nameof(Value2OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether Value2 is out of bounds or not
        /// </summary>
        public bool Value2OutOfBounds => Value2 > Value2DataMaximum || Value2 < Value2DataMinimum;

        /// <summary>
        /// Gets or sets the unit for Value3
        /// </summary>
        public string? Value3Unit
        {
            get => value3Unit;
            set
            {
                if (value3Unit != value)
                {
                    value3Unit = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the data minimum for Value3
        /// </summary>
        public double Value3DataMinimum
        {
            get => value3DataMinimum;
            set
            {
                // The bounds start as NaN, and NaN != NaN is true. Assigning NaN again therefore
                // passes this check and raises both notifications every time.
                if (value3DataMinimum != value)
                {
                    value3DataMinimum = value;
                    OnPropertyChanged();
                    // Value3OutOfBounds depends on this bound, so it must be re-announced here.
                    OnPropertyChanged(nameof(Value3OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets or sets the data maximum for Value3
        /// </summary>
        public double Value3DataMaximum
        {
            get => value3DataMaximum;
            set
            {
                // The bounds start as NaN, and NaN != NaN is true. Assigning NaN again therefore
                // passes this check and raises both notifications every time.
                if (value3DataMaximum != value)
                {
                    value3DataMaximum = value;
                    OnPropertyChanged();
                    // Value3OutOfBounds depends on this bound, so it must be re-announced here.
                    OnPropertyChanged(nameof(Value3OutOfBounds));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether Value3 is out of bounds or not
        /// </summary>
        public bool Value3OutOfBounds => Value3 > Value3DataMaximum || Value3 < Value3DataMinimum;

        /// <summary>
        /// Gets a value indicating whether the icon is visible or not
        /// </summary>
        public bool IsIconVisible => !string.IsNullOrWhiteSpace(Icon);

        /// <summary>
        /// Gets or sets the value indicating whether the Bool Value In-/Output is visible or not
        /// </summary>
        public bool IsValue1SwitchVisible
        {
            get => isValue1SwitchVisible;
            set
            {
                if (isValue1SwitchVisible != value)
                {
                    isValue1SwitchVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Value In-/Output is visible or not
        /// </summary>
        public bool IsValue2Visible
        {
            get => isValue2Visible;
            set
            {
                if (isValue2Visible != value)
                {
                    isValue2Visible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Value In-/Output is visible or not
        /// </summary>
        public bool IsValue3Visible
        {
            get => isValue3Visible;
            set
            {
                if (isValue3Visible != value)
                {
                    isValue3Visible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider In-/Output is visible or not
        /// </summary>
        public bool IsValue2SliderVisible
        {
            get => isValue2SliderVisible;
            set
            {
                if (isValue2SliderVisible != value)
                {
                    isValue2SliderVisible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider In-/Output is visible or not
        /// </summary>
        public bool IsValue3SliderVisible
        {
            get => isValue3SliderVisible;
            set
            {
                if (isValue3SliderVisible != value)
                {
                    isValue3SliderVisible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Values are visible or not
        /// </summary>
        public bool IsValue2SliderValuesVisible
        {
            get => isValue2SliderValuesVisible;
            set
            {
                if (isValue2SliderValuesVisible != value)
                {
                    isValue2SliderValuesVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Values are visible or not
        /// </summary>
        public bool IsValue3SliderValuesVisible
        {
            get => isValue3SliderValuesVisible;
            set
            {
                if (isValue3SliderValuesVisible != value)
                {
                    isValue3SliderValuesVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Buttons are visible or not
        /// </summary>
        public bool IsValue2SliderButtonsVisible
        {
            get => isValue2SliderButtonsVisible;
            set
            {
                if (isValue2SliderButtonsVisible != value)
                {
                    isValue2SliderButtonsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Buttons are visible or not
        /// </summary>
        public bool IsValue3SliderButtonsVisible
        {
            get => isValue3SliderButtonsVisible;
            set
            {
                if (isValue3SliderButtonsVisible != value)
                {
                    isValue3SliderButtonsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Buttons are inverted or not
        /// </summary>
        public bool IsValue2SliderButtonsInverted
        {
            get => isValue2SliderButtonsInverted;
            set
            {
                if (isValue2SliderButtonsInverted != value)
                {
                    isValue2SliderButtonsInverted = value;
                    OnPropertyChanged();
                    // The grid positions are derived from the inversion flag, so both are
                    // re-announced with it. Normally up sits at 2 and down at 0. Inverted, up sits
                    // at 0 and down at 2, which swaps the two buttons.
                    OnPropertyChanged(nameof(Value2UpGridPosition));
                    OnPropertyChanged(nameof(Value2DownGridPosition));
                }
            }
        }

        /// <summary>
        /// Gets the up button's grid position based on InvertSliderButtons
        /// </summary>
        public int Value2UpGridPosition => IsValue2SliderButtonsInverted ? 0 : 2;

        /// <summary>
        /// Gets the down button's grid position based on InvertSliderButtons
        /// </summary>
        public int Value2DownGridPosition => IsValue2SliderButtonsInverted ? 2 : 0;

        /// <summary>
        /// Gets or sets the value indicating whether the Int Slider Buttons are inverted or not
        /// </summary>
        public bool IsValue3SliderButtonsInverted
        {
            get => isValue3SliderButtonsInverted;
            set
            {
                if (isValue3SliderButtonsInverted != value)
                {
                    isValue3SliderButtonsInverted = value;
                    OnPropertyChanged();
                    // The grid positions are derived from the inversion flag, so both are
                    // re-announced with it. Normally up sits at 2 and down at 0. Inverted, up sits
                    // at 0 and down at 2.
                    OnPropertyChanged(nameof(Value3UpGridPosition));
                    OnPropertyChanged(nameof(Value3DownGridPosition));
                }
            }
        }

        /// <summary>
        /// Gets the up button's grid position based on InvertSliderButtons
        /// </summary>
        public int Value3UpGridPosition => IsValue3SliderButtonsInverted ? 0 : 2;

        /// <summary>
        /// Gets the down button's grid position based on InvertSliderButtons
        /// </summary>
        public int Value3DownGridPosition => IsValue3SliderButtonsInverted ? 2 : 0;

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is visible or not
        /// </summary>
        public bool IsMode1Visible
        {
            get => isMode1Visible;
            set
            {
                if (isMode1Visible != value)
                {
                    isMode1Visible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is changeable or not
        /// </summary>
        public bool IsMode1Changeable
        {
            get => isMode1Changeable;
            set
            {
                if (isMode1Changeable != value)
                {
                    isMode1Changeable = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is visible or not
        /// </summary>
        public bool IsMode2Visible
        {
            get => isMode2Visible;
            set
            {
                if (isMode2Visible != value)
                {
                    isMode2Visible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is changeable or not
        /// </summary>
        public bool IsMode2Changeable
        {
            get => isMode2Changeable;
            set
            {
                if (isMode2Changeable != value)
                {
                    isMode2Changeable = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is visible or not
        /// </summary>
        public bool IsMode3Visible
        {
            get => isMode3Visible;
            set
            {
                if (isMode3Visible != value)
                {
                    isMode3Visible = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(DisplayNameAlignment));
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the Mode is changeable or not
        /// </summary>
        public bool IsMode3Changeable
        {
            get => isMode3Changeable;
            set
            {
                if (isMode3Changeable != value)
                {
                    isMode3Changeable = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Triggers the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of changed property.</param>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "") => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Compares all properties to determine whether this instance and a specified
        /// <see cref="GeneralWidgetValueModel"/> are the same type and have the same value.
        /// </summary>
        /// <param name="obj">The <see cref="GeneralWidgetValueModel"/> to compare with.</param>
        /// <returns>True if obj has same value as this instance; otherwise, false.</returns>
        public override bool Equals(object? obj)
        {
            // Equality also covers derived values such as IconSource, DisplayNameAlignment, the
            // out-of-bounds flags and the grid positions. It does not look at Modes1 to Modes3,
            // the data bounds or the slider-editing flags. Two instances that differ only there
            // compare equal, unless a bound changes an out-of-bounds flag. Nullable Equals, static
            // string.Equals and static Equals all treat two nulls as equal.
            if (obj is GeneralWidgetValueModel newProperties)
                if (newProperties.Value1.Equals(Value1))
                    if (newProperties.Value2Down.Equals(Value2Down))
                        if (newProperties.Value2Up.Equals(Value2Up))
                            if (newProperties.Value2.Equals(Value2))
                                if (newProperties.Value2_SliderValue.Equals(Value2_SliderValue))
                                    if (newProperties.Value3Down.Equals(Value3Down))
                                        if (newProperties.Value3Up.Equals(Value3Up))
                                            if (newProperties.Value3.Equals(Value3))
                                                if (newProperties.Value3_SliderValue.Equals(Value3_SliderValue))
                                                    if (string.Equals(newProperties.Mode1, Mode1))
                                                        if (string.Equals(newProperties.Mode2, Mode2))
                                                            if (string.Equals(newProperties.Mode3, Mode3))
                                                                if (string.Equals(newProperties.Value2Unit, Value2Unit))
                                                                    if (string.Equals(newProperties.Value3Unit, Value3Unit))
                                                                        if (newProperties.Icon.Equals(Icon))
                                                                            if (newProperties.IconSource.Equals(IconSource))
                                                                                if (newProperties.IsIconVisible.Equals(IsIconVisible))
                                                                                    if (newProperties.DisplayNameAlignment.Equals(DisplayNameAlignment))
                                                                                        if (Equals(newProperties.Color, Color))
                                                                                            if (newProperties.Value2OutOfBounds.Equals(Value2OutOfBounds))
                                                                                                if (newProperties.Value3OutOfBounds.Equals(Value3OutOfBounds))
                                                                                                    if (newProperties.IsValue1SwitchVisible.Equals(IsValue1SwitchVisible))
                                                                                                        if (newProperties.IsValue2Visible.Equals(IsValue2Visible))
                                                                                                            if (newProperties.IsValue3Visible.Equals(IsValue3Visible))
                                                                                                                if (newProperties.IsMode1Visible.Equals(IsMode1Visible))
                                                                                                                    if (newProperties.IsMode1Changeable.Equals(IsMode1Changeable))
                                                                                                                        if (newProperties.IsMode2Visible.Equals(IsMode2Visible))
                                                                                                                            if (newProperties.IsMode2Changeable.Equals(IsMode2Changeable))
                                                                                                                                if (newProperties.IsMode3Visible.Equals(IsMode3Visible))
                                                                                                                                    if (newProperties.IsMode3Changeable.Equals(IsMode3Changeable))
                                                                                                                                        if (newProperties.IsValue2SliderVisible.Equals(IsValue2SliderVisible))
                                                                                                                                            if (newProperties.IsValue3SliderVisible.Equals(IsValue3SliderVisible))
                                                                                                                                                if (newProperties.IsValue2SliderValuesVisible.Equals(IsValue2SliderValuesVisible))
                                                                                                                                                    if (newProperties.IsValue3SliderValuesVisible.Equals(IsValue3SliderValuesVisible))
                                                                                                                                                        if (newProperties.IsValue2SliderButtonsVisible.Equals(IsValue2SliderButtonsVisible))
                                                                                                                                                            if (newProperties.IsValue3SliderButtonsVisible.Equals(IsValue3SliderButtonsVisible))
                                                                                                                                                                if (newProperties.IsValue2SliderButtonsInverted.Equals(IsValue2SliderButtonsInverted))
                                                                                                                                                                    if (newProperties.Value2UpGridPosition.Equals(Value2UpGridPosition))
                                                                                                                                                                        if (newProperties.Value2DownGridPosition.Equals(Value2DownGridPosition))
                                                                                                                                                                            if (newProperties.IsValue3SliderButtonsInverted.Equals(IsValue3SliderButtonsInverted))
                                                                                                                                                                                if (newProperties.Value3UpGridPosition.Equals(Value3UpGridPosition))
                                                                                                                                                                                    if (newProperties.Value3DownGridPosition.Equals(Value3DownGridPosition))
                                                                                                                                                                                        return true;
            // Reached if obj is not a GeneralWidgetValueModel, including null, or if any compared
            // member differs.
            return false;
        }

        /// <summary>
        /// Gets the same hashcode for two instances if they are the same value
        /// </summary>
        public override int GetHashCode()
        {
            // Equal instances must give equal hash codes, so this list has to stay the same as the
            // members compared in Equals. When a member is added to one, add it to the other.
            var hashCode = new HashCode();

            // Every member here can be set or depends on a settable property. The hash changes
            // whenever the model changes, so an instance used as a dictionary key or stored in a
            // hash set cannot be found again after a change.
            hashCode.Add(Value1);
            hashCode.Add(Value2Down);
            hashCode.Add(Value2Up);
            hashCode.Add(Value2);
            hashCode.Add(Value2_SliderValue);
            hashCode.Add(Value3Down);
            hashCode.Add(Value3Up);
            hashCode.Add(Value3);
            hashCode.Add(Value3_SliderValue);
            hashCode.Add(Mode1);
            hashCode.Add(Mode2);
            hashCode.Add(Mode3);
            hashCode.Add(Value2Unit);
            hashCode.Add(Value3Unit);
            hashCode.Add(Icon);
            hashCode.Add(IconSource);
            hashCode.Add(IsIconVisible);
            hashCode.Add(DisplayNameAlignment);
            hashCode.Add(Color);
            hashCode.Add(Value2OutOfBounds);
            hashCode.Add(Value3OutOfBounds);
            hashCode.Add(IsValue1SwitchVisible);
            hashCode.Add(IsValue2Visible);
            hashCode.Add(IsValue3Visible);
            hashCode.Add(IsMode1Visible);
            hashCode.Add(IsMode1Changeable);
            hashCode.Add(IsMode2Visible);
            hashCode.Add(IsMode2Changeable);
            hashCode.Add(IsMode3Visible);
            hashCode.Add(IsMode3Changeable);
            hashCode.Add(IsValue2SliderVisible);
            hashCode.Add(IsValue3SliderVisible);
            hashCode.Add(IsValue2SliderValuesVisible);
            hashCode.Add(IsValue3SliderValuesVisible);
            hashCode.Add(IsValue2SliderButtonsVisible);
            hashCode.Add(IsValue3SliderButtonsVisible);
            hashCode.Add(IsValue2SliderButtonsInverted);
            hashCode.Add(Value2UpGridPosition);
            hashCode.Add(Value2DownGridPosition);
            hashCode.Add(IsValue3SliderButtonsInverted);
            hashCode.Add(Value3UpGridPosition);
            hashCode.Add(Value3DownGridPosition);

            // HashCode mixes the added values in order. Reordering these Add calls changes the
            // result but not whether equal instances agree.
            return hashCode.ToHashCode();
        }
    }
}
