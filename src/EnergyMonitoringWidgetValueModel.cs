/*
 * Holds the live readings of a three-phase energy meter widget and exposes them to MAUI data
 * binding through INotifyPropertyChanged. The field-backed setters store a value and raise
 * PropertyChanged only when it differs from the stored one. Per-phase power feeds three
 * ObservableValue objects, which drive three solid gauge series built by ReloadChartSeries. The
 * first power assignment creates those values and the gauges; later assignments only update the
 * values in place. A theme change re-announces the icon, and Equals and GetHashCode cover the
 * readings and visibility flags but not the unit strings or chart objects.
 */
using Microsoft.Maui.Layouts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Extensions;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Resources.Localization;
using Color = System.Drawing.Color;

namespace TcIoTCommunicator
{
    /// <summary>
    /// The double arrays start as three zeros and the unit arrays as three copies of one localized
    /// unit, one slot per phase.
    /// </summary>
    public class EnergyMonitoringWidgetValueModel : INotifyPropertyChanged
    {
        private string status;
        public string Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The != check on an array compares references, so only assigning a new array raises
        /// PropertyChanged; writing into the elements of the existing array notifies nothing.
        /// </summary>
        private double[] threePhaseMaxPower = new double[3];
        public double[] ThreePhaseMaxPower
        {
            get => threePhaseMaxPower;
            set
            {
                if (threePhaseMaxPower != value)
                {
                    threePhaseMaxPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private double[] threePhaseCurrentPower = new double[3];
        public double[] ThreePhaseCurrentPower
        {
            get => threePhaseCurrentPower;
            set
            {
                // Besides notifying, this setter keeps the three gauge values in step with the
                // array.
                if (threePhaseCurrentPower != value)
                {
                    threePhaseCurrentPower = value;
                    OnPropertyChanged();

                    // Once all three gauge values exist they are updated in place, so the existing
                    // series redraw from the changed Value without being rebuilt; a phase with no
                    // entry in a shorter array keeps its previous value.
                    if (ThreePhasePower0 != null && ThreePhasePower1 != null && ThreePhasePower2 != null)
                    {
                        if (value.Length > 0)
                            ThreePhasePower0.Value = value[0];
                        if (value.Length > 1)
                            ThreePhasePower1.Value = value[1];
                        if (value.Length > 2)
                            ThreePhasePower2.Value = value[2];
                    }
                    else
                    {
                        // On the first assignment each phase gets a new ObservableValue, set to 0
                        // when the array is too short; for example [1.5, 2.0] gives 1.5, 2.0 and
                        // 0.
                        if (value.Length > 0)
                            ThreePhasePower0 = new ObservableValue() { Value = value[0] };
                        else
                            ThreePhasePower0 = new ObservableValue() { Value = 0 };
                        if (value.Length > 1)
                            ThreePhasePower1 = new ObservableValue() { Value = value[1] };
                        else
                            ThreePhasePower1 = new ObservableValue() { Value = 0 };
                        if (value.Length > 2)
                            ThreePhasePower2 = new ObservableValue() { Value = value[2] };
                        else
                            ThreePhasePower2 = new ObservableValue() { Value = 0 };
                        // The gauges are rebuilt here because the new value objects exist only
                        // now, and the series must wrap these instances to follow later updates.
                        ReloadChartSeries();
                    }
                }
            }
        }

        /// <summary>
        /// These are plain auto-properties without change notification; the gauge items hold these
        /// instances, so replacing one outside the setter above does not reach the chart until
        /// ReloadChartSeries runs again.
        /// </summary>
        public ObservableValue ThreePhasePower0 { get; set; }
        public ObservableValue ThreePhasePower1 { get; set; }
        public ObservableValue ThreePhasePower2 { get; set; }

        private string[] threePhasePowerUnits = new string[] {
            LocalizationV2.LOCChargingWidgetCurrentEnergyUnit,
            LocalizationV2.LOCChargingWidgetCurrentEnergyUnit,
            LocalizationV2.LOCChargingWidgetCurrentEnergyUnit
        };
        public string[] ThreePhasePowerUnits
        {
            get => threePhasePowerUnits;
            set
            {
                if (threePhasePowerUnits != value)
                {
                    threePhasePowerUnits = value;
                    OnPropertyChanged();
                }
            }
        }


        private double[] threePhaseAmperage = new double[3];
        public double[] ThreePhaseAmperage
        {
            get => threePhaseAmperage;
            set
            {
                if (threePhaseAmperage != value)
                {
                    threePhaseAmperage = value;
                    OnPropertyChanged();
                }
            }
        }

        private string[] threePhaseAmperageUnits = new string[] {
            LocalizationV2.LOCChargingWidgetAmperageUnit,
            LocalizationV2.LOCChargingWidgetAmperageUnit,
            LocalizationV2.LOCChargingWidgetAmperageUnit
        };
        public string[] ThreePhaseAmperageUnits
        {
            get => threePhaseAmperageUnits;
            set
            {
                if (threePhaseAmperageUnits != value)
                {
                    threePhaseAmperageUnits = value;
                    OnPropertyChanged();
                }
            }
        }

        private double[] threePhaseVoltage = new double[3];
        public double[] ThreePhaseVoltage
        {
            get => threePhaseVoltage;
            set
            {
                if (threePhaseVoltage != value)
                {
                    threePhaseVoltage = value;
                    OnPropertyChanged();
                }
            }
        }

        private string[] threePhaseVoltageUnits = new string[] {
            LocalizationV2.LOCChargingWidgetVoltageUnit,
            LocalizationV2.LOCChargingWidgetVoltageUnit,
            LocalizationV2.LOCChargingWidgetVoltageUnit
        };
        public string[] ThreePhaseVoltageUnits
        {
            get => threePhaseVoltageUnits;
            set
            {
                if (threePhaseVoltageUnits != value)
                {
                    threePhaseVoltageUnits = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// For these nullable readings the lifted != counts a change from or to null as a change
        /// and notifies.
        /// </summary>
        private double? powerQualityFactor;
        public double? PowerQualityFactor
        {
            get => powerQualityFactor;
            set
            {
                if (powerQualityFactor != value)
                {
                    powerQualityFactor = value;
                    OnPropertyChanged();
                }
            }
        }

        private double? currentPower;
        public double? CurrentPower
        {
            get => currentPower;
            set
            {
                if (currentPower != value)
                {
                    currentPower = value;
                    OnPropertyChanged();
                }
            }
        }

        private string powerUnit = LocalizationV2.LOCChargingWidgetCurrentEnergyUnit;
        public string PowerUnit
        {
            get => powerUnit;
            set
            {
                if (powerUnit != value)
                {
                    powerUnit = value;
                    OnPropertyChanged();
                }
            }
        }

        private double? energy;
        public double? Energy
        {
            get => energy;
            set
            {
                if (energy != value)
                {
                    energy = value;
                    OnPropertyChanged();
                }
            }
        }

        private string energyUnit = LocalizationV2.LOCChargingWidgetKiloWattHourUnit;
        public string EnergyUnit
        {
            get => energyUnit;
            set
            {
                if (energyUnit != value)
                {
                    energyUnit = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds one solid gauge per phase, each pairing that phase's ObservableValue with a gray
        /// background item, and replaces the three series properties.
        /// </summary>
        public void ReloadChartSeries()
        {
            var item0 = new GaugeItem(ThreePhasePower0, series =>
            {
                // The fill is a MAUI color converted to hex and parsed into a SkiaSharp color, and
                // it is the same for all three phases.
                series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
                series.InnerRadius = 30;
                // A transparent label paint keeps the gauge from drawing its value text.
                series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
            });

            var item1 = new GaugeItem(ThreePhasePower1, series =>
            {
                series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
                series.InnerRadius = 30;
                series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
            });

            var item2 = new GaugeItem(ThreePhasePower2, series =>
            {
                series.Fill = new SolidColorPaint(SKColor.Parse(Constants.Color_PrivalixRed.ToHex()));
                series.InnerRadius = 30;
                series.DataLabelsPaint = new SolidColorPaint(SKColors.Transparent);
            });

            // This one background item is passed to all three gauges.
            var background = new GaugeItem(GaugeItem.Background, series =>
            {
                series.Fill = new SolidColorPaint(SKColors.Gray);
                series.InnerRadius = 30;
            });


            this.FirstPhaseSeries = GaugeGenerator.BuildSolidGauge(item0, background);
            this.SecondPhaseSeries = GaugeGenerator.BuildSolidGauge(item1, background);
            this.ThirdPhaseSeries = GaugeGenerator.BuildSolidGauge(item2, background);

            // The series properties are auto-properties without notification, so these explicit
            // calls are what make bound charts pick up the new series.
            OnPropertyChanged(nameof(FirstPhaseSeries));
            OnPropertyChanged(nameof(SecondPhaseSeries));
            OnPropertyChanged(nameof(ThirdPhaseSeries));
        }

        /// <summary>
        /// These start as empty collections so bound charts get a non-null, empty series list
        /// before the first power reading arrives.
        /// </summary>
        public IEnumerable<ISeries> FirstPhaseSeries { get; set; } = new ObservableCollection<ISeries>();
        public IEnumerable<ISeries> SecondPhaseSeries { get; set; } = new ObservableCollection<ISeries>();
        public IEnumerable<ISeries> ThirdPhaseSeries { get; set; } = new ObservableCollection<ISeries>();

        /// <summary>
        /// Looked up once from the icon table under the key "Lightning" when the model is created.
        /// </summary>
        public string IconSource { get; } = Constants.SupportedDeviceIcons["Lightning"];

        /// <summary>
        /// Visibility flags for the second and third phase; nothing in this class sets them, so
        /// they stay false until outside code does.
        /// </summary>
        private bool isPhase2Visible;
        public bool IsPhase2Visible
        {
            get => isPhase2Visible;
            set
            {
                if (isPhase2Visible != value)
                {
                    isPhase2Visible = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool isPhase3Visible;
        public bool IsPhase3Visible
        {
            get => isPhase3Visible;
            set
            {
                if (isPhase3Visible != value)
                {
                    isPhase3Visible = value;
                    OnPropertyChanged();
                }
            }
        }


        // Constructor
        public EnergyMonitoringWidgetValueModel()
        {
            // The handler captures this instance; the helper holds it weakly.
            AppThemeHelper.Instance.ThemeChanged += (sender, args) =>
            {
                // The stored icon string is not changed; raising the notification makes bindings
                // read it again after the theme switch.
                OnPropertyChanged(nameof(IconSource));
            };
        }

        #region NotifyPropertyChanged

        // Event to handle property change notification
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without
        /// arguments, while ReloadChartSeries and the theme handler pass names explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares Status, the four per-phase arrays, the three nullable readings and both
        /// visibility flags; units, icon, gauge values and series are left out.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not EnergyMonitoringWidgetValueModel other)
                return false;
            // The static string.Equals accepts null on either side, so two null statuses count as
            // equal.
            if (!string.Equals(other.Status, Status))
                return false;
            if (!other.ThreePhaseMaxPower.Equals(ThreePhaseMaxPower))
                return false;
            if (!other.ThreePhaseCurrentPower.Equals(ThreePhaseCurrentPower))
                return false;
            if (!other.ThreePhaseAmperage.Equals(ThreePhaseAmperage))
                return false;
            if (!other.ThreePhaseVoltage.Equals(ThreePhaseVoltage))
                return false;
            if (!other.PowerQualityFactor.Equals(PowerQualityFactor))
                return false;
            if (!other.CurrentPower.Equals(CurrentPower))
                return false;
            if (!other.Energy.Equals(Energy))
                return false;
            if (!other.IsPhase2Visible.Equals(IsPhase2Visible))
                return false;
            if (!other.IsPhase3Visible.Equals(IsPhase3Visible))
                return false;

            return true;
        }

        /// <summary>
        /// Hashes the same ten members that Equals compares, so models that Equals treats as equal
        /// produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            HashCode hash = new HashCode();
            hash.Add(Status);
            hash.Add(ThreePhaseMaxPower);
            hash.Add(ThreePhaseCurrentPower);
            hash.Add(ThreePhaseAmperage);
            hash.Add(ThreePhaseVoltage);
            hash.Add(PowerQualityFactor);
            hash.Add(CurrentPower);
            hash.Add(Energy);
            hash.Add(IsPhase2Visible);
            hash.Add(IsPhase3Visible);
            return hash.ToHashCode();
        }

        #endregion
    }
}
