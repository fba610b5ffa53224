/*
 * Holds the display state of a blinds widget and notifies bound views through PropertyChanged.
 * Position and angle follow the same pattern: an incoming value is copied into its slider value
 * unless the matching editing flag is set, and the value and its limits raise the matching
 * out-of-bounds flag. The icon is chosen from where the position sits between its limits, so the
 * position value and both position limits also raise IconSource. A ThemeChanged subscription made
 * in the constructor re-raises the icon and both bound flags, and Equals and GetHashCode use the
 * same set of state members.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class BlindsWidgetValueModel : INotifyPropertyChanged
{
	/// <summary>
	/// Limits start as NaN, and every comparison with NaN is false, so both out-of-bounds flags
	/// stay false and IconSource falls to the default icon until limits are set.
	/// </summary>
	private double positionDataMinimum = double.NaN;
	private double positionDataMaximum = double.NaN;

	private double angleDataMinimum = double.NaN;
	private double angleDataMaximum = double.NaN;

	private string positionUnit;
	private string angleUnit;

	/// <summary>
	/// The lambda captures this model; the helper holds its listeners weakly, so the model can still
	/// be collected.
	/// </summary>
	public BlindsWidgetValueModel()
	{
		// update the icon and boundary status depending on app theme
		AppThemeHelper.Instance.ThemeChanged += (_, _) =>
		{
			// Raised on each theme change so bindings re-read the icon and both bound flags.
			OnPropertyChanged(nameof(IconSource));
			OnPropertyChanged(nameof(PositionOutOfBounds));
			OnPropertyChanged(nameof(AngleOutOfBounds));
		};
	}

	#region PROPERTIES

	// API data
	private bool? active;
	/// <summary>
	/// A notifying value only; it takes part in neither Equals nor GetHashCode.
	/// </summary>
	public bool? Active {
		get => active;
		set {
			if (active != value) {
				active = value;
				OnPropertyChanged();
			}
		}
	}

	private bool? positionUp;
	public bool? PositionUp {
		get => positionUp;
		set {
			if (positionUp != value) {
				positionUp = value;
				OnPropertyChanged();
			}
		}
	}

	private bool? positionDown;
	public bool? PositionDown {
		get => positionDown;
		set {
			if (positionDown != value) {
				positionDown = value;
				OnPropertyChanged();
			}
		}
	}

	private int? positionValue;
	public int? PositionValue {
		get => positionValue;
		set {
			if (positionValue != value) {
				positionValue = value;
				// While the user drags the position slider, incoming values update PositionValue
				// but leave the slider value where the user put it.
				if (!PositionSliderEditing) {
					PositionValue_SliderValue = value;
				}
				OnPropertyChanged();
				OnPropertyChanged(nameof(IconSource));
				OnPropertyChanged(nameof(PositionOutOfBounds));
			}
		}
	}
	
	private bool positionSliderEditing;
	public bool PositionSliderEditing {
		get => positionSliderEditing;
		set {
			if (positionSliderEditing != value) {
				positionSliderEditing = value;
				OnPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Copied one to one from PositionValue, without any scaling.
	/// </summary>
	private int? positionValue_SliderValue;
	public int? PositionValue_SliderValue {
		get => positionValue_SliderValue;
		set {
			if (positionValue_SliderValue != value) {
				positionValue_SliderValue = value;
				OnPropertyChanged();
			}
		}
	}
	
	private bool? angleUp;
	public bool? AngleUp {
		get => angleUp;
		set {
			if (angleUp != value) {
				angleUp = value;
				OnPropertyChanged();
			}
		}
	}

	private bool? angleDown;
	public bool? AngleDown {
		get => angleDown;
		set {
			if (angleDown != value) {
				angleDown = value;
				OnPropertyChanged();
			}
		}
	}

	private int? angleValue;
	public int? AngleValue {
		get => angleValue;
		set {
			if (angleValue != value) {
				angleValue = value;
				// Same editing guard as the position; the angle does not affect the icon, so only
				// AngleOutOfBounds is raised alongside it.
				if (!AngleSliderEditing) {
					AngleValue_SliderValue = value;
				}
				OnPropertyChanged();
				OnPropertyChanged(nameof(AngleOutOfBounds));
			}
		}
	}
	
	private bool angleSliderEditing;
	public bool AngleSliderEditing {
		get => angleSliderEditing;
		set {
			if (angleSliderEditing != value) {
				angleSliderEditing = value;
				OnPropertyChanged();
			}
		}
	}

	private int? angleValue_SliderValue;
	public int? AngleValue_SliderValue {
		get => angleValue_SliderValue;
		set {
			if (angleValue_SliderValue != value) {
				angleValue_SliderValue = value;
				OnPropertyChanged();
			}
		}
	}

	private List<string> modes;
	/// <summary>
	/// The setter compares references, so assigning a new list with the same items still raises
	/// PropertyChanged.
	/// </summary>
	public List<string> Modes {
		get => modes;
		set {
			if (modes != value) {
				modes = value;
				OnPropertyChanged();
			}
		}
	}
	private string mode;
	public string Mode {
		get => mode;
		set {
			if (mode != value) {
				mode = value;
				OnPropertyChanged();
			}
		}
	}

	// calculated data
	public string IconSource {
		get {
			// The nullable int lifts the arithmetic to double?, so with limits 0 and 100 a value
			// of 30 gives 0.3; a null value, NaN limits or equal limits (0/0 is NaN, anything else
			// over 0 is infinite) give a result that no range matches.
			var positionPercent = (PositionValue - PositionDataMinimum) / (PositionDataMaximum - PositionDataMinimum);

			// Each case covers a quarter of the range: exactly 0.25 lands on Blinds_0, 0.3 on
			// Blinds_25, and 0.8, anything below 0 or above 1, and null all reach the default
			// Blinds icon.
			switch (positionPercent) {
				case >= 0.00 and <= 0.25:
					return Constants.SupportedDeviceIcons["Blinds_0"];
				case > 0.25 and <= 0.50:
					return Constants.SupportedDeviceIcons["Blinds_25"];
				case > 0.50 and <= 0.75:
					return Constants.SupportedDeviceIcons["Blinds_50"];
				default:
					return Constants.SupportedDeviceIcons["Blinds"];
			}
		}
	}

	// indexing data
	public string PositionUnit {
		get => positionUnit;
		set {
			if (positionUnit != value) {
				positionUnit = value;
				OnPropertyChanged();
			}
		}
	}

	public double PositionDataMinimum {
		get => positionDataMinimum;
		set {
			if (positionDataMinimum != value) {
				positionDataMinimum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(IconSource));
				OnPropertyChanged(nameof(PositionOutOfBounds));
			}
		}
	}

	public double PositionDataMaximum {
		get => positionDataMaximum;
		set {
			if (positionDataMaximum != value) {
				positionDataMaximum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(IconSource));
				OnPropertyChanged(nameof(PositionOutOfBounds));
			}
		}
	}

	/// <summary>
	/// Lifted comparisons with a null PositionValue are false, so a missing value never counts as
	/// out of bounds.
	/// </summary>
	public bool PositionOutOfBounds => PositionValue > positionDataMaximum || PositionValue < PositionDataMinimum;

	public string AngleUnit {
		get => angleUnit;
		set {
			if (angleUnit != value) {
				angleUnit = value;
				OnPropertyChanged();
			}
		}
	}

	public double AngleDataMinimum {
		get => angleDataMinimum;
		set {
			if (angleDataMinimum != value) {
				angleDataMinimum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(AngleOutOfBounds));
			}
		}
	}

	public double AngleDataMaximum {
		get => angleDataMaximum;
		set {
			if (angleDataMaximum != value) {
				angleDataMaximum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(AngleOutOfBounds));
			}
		}
	}

	/// <summary>
	/// Same rule for the angle: a null value or NaN limits leave this false.
	/// </summary>
	public bool AngleOutOfBounds => AngleValue > AngleDataMaximum || AngleValue < AngleDataMinimum;
	
	// widget display
	private bool isPositionValueVisible;
	/// <summary>
	/// The visibility and changeability flags are plain notifying properties; nothing in this class
	/// derives them from other values.
	/// </summary>
	public bool IsPositionValueVisible {
		get => isPositionValueVisible;
		set {
			if (isPositionValueVisible != value) {
				isPositionValueVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isAngleValueVisible;
	public bool IsAngleValueVisible {
		get => isAngleValueVisible;
		set {
			if (isAngleValueVisible != value) {
				isAngleValueVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isPositionSliderVisible;
	public bool IsPositionSliderVisible {
		get => isPositionSliderVisible;
		set {
			if (isPositionSliderVisible != value) {
				isPositionSliderVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isAngleSliderVisible;
	public bool IsAngleSliderVisible {
		get => isAngleSliderVisible;
		set {
			if (isAngleSliderVisible != value) {
				isAngleSliderVisible = value;
				OnPropertyChanged();
			}
		}
	}
	
	private bool isModeVisible;
	public bool IsModeVisible {
		get => isModeVisible;
		set {
			if (isModeVisible != value) {
				isModeVisible = value;
				OnPropertyChanged();
			}
		}
	}
	
	private bool isModeChangeable;
	public bool IsModeChangeable {
		get => isModeChangeable;
		set {
			if (isModeChangeable != value) {
				isModeChangeable = value;
				OnPropertyChanged();
			}
		}
	}
	
	#endregion

	#region PROPERTY CHANGED HANDLER

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// CallerMemberName fills in the calling property's name, so setters call this without an
	/// argument and pass a name only for dependent properties.
	/// </summary>
	private void OnPropertyChanged([CallerMemberName] string propertyName = "") {
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	#region OBJECT OVERRIDES

	public override bool Equals(object? obj)
	{
		// Compares state member by member; Active, Modes and both editing flags are left out, so
		// models differing only there compare equal, and IconSource is recomputed for both sides
		// before the string comparison.
		if (obj is BlindsWidgetValueModel model) {
			return model.PositionDown.Equals(PositionDown)
			       && model.PositionUp.Equals(PositionUp)
			       && model.PositionValue.Equals(PositionValue)
			       && model.PositionValue_SliderValue.Equals(PositionValue_SliderValue)
			       && model.AngleDown.Equals(AngleDown)
			       && model.AngleUp.Equals(AngleUp)
			       && model.AngleValue.Equals(AngleValue)
			       && model.AngleValue_SliderValue.Equals(AngleValue_SliderValue)
			       && Equals(model.Mode, Mode)
			       && Equals(model.PositionUnit, PositionUnit)
			       && Equals(model.AngleUnit, AngleUnit)
			       && model.IconSource.Equals(IconSource)
			       && model.PositionOutOfBounds.Equals(PositionOutOfBounds)
			       && model.AngleOutOfBounds.Equals(AngleOutOfBounds)
			       && model.IsPositionValueVisible.Equals(IsPositionValueVisible)
			       && model.IsAngleValueVisible.Equals(IsAngleValueVisible)
			       && model.IsModeVisible.Equals(IsModeVisible)
			       && model.IsModeChangeable.Equals(IsModeChangeable)
			       && model.IsPositionSliderVisible.Equals(IsPositionSliderVisible)
			       && model.IsAngleSliderVisible.Equals(IsAngleSliderVisible);
		}

		return false;
	}

	public override int GetHashCode()
	{
		// Combines the same twenty members that Equals compares, so equal models hash alike; the
		// hash moves whenever any of them changes.
		var hashCode = new HashCode();

		hashCode.Add(PositionDown);
		hashCode.Add(PositionUp);
		hashCode.Add(PositionValue);
		hashCode.Add(PositionValue_SliderValue);
		hashCode.Add(AngleDown);
		hashCode.Add(AngleUp);
		hashCode.Add(AngleValue);
		hashCode.Add(AngleValue_SliderValue);
		hashCode.Add(Mode);
		hashCode.Add(PositionUnit);
		hashCode.Add(AngleUnit);
		hashCode.Add(IconSource);
		hashCode.Add(PositionOutOfBounds);
		hashCode.Add(AngleOutOfBounds);
		hashCode.Add(IsPositionValueVisible);
		hashCode.Add(IsAngleValueVisible);
		hashCode.Add(IsModeVisible);
		hashCode.Add(IsModeChangeable);
		hashCode.Add(IsPositionSliderVisible);
		hashCode.Add(IsAngleSliderVisible);

		return hashCode.ToHashCode();
	}

	#endregion
}
