/*
 * Holds the readings and button states of one charging station widget for data binding. Each
 * setter raises a change notice only when the stored value differs. Writing ThreePhaseCurrentPower
 * feeds three ObservableValue objects. The first write creates them and calls ReloadChartSeries,
 * which wraps each one in a solid gauge series with a gray background. Later writes update the
 * values in place, so the existing gauges follow them. The three series collections stay empty
 * until that first write, and Equals and GetHashCode cover the same fifteen properties.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView.Extensions;
using LiveChartsCore.SkiaSharpView.Painting;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Resources;
using SkiaSharp;

namespace TcIoTCommunicator;

public class ChargingStationWidgetValueModel : INotifyPropertyChanged
{
	#region INotifyPropertyChanged

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// The setters pass nameof explicitly; the CallerMemberName default fills in the caller's name
	/// only when the argument is left out.
	/// </summary>
	private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
	{
		// The handler list is read once through the null-conditional call, so having no
		// subscribers is simply a no-op.
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion

	private string? status;
	public string? Status
	{
		get => status;
		set
		{
			// Each setter returns early on an equal value, so writing the same reading again
			// raises no notice and bindings are not refreshed.
			if (status == value) return;
			status = value;
			OnPropertyChanged(nameof(Status));
		}
	}

	private ushort? batteryLevel;
	public ushort? BatteryLevel
	{
		get => batteryLevel;
		set
		{
			if (batteryLevel == value) return;
			batteryLevel = value;
			OnPropertyChanged(nameof(BatteryLevel));
		}
	}

	private double? currentPower;
	public double? CurrentPower
	{
		get => currentPower;
		set
		{
			if (currentPower == value) return;
			currentPower = value;
			OnPropertyChanged(nameof(CurrentPower));
		}
	}
	
	/// <summary>
	/// Starts as three zeros. The setter compares array references, so assigning a new array with
	/// the same contents still raises a notice, while changing elements of the current array in
	/// place raises none.
	/// </summary>
	private double[] threePhaseMaxPower = new double[3];
	public double[] ThreePhaseMaxPower
	{
		get => threePhaseMaxPower;
		set
		{
			if (threePhaseMaxPower == value) return;
			threePhaseMaxPower = value;
			OnPropertyChanged(nameof(ThreePhaseMaxPower));
		}
	}

	private double[] threePhaseCurrentPower = new double[3];
	public double[] ThreePhaseCurrentPower
	{
		get => threePhaseCurrentPower;
		set
		{
			if (threePhaseCurrentPower == value) return;
			threePhaseCurrentPower = value;
			OnPropertyChanged(nameof(ThreePhaseCurrentPower));

			// Update ObservableValues and Chart if already initialized
			if (ThreePhasePower0 is not null && ThreePhasePower1 is not null && ThreePhasePower2 is not null)
			{
				// Once the values exist they are updated in place rather than replaced, so the
				// gauges built around them keep valid references. An array shorter than three
				// leaves the missing phases at their previous values; for example, [4.2] after [1,
				// 2, 3] gives 4.2, 2 and 3.
				if (value.Length > 0) ThreePhasePower0.Value = value[0];
				if (value.Length > 1) ThreePhasePower1.Value = value[1];
				if (value.Length > 2) ThreePhasePower2.Value = value[2];
			}
			else
			{
				// This branch runs on the first write, or after any of the three was set to null
				// through its public setter, and then all three are created anew. Missing phases
				// start at 0; for example, [1.5, 2.0] gives 1.5, 2.0 and 0.
				if (value.Length > 0) ThreePhasePower0 = new ObservableValue() { Value = value[0]};
				else ThreePhasePower0 = new ObservableValue() { Value = 0 };

				if (value.Length > 1) ThreePhasePower1 = new ObservableValue() { Value = value[1]};
				else ThreePhasePower1 = new ObservableValue() { Value = 0};

				if (value.Length > 2) ThreePhasePower2 = new ObservableValue() { Value = value[2]};
				else ThreePhasePower2 = new ObservableValue() { Value = 0};

				// The series have to be rebuilt here because the previous gauges, if any, wrap the
				// replaced ObservableValue objects and would no longer move.
				ReloadChartSeries();
			}
		}
	}

	// First charging phase [Power]
	public ObservableValue? ThreePhasePower0 { get; set; }
	
	// Second charging phase [Power]
	public ObservableValue? ThreePhasePower1 { get; set; }
	
	// Third charging phase [Power]
	public ObservableValue? ThreePhasePower2 { get; set; }
	
	/// <summary>
	/// Like the other array readings, this is stored and announced as given, with no check on its
	/// length.
	/// </summary>
	private double[] threePhaseAmperage = new double[3];
	public double[] ThreePhaseAmperage
	{
		get => threePhaseAmperage;
		set
		{
			if (threePhaseAmperage == value) return;
			threePhaseAmperage = value;
			OnPropertyChanged(nameof(ThreePhaseAmperage));
		}
	}
	
	private double[] threePhaseVoltage = new double[3];
	public double[] ThreePhaseVoltage
	{
		get => threePhaseVoltage;
		set
		{
			if (threePhaseVoltage == value) return;
			threePhaseVoltage = value;
			OnPropertyChanged(nameof(ThreePhaseVoltage));
		}
	}
	
	private uint? chargingTime;
	public uint? ChargingTime
	{
		get => chargingTime;
		set
		{
			if (chargingTime == value) return;
			chargingTime = value;
			OnPropertyChanged(nameof(ChargingTime));
		}
	}

	private double? chargingEnergy;
	public double? ChargingEnergy
	{
		get => chargingEnergy;
		set
		{
			if (chargingEnergy == value) return;
			chargingEnergy = value;
			OnPropertyChanged(nameof(ChargingEnergy));
		}
	}
	
	private bool? startCharging;
	public bool? StartCharging
	{
		get => startCharging;
		set
		{
			if (startCharging == value) return;
			startCharging = value;
			OnPropertyChanged(nameof(StartCharging));
		}
	}
	
	private bool? stopCharging;
	public bool? StopCharging
	{
		get => stopCharging;
		set
		{
			if (stopCharging == value) return;
			stopCharging = value;
			OnPropertyChanged(nameof(StopCharging));
		}
	}
	
	private bool? reserveCharging;
	public bool? ReserveCharging
	{
		get => reserveCharging;
		set
		{
			if (reserveCharging == value) return;
			reserveCharging = value;
			OnPropertyChanged(nameof(ReserveCharging));
		}
	}

	// Chart series, which should be updated alongside the three phases power variables, as they are sharing the same value.
	public IEnumerable<ISeries> FirstPhaseSeries { get; set; } = new ObservableCollection<ISeries>();
	public IEnumerable<ISeries> SecondPhaseSeries { get; set; } = new ObservableCollection<ISeries>();
	public IEnumerable<ISeries> ThirdPhaseSeries { get; set; } = new ObservableCollection<ISeries>();

	/// <summary>
	/// Builds three new series collections, one per phase, each from its phase value plus the
	/// shared background item, and swaps out the old collections whole. The series properties are
	/// plain auto-properties, so only the notices at the end make bindings pick up the new
	/// collections.
	/// </summary>
	public void ReloadChartSeries()
	{
		// All three phase gauges share the same fill colour and inner radius, and their labels are
		// painted transparent so no value text is drawn on the gauge.
		var firstPhaseGauge = new GaugeItem(
					this.ThreePhasePower0,
					series =>
					{
						series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
						series.InnerRadius = 30;
						series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
					});
				
		var secondPhaseGauge = new GaugeItem(
					this.ThreePhasePower1,
					series =>
					{
						series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
						series.InnerRadius = 30;
				
						series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
					});
				
		var thirdPhaseGauge = new GaugeItem(
					this.ThreePhasePower2,
					series =>
					{
						series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
						series.InnerRadius = 30;
				
						series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
					});
				
		// A single background item is passed to all three builds, so every phase gauge gets the
		// same gray track.
		GaugeItem gaugeBackground = new GaugeItem(
					GaugeItem.Background,
					series =>
					{
						series.Fill = new SolidColorPaint(SKColors.Gray);
						series.InnerRadius = 30;
					});

		// Run before ThreePhaseCurrentPower is first set, the phase values are still null when the
		// gauges are built.
		FirstPhaseSeries = GaugeGenerator.BuildSolidGauge(firstPhaseGauge, gaugeBackground);
		SecondPhaseSeries = GaugeGenerator.BuildSolidGauge(secondPhaseGauge, gaugeBackground);
		ThirdPhaseSeries = GaugeGenerator.BuildSolidGauge(thirdPhaseGauge, gaugeBackground);
		
		OnPropertyChanged(nameof(FirstPhaseSeries));
		OnPropertyChanged(nameof(SecondPhaseSeries));
		OnPropertyChanged(nameof(ThirdPhaseSeries));
	}

	public string IconSource { get; } = Constants.SupportedDeviceIcons["Charging_Station"];

	public ChargingStationWidgetValueModel()
	{
		// The handler captures this instance; the singleton helper holds it weakly. IconSource
		// itself never changes, and the notice only makes bindings read it again.
		AppThemeHelper.Instance.ThemeChanged += (_, _) => OnPropertyChanged(nameof(IconSource));
	}

	/// <summary>
	/// The three visibility flags start false and are plain bool, unlike the nullable readings, so
	/// they always hold a definite value.
	/// </summary>
	private bool isReserveButtonVisible = false;
	public bool IsReserveButtonVisible
	{
		get => isReserveButtonVisible;
		set
		{
			if (isReserveButtonVisible != value)
			{
				isReserveButtonVisible = value;
				OnPropertyChanged(nameof(IsReserveButtonVisible));
			}
		}
	}
	
	private bool isPhase2Visible = false;
	public bool IsPhase2Visible
	{
		get => isPhase2Visible;
		set
		{
			if (isPhase2Visible != value)
			{
				isPhase2Visible = value;
				OnPropertyChanged(nameof(IsPhase2Visible));
			}
		}
	}
	
	private bool isPhase3Visible = false;
	public bool IsPhase3Visible
	{
		get => isPhase3Visible;
		set
		{
			if (isPhase3Visible != value)
			{
				isPhase3Visible = value;
				OnPropertyChanged(nameof(IsPhase3Visible));
			}
		}
	}
	
	/// <summary>
	/// Matches only another model of this type or a subtype. Nullable members compare by value,
	/// with null equal to null. The four array members use the array's own Equals, which tests
	/// identity, so two models match only when they share those array instances.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj is ChargingStationWidgetValueModel valuesCharger)
		{
			return string.Equals(valuesCharger.Status, Status) &&
			valuesCharger.BatteryLevel.Equals(BatteryLevel) &&
			valuesCharger.CurrentPower.Equals(CurrentPower) &&
			valuesCharger.ThreePhaseMaxPower.Equals(ThreePhaseMaxPower) &&
			valuesCharger.ThreePhaseCurrentPower.Equals(ThreePhaseCurrentPower) &&
			valuesCharger.ThreePhaseAmperage.Equals(ThreePhaseAmperage) &&
			valuesCharger.ThreePhaseVoltage.Equals(ThreePhaseVoltage) &&
			valuesCharger.ChargingTime.Equals(ChargingTime) &&
			valuesCharger.ChargingEnergy.Equals(ChargingEnergy) &&
			valuesCharger.StartCharging.Equals(StartCharging) &&
			valuesCharger.StopCharging.Equals(StopCharging) &&
			valuesCharger.ReserveCharging.Equals(ReserveCharging) &&
			valuesCharger.IsPhase2Visible.Equals(IsPhase2Visible) &&
			valuesCharger.IsPhase3Visible.Equals(IsPhase3Visible) &&
			valuesCharger.IsReserveButtonVisible.Equals(IsReserveButtonVisible);

		}
		return false;
	}
	/// <summary>
	/// Adds the same fifteen properties that Equals compares, with the arrays hashed by instance. A
	/// property added to one method has to be added to the other so that models comparing equal
	/// keep equal hashes.
	/// </summary>
	public override int GetHashCode()
	{
		var hash = new HashCode();
		hash.Add(Status);
		hash.Add(BatteryLevel);
		hash.Add(CurrentPower);
		hash.Add(ThreePhaseMaxPower);
		hash.Add(ThreePhaseCurrentPower);
		hash.Add(ThreePhaseAmperage);
		hash.Add(ThreePhaseVoltage);
		hash.Add(ChargingTime);
		hash.Add(ChargingEnergy);
		hash.Add(StartCharging);
		hash.Add(StopCharging);
		hash.Add(ReserveCharging);
		hash.Add(IsReserveButtonVisible);
		hash.Add(IsPhase2Visible);
		hash.Add(IsPhase3Visible);
		return hash.ToHashCode();
	}
}
