/*
 * Holds the display state of an air-conditioning widget and reports each change through
 * PropertyChanged so bound views refresh. Setters store a value only when it differs, then raise
 * their own name plus any computed properties that read it, such as the precision strings, the
 * mode icon and OutOfBounds. TemperatureRequest also feeds an integer slider value in tenths
 * unless CurrentTemperatureSliderEditing is set, so an incoming request does not overwrite a drag
 * in progress. A ThemeChanged subscription made in the constructor re-raises theme-dependent
 * properties, and Equals and GetHashCode compare current state rather than identity.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

public class ACWidgetValueModel : INotifyPropertyChanged
{
	/// <summary>
	/// Stays at -1 until set, so both precision strings end in "|-1" before a precision arrives.
	/// </summary>
	private int decimalPrecision = -1;

	/// <summary>
	/// Both limits start as NaN, and every comparison with NaN is false, so OutOfBounds stays false
	/// until real limits are set.
	/// </summary>
	private double dataMinimum = double.NaN;
	
	private double dataMaximum = double.NaN;

	private string unit;
	
	#region PROPERTIES

	// readonly data
	public string IconSource { get; } = Constants.SupportedDeviceIcons["Temperature"];
	public string SliderMinIconSource { get; } = Constants.SupportedDeviceIcons["Snowflake"];
	public string SliderMaxIconSource { get; } = Constants.SupportedDeviceIcons["Heat"];
	
	// API data
	private int? acMode;
	/// <summary>
	/// Besides its own name, raises the icon source and icon color, since both switch on this
	/// value.
	/// </summary>
	public int? AcMode {
		get => acMode;
		set {
			if (acMode != value) {
				acMode = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(AcModeIconSource));
				OnPropertyChanged(nameof(AcModeIconColor));
			}
		}
	}

	private double? currentTemperature;
	public double? CurrentTemperature {
		get => currentTemperature;
		set {
			if (currentTemperature != value) {
				currentTemperature = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(CurrentTemperatureAndPrecision));
				OnPropertyChanged(nameof(OutOfBounds));
			}
		}
	}

	/// <summary>
	/// Joins value and precision with a pipe, e.g. 21.5 and 1 give "21.5|1", while a null
	/// temperature gives "|1"; the number is formatted with the current culture.
	/// </summary>
	public string CurrentTemperatureAndPrecision => CurrentTemperature + "|" + DecimalPrecision;

	/// <summary>
	/// Set while the user drags the request slider; TemperatureRequest reads it to leave the slider
	/// value alone during the drag.
	/// </summary>
	private bool currentTemperatureSliderEditing;
	public bool CurrentTemperatureSliderEditing {
		get => currentTemperatureSliderEditing;
		set {
			if (currentTemperatureSliderEditing != value) {
				currentTemperatureSliderEditing = value;
				OnPropertyChanged();
			}
		}
	}

	/// <summary>
	/// The request in tenths as an integer, e.g. a request of 21.5 is held as 215.
	/// </summary>
	private int temperatureRequest_SliderValue;
	public int TemperatureRequest_SliderValue {
		get => temperatureRequest_SliderValue;
		set {
			if (temperatureRequest_SliderValue != value) {
				temperatureRequest_SliderValue = value;
				OnPropertyChanged();
			}
		}
	}

	private double? temperatureRequest;
	public double? TemperatureRequest {
		get => temperatureRequest;
		set {
			// A null value is ignored, so the previous request stays in place instead of being
			// cleared.
			if (temperatureRequest != value && value != null) {
				temperatureRequest = value;
				if (!CurrentTemperatureSliderEditing) {
					// Math.Round rounds halves to even by default, so 2.25 becomes 22.5 and then
					// 22, while 21.46 becomes 214.6 and then 215.
					TemperatureRequest_SliderValue = (int) Math.Round(value.Value * 10, 0);
				}
				OnPropertyChanged();
				OnPropertyChanged(nameof(TemperatureRequestAndPrecision));
			}
		}
	}
	public string TemperatureRequestAndPrecision => TemperatureRequest + "|" + DecimalPrecision;

	private List<string> modes;
	/// <summary>
	/// The list setters compare references, so assigning a new list with the same items still
	/// raises PropertyChanged.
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

	private List<string> modesStrength;
	public List<string> ModesStrength {
		get => modesStrength;
		set {
			if (modesStrength != value) {
				modesStrength = value;
				OnPropertyChanged();
			}
		}
	}
	private string modeStrength;
	public string ModeStrength {
		get => modeStrength;
		set {
			if (modeStrength != value) {
				modeStrength = value;
				OnPropertyChanged();
			}
		}
	}

	private List<string> modesLamella;
	public List<string> ModesLamella {
		get => modesLamella;
		set {
			if (modesLamella != value) {
				modesLamella = value;
				OnPropertyChanged();
			}
		}
	}
	private string modeLamella;
	public string ModeLamella {
		get => modeLamella;
		set {
			if (modeLamella != value) {
				modeLamella = value;
				OnPropertyChanged();
			}
		}
	}

	// calculated data
	public string AcModeIconSource {
		get {
			// Codes 1 to 3 pick the colored snowflake, fan and heat icons and 4 to 6 the plain
			// ones; 0, null and any other code give an empty string.
			switch (AcMode) {
				case 0:
					return "";
				case 1:
					return Constants.SupportedDeviceIcons["Snowflake_Blue"];
				case 2:
					return Constants.SupportedDeviceIcons["Fan_Green"];
				case 3:
					return Constants.SupportedDeviceIcons["Heat_Red"];
				case 4:
					return Constants.SupportedDeviceIcons["Snowflake"];
				case 5:
					return Constants.SupportedDeviceIcons["Fan"];
				case 6:
					return Constants.SupportedDeviceIcons["Heat"];
				default:
					return "";
			}
		}
	}
	public Color AcModeIconColor {
		get {
			// Codes 1 to 3 get fixed blue, green and red; every other code, null included, follows
			// the theme with black on Light and white otherwise.
			switch (AcMode) {
				case 0:
					return AppThemeHelper.Instance.CurrentTheme == AppTheme.Light ? Colors.Black : Colors.White;
				case 1:
					return Colors.Blue;
				case 2:
					return Colors.Green;
				case 3:
					return Colors.Red;
				case 4:
					return AppThemeHelper.Instance.CurrentTheme == AppTheme.Light ? Colors.Black : Colors.White;
				case 5:
					return AppThemeHelper.Instance.CurrentTheme == AppTheme.Light ? Colors.Black : Colors.White;
				case 6:
					return AppThemeHelper.Instance.CurrentTheme == AppTheme.Light ? Colors.Black : Colors.White;
				default:
					return AppThemeHelper.Instance.CurrentTheme == AppTheme.Light ? Colors.Black : Colors.White;
			}
		}
	}

	// indexing data
	public string Unit {
		get => unit;
		set {
			if (unit != value) {
				unit = value;
				OnPropertyChanged();
			}
		}
	}

	public int DecimalPrecision {
		get => decimalPrecision;
		set {
			// A change also refreshes both precision strings, because they embed this number.
			if (DecimalPrecision != value) {
				decimalPrecision = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(CurrentTemperatureAndPrecision));
				OnPropertyChanged(nameof(TemperatureRequestAndPrecision));
			}
		}
	}

	public double DataMinimum {
		get => dataMinimum;
		set {
			if (dataMinimum != value) {
				dataMinimum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(OutOfBounds));
			}
		}
	}

	public double DataMaximum {
		get => dataMaximum;
		set {
			if (dataMaximum != value) {
				dataMaximum = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(OutOfBounds));
			}
		}
	}
	
	// calculated indexing data
	public bool OutOfBounds => currentTemperature > dataMaximum || currentTemperature < DataMinimum;
	
	// widget display
	private bool isTemperatureRequestVisible;
	/// <summary>
	/// The visibility and changeability flags are plain notifying properties; nothing in this class
	/// derives them from other values.
	/// </summary>
	public bool IsTemperatureRequestVisible {
		get => isTemperatureRequestVisible;
		set {
			if (isTemperatureRequestVisible != value) {
				isTemperatureRequestVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isSliderVisible;
	public bool IsSliderVisible {
		get => isSliderVisible;
		set {
			if (isSliderVisible != value) {
				isSliderVisible = value;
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

	private bool isModeStrengthVisible;
	public bool IsModeStrengthVisible {
		get => isModeStrengthVisible;
		set {
			if (isModeStrengthVisible != value) {
				isModeStrengthVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isModeStrengthChangeable;
	public bool IsModeStrengthChangeable {
		get => isModeStrengthChangeable;
		set {
			if (isModeStrengthChangeable != value) {
				isModeStrengthChangeable = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isModeLamellaVisible;
	public bool IsModeLamellaVisible {
		get => isModeLamellaVisible;
		set {
			if (isModeLamellaVisible != value) {
				isModeLamellaVisible = value;
				OnPropertyChanged();
			}
		}
	}

	private bool isModeLamellaChangeable;
	public bool IsModeLamellaChangeable {
		get => isModeLamellaChangeable;
		set {
			if (isModeLamellaChangeable != value) {
				isModeLamellaChangeable = value;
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
	private void OnPropertyChanged([CallerMemberName] string propertyName = "")
	{
		PropertyChanged?.Invoke(this, new(propertyName));
	}

	#endregion

	/// <summary>
	/// The lambda captures this model; the helper holds its listeners weakly, so the model can still
	/// be collected.
	/// </summary>
	public ACWidgetValueModel()
	{
		// update the icons and boundary status depending on app theme
		AppThemeHelper.Instance.ThemeChanged += (_, _) =>
		{
			// The icon strings are read-only, so raising them only makes bindings re-read them
			// after the theme switches.
			OnPropertyChanged(nameof(IconSource));
			OnPropertyChanged(nameof(SliderMinIconSource));
			OnPropertyChanged(nameof(SliderMaxIconSource));
			OnPropertyChanged(nameof(OutOfBounds));
		};
	}

	#region OBJECT OVERRIDES

	public override bool Equals(object? obj)
	{
		// Compares state member by member; the option lists, the slider editing flag, the limits
		// and the icon properties are not part of equality, so models differing only there compare
		// equal.
		if (obj is ACWidgetValueModel model) {
			return model.AcMode.Equals(AcMode)
			       && model.CurrentTemperature.Equals(CurrentTemperature)
			       && model.CurrentTemperatureAndPrecision.Equals(CurrentTemperatureAndPrecision)
			       && model.TemperatureRequest_SliderValue.Equals(TemperatureRequest_SliderValue)
			       && model.TemperatureRequest.Equals(TemperatureRequest)
			       && model.TemperatureRequestAndPrecision.Equals(TemperatureRequestAndPrecision)
			       && Equals(model.Mode, Mode)
			       && Equals(model.ModeStrength, ModeStrength)
			       && Equals(model.ModeLamella, ModeLamella)
			       && Equals(model.Unit, Unit)
			       && model.DecimalPrecision.Equals(DecimalPrecision)
			       && model.OutOfBounds.Equals(OutOfBounds)
			       && model.IsTemperatureRequestVisible.Equals(IsTemperatureRequestVisible)
			       && model.IsSliderVisible.Equals(IsSliderVisible)
			       && model.IsModeVisible.Equals(IsModeVisible)
			       && model.IsModeChangeable.Equals(IsModeChangeable)
			       && model.IsModeStrengthVisible.Equals(IsModeStrengthVisible)
			       && model.IsModeStrengthChangeable.Equals(IsModeStrengthChangeable)
			       && model.IsModeLamellaVisible.Equals(IsModeLamellaVisible)
			       && model.IsModeLamellaChangeable.Equals(IsModeLamellaChangeable);
		}

		return false;
	}

	public override int GetHashCode()
	{
		// Hashes the members used by Equals plus the three read-only icon strings; since these are
		// mutable, the hash changes after any listed property changes, so an instance must not be
		// mutated while it is a key in a hashed collection.
		return (AcMode,
			CurrentTemperature,
			CurrentTemperatureAndPrecision,
			TemperatureRequest_SliderValue,
			TemperatureRequest,
			TemperatureRequestAndPrecision,
			Mode,
			ModeStrength,
			ModeLamella,
			IconSource,
			SliderMinIconSource,
			SliderMaxIconSource,
			Unit,
			DecimalPrecision,
			OutOfBounds,
			IsTemperatureRequestVisible,
			IsSliderVisible,
			IsModeVisible,
			IsModeChangeable,
			IsModeStrengthVisible,
			IsModeStrengthChangeable,
			IsModeLamellaVisible,
			IsModeLamellaChangeable).GetHashCode();
	}

	#endregion
}
