/*
 * Holds the bindable state of a time switch widget: on state, start and end time and date, yearly
 * repeat, weekdays and mode, plus visibility flags for each section. Each time and date has a
 * nullable device value and a non-null picker value. A device update is copied into the picker
 * only while the matching editing flag is false, so it does not overwrite a value being edited.
 * When a time picker's value changes while its flag is set, the new time is sent as a
 * TriggerSendCommandMessage through WeakReferenceMessenger and the flag is cleared. Every setter
 * notifies only on an actual change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class TimeSwitchWidgetValueModel : INotifyPropertyChanged
{
    /// <summary>
    /// Read once at construction from the icon table; the constructor's theme handler only
    /// re-raises its notification.
    /// </summary>
    public string IconSource { get; } = Constants.SupportedDeviceIcons["Clock"];

    /// <summary>
    /// Prefixes the variable names the time pickers send, as StructName plus ".tStartTime" or
    /// ".tEndTime".
    /// </summary>
    private string structName;
    public string StructName
    {
        get => structName;
        set
        {
            if (structName != value)
            {
                structName = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? isTurnedOn;
    public bool? IsTurnedOn
    {
        get => isTurnedOn;
        set
        {
            if (isTurnedOn != value)
            {
                isTurnedOn = value;
                OnPropertyChanged();
            }
        }
    }

    private TimeSpan? startTime;
    public TimeSpan? StartTime
    {
        get => startTime;
        set
        {
            if (startTime != value)
            {
                startTime = value;

                // A null device value leaves the picker at its last value, since the picker value
                // cannot be null. Because the editing flag is false on this path, the picker
                // setter does not send the device value back.
                if (!StartTimePickerEditing && value != null)
                {
                    // The cast follows the null check above; casting a null TimeSpan? would throw.
                    StartTime_PickerValue = (TimeSpan)value;
                }

                // Raised after the picker copy, so listeners see StartTime_PickerValue change
                // before StartTime.
                OnPropertyChanged();
            }
        }
    }

    private TimeSpan startTime_PickerValue;
    public TimeSpan StartTime_PickerValue
    {
        get => startTime_PickerValue;
        set
        {
            if (startTime_PickerValue != value)
            {
                startTime_PickerValue = value;
                OnPropertyChanged();

                // The editing flag must already be true when the picker value changes; otherwise
                // the change is only stored. For a picked 07:30, the message carries the Unix
                // epoch advanced by 7 h 30 min under StructName + ".tStartTime".
                if (StartTimePickerEditing)
                {
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new(StructName + ".tStartTime", DateTime.UnixEpoch.Add(StartTime_PickerValue))));
                    // Clearing the flag after sending lets later device values flow into the
                    // picker again. It also stops a further picker change from being sent until
                    // the flag is set once more.
                    StartTimePickerEditing = false;
                }
            }
        }
    }

    /// <summary>
    /// While true, StartTime leaves the picker alone and a picker change is sent;
    /// StartTime_PickerValue clears it after sending.
    /// </summary>
    private bool startTimePickerEditing;
    public bool StartTimePickerEditing
    {
        get => startTimePickerEditing;
        set
        {
            if (startTimePickerEditing != value)
            {
                startTimePickerEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private TimeSpan? endTime;
    public TimeSpan? EndTime
    {
        get => endTime;
        set
        {
            if (endTime != value)
            {
                endTime = value;

                // Same rules as StartTime: a null value keeps the last picker time, and nothing is
                // copied while EndTimePickerEditing is set.
                if (!EndTimePickerEditing && value != null)
                {
                    EndTime_PickerValue = (TimeSpan)value;
                }

                OnPropertyChanged();
            }
        }
    }

    private TimeSpan endTime_PickerValue;
    public TimeSpan EndTime_PickerValue
    {
        get => endTime_PickerValue;
        set
        {
            if (endTime_PickerValue != value)
            {
                endTime_PickerValue = value;
                OnPropertyChanged();

                // Sends under StructName + ".tEndTime", encoding the time of day as an offset from
                // the Unix epoch, then clears the flag.
                if (EndTimePickerEditing)
                {
                    WeakReferenceMessenger.Default.Send(new TriggerSendCommandMessage(new(StructName + ".tEndTime", DateTime.UnixEpoch.Add(EndTime_PickerValue))));
                    EndTimePickerEditing = false;
                }
            }
        }
    }

    /// <summary>
    /// Works like StartTimePickerEditing for the end time; EndTime_PickerValue clears it after
    /// sending.
    /// </summary>
    private bool endTimePickerEditing;
    public bool EndTimePickerEditing
    {
        get => endTimePickerEditing;
        set
        {
            if (endTimePickerEditing != value)
            {
                endTimePickerEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private DateTime? startDate;
    public DateTime? StartDate
    {
        get => startDate;
        set
        {
            if (startDate != value)
            {
                startDate = value;

                // The date picker is fed from StartDate the same way; a null StartDate leaves the
                // previous picker date.
                if (!StartDatePickerEditing && value != null)
                {
                    StartDate_PickerValue = (DateTime)value;
                }

                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Bound to the start-date picker; it keeps the default DateTime until a non-null StartDate is
    /// copied in.
    /// </summary>
    private DateTime startDate_PickerValue;
    public DateTime StartDate_PickerValue
    {
        get => startDate_PickerValue;
        set
        {
            if (startDate_PickerValue != value)
            {
                startDate_PickerValue = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Read by StartDate only; while true, StartDate stops copying into StartDate_PickerValue.
    /// </summary>
    private bool startDatePickerEditing;
    public bool StartDatePickerEditing
    {
        get => startDatePickerEditing;
        set
        {
            if (startDatePickerEditing != value)
            {
                startDatePickerEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private DateTime? endDate;
    public DateTime? EndDate
    {
        get => endDate;
        set
        {
            if (endDate != value)
            {
                endDate = value;

                // Mirrors StartDate: copies into EndDate_PickerValue only for a non-null date
                // while EndDatePickerEditing is false.
                if (!EndDatePickerEditing && value != null)
                {
                    EndDate_PickerValue = (DateTime)value;
                }

                OnPropertyChanged();
            }
        }
    }

    private DateTime endDate_PickerValue;
    public DateTime EndDate_PickerValue
    {
        get => endDate_PickerValue;
        set
        {
            if (endDate_PickerValue != value)
            {
                endDate_PickerValue = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Read by EndDate only, to keep device updates from overwriting the end-date picker while it
    /// is true.
    /// </summary>
    private bool endDatePickerEditing;
    public bool EndDatePickerEditing
    {
        get => endDatePickerEditing;
        set
        {
            if (endDatePickerEditing != value)
            {
                endDatePickerEditing = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? yearly;
    public bool? Yearly
    {
        get => yearly;
        set
        {
            if (yearly != value)
            {
                yearly = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Each weekday is a nullable flag compared with lifted !=, so a change between null and false
    /// still notifies.
    /// </summary>
    private bool? monday;
    public bool? Monday
    {
        get => monday;
        set
        {
            if (monday != value)
            {
                monday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? tuesday;
    public bool? Tuesday
    {
        get => tuesday;
        set
        {
            if (tuesday != value)
            {
                tuesday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? wednesday;
    public bool? Wednesday
    {
        get => wednesday;
        set
        {
            if (wednesday != value)
            {
                wednesday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? thursday;
    public bool? Thursday
    {
        get => thursday;
        set
        {
            if (thursday != value)
            {
                thursday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? friday;
    public bool? Friday
    {
        get => friday;
        set
        {
            if (friday != value)
            {
                friday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? saturday;
    public bool? Saturday
    {
        get => saturday;
        set
        {
            if (saturday != value)
            {
                saturday = value;
                OnPropertyChanged();
            }
        }
    }

    private bool? sunday;
    public bool? Sunday
    {
        get => sunday;
        set
        {
            if (sunday != value)
            {
                sunday = value;
                OnPropertyChanged();
            }
        }
    }

    private List<string> modes;
    public List<string> Modes
    {
        get => modes;
        set
        {
            // Compares references only: replacing the list notifies, but adding to or removing
            // from the same list instance does not.
            if (modes != value)
            {
                modes = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Strings compare by value, so assigning an equal string from another source raises nothing.
    /// </summary>
    private string mode;
    public string Mode
    {
        get => mode;
        set
        {
            if (mode != value)
            {
                mode = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isStartTimeVisible;
    public bool IsStartTimeVisible
    {
        get => isStartTimeVisible;
        set
        {
            if (isStartTimeVisible != value)
            {
                isStartTimeVisible = value;
                OnPropertyChanged();
                // IsTimeVisible is derived and has no setter, so each of its inputs raises it by
                // name.
                OnPropertyChanged(nameof(IsTimeVisible));
            }
        }
    }

    private bool isEndTimeVisible;
    public bool IsEndTimeVisible
    {
        get => isEndTimeVisible;
        set
        {
            if (isEndTimeVisible != value)
            {
                isEndTimeVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsTimeVisible));
            }
        }
    }

    public bool IsTimeVisible
    {
        // True when either time row is visible; false only when both are hidden.
        get => IsStartTimeVisible || IsEndTimeVisible;
    }

    private bool isStartDateVisible;
    public bool IsStartDateVisible
    {
        get => isStartDateVisible;
        set
        {
            if (isStartDateVisible != value)
            {
                isStartDateVisible = value;
                OnPropertyChanged();
                // Same pattern as the time flags: IsDateVisible is computed on read, so this
                // setter announces it.
                OnPropertyChanged(nameof(IsDateVisible));
            }
        }
    }

    private bool isEndDateVisible;
    public bool IsEndDateVisible
    {
        get => isEndDateVisible;
        set
        {
            if (isEndDateVisible != value)
            {
                isEndDateVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsDateVisible));
            }
        }
    }

    public bool IsDateVisible
    {
        get => IsStartDateVisible || IsEndDateVisible;
    }

    private bool isDateYearlyVisible;
    public bool IsDateYearlyVisible
    {
        get => isDateYearlyVisible;
        set
        {
            if (isDateYearlyVisible != value)
            {
                isDateYearlyVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isDaysVisible;
    public bool IsDaysVisible
    {
        get => isDaysVisible;
        set
        {
            if (isDaysVisible != value)
            {
                isDaysVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isModeVisible;
    public bool IsModeVisible
    {
        get => isModeVisible;
        set
        {
            if (isModeVisible != value)
            {
                isModeVisible = value;
                OnPropertyChanged();
            }
        }
    }

    private bool isModeChangeable;
    public bool IsModeChangeable
    {
        get => isModeChangeable;
        set
        {
            if (isModeChangeable != value)
            {
                isModeChangeable = value;
                OnPropertyChanged();
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    public TimeSwitchWidgetValueModel()
    {
        // Re-raises IconSource on each theme change so bindings read it again.
        AppThemeHelper.Instance.ThemeChanged += (_, _) => OnPropertyChanged(nameof(IconSource));
    }

    public override bool Equals(object? obj)
    {
        if (obj is TimeSwitchWidgetValueModel other)
        {
            // Compares device values, picker values, weekdays, visibility flags and mode;
            // StructName, Modes and the four editing flags are not part of equality.
            return
                other.IsTurnedOn.Equals(IsTurnedOn) &&
                other.StartDate.Equals(StartDate) &&
                other.StartDate_PickerValue.Equals(StartDate_PickerValue) &&
                other.EndDate.Equals(EndDate) &&
                other.EndDate_PickerValue.Equals(EndDate_PickerValue) &&
                other.Yearly.Equals(Yearly) &&
                other.StartTime.Equals(StartTime) &&
                other.StartTime_PickerValue.Equals(StartTime_PickerValue) &&
                other.EndTime.Equals(EndTime) &&
                other.EndTime_PickerValue.Equals(EndTime_PickerValue) &&
                other.Monday.Equals(Monday) &&
                other.Tuesday.Equals(Tuesday) &&
                other.Wednesday.Equals(Wednesday) &&
                other.Thursday.Equals(Thursday) &&
                other.Friday.Equals(Friday) &&
                other.Saturday.Equals(Saturday) &&
                other.Sunday.Equals(Sunday) &&
                other.IsStartTimeVisible.Equals(IsStartTimeVisible) &&
                other.IsEndTimeVisible.Equals(IsEndTimeVisible) &&
                other.IsStartDateVisible.Equals(IsStartDateVisible) &&
                other.IsEndDateVisible.Equals(IsEndDateVisible) &&
                other.IsDaysVisible.Equals(IsDaysVisible) &&
                string.Equals(other.Mode, Mode) &&
                other.IsModeVisible.Equals(IsModeVisible) &&
                other.IsModeChangeable.Equals(IsModeChangeable)
            ;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // HashCode.Combine takes at most eight values, so the builder adds all twenty-five
        // members, matching the Equals list in the same order.
        HashCode hashCode = new();

        hashCode.Add(IsTurnedOn);
        hashCode.Add(StartDate);
        hashCode.Add(StartDate_PickerValue);
        hashCode.Add(EndDate);
        hashCode.Add(EndDate_PickerValue);
        hashCode.Add(Yearly);
        hashCode.Add(StartTime);
        hashCode.Add(StartTime_PickerValue);
        hashCode.Add(EndTime);
        hashCode.Add(EndTime_PickerValue);
        hashCode.Add(Monday);
        hashCode.Add(Tuesday);
        hashCode.Add(Wednesday);
        hashCode.Add(Thursday);
        hashCode.Add(Friday);
        hashCode.Add(Saturday);
        hashCode.Add(Sunday);
        hashCode.Add(IsStartTimeVisible);
        hashCode.Add(IsEndTimeVisible);
        hashCode.Add(IsStartDateVisible);
        hashCode.Add(IsEndDateVisible);
        hashCode.Add(IsDaysVisible);
        hashCode.Add(Mode);
        hashCode.Add(IsModeVisible);
        hashCode.Add(IsModeChangeable);

        return hashCode.ToHashCode();
    }
}
