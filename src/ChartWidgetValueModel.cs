/*
 * Backs a horizontal bar chart built with LiveCharts. Bindable properties hold up to two integer
 * series, row labels, titles, limits and colors, and CreateBarChart turns them into RowSeries
 * entries in Series and into names and labels on the single X (value) and Y (identifier) axis.
 * Assigning a new series collection either swaps the values of an existing series or rebuilds the
 * whole chart. Text, color and visibility settings only take effect on the next rebuild, for
 * example through ReloadBarChart. A theme event from AppThemeHelper recolors axes, data labels,
 * frame and legend: white for the dark theme, black otherwise. Each setter raises PropertyChanged
 * only when the value differs, comparing collections and arrays by reference.
 */
namespace TcIoTCommunicator;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp;
using TcIoTCommunicator.Helpers;
using LiveChartsCore.Painting;

public class ChartWidgetValueModel : INotifyPropertyChanged
{
    private int chartHeight;
    private ObservableCollection<int> firstDataSeries;
    private ObservableCollection<int> comparismDataSeries;
    /// <summary>
    /// Row labels shown on the Y axis; their count also sets ChartHeight.
    /// </summary>
    private string[] dataSeriesIdentifier;
    private string[] legendLabels;
    string chartTitle;
    string identifierAxisTitle;
    string valueAxisTitle;
    string valueAxisUnit;
    int dataMinimum;
    int dataMaximum;
    private LegendPosition legendVisible;
    private bool valuesVisible;
    private string barFillColor1;
    private string barFillColor2;

    /// <summary>
    /// Value axis: the bars run horizontally, so DataMinimum, DataMaximum and the value title with
    /// its unit are applied to the first entry here.
    /// </summary>
    public Axis[] XAxisList { get; set; }
    /// <summary>
    /// Identifier axis, whose first entry carries IdentifierAxisTitle and the DataSeriesIdentifier
    /// labels.
    /// </summary>
    public Axis[] YAxisList { get; set; }

    /// <summary>
    /// Holds zero, one or two RowSeries&lt;int&gt;, the first series before the comparison series,
    /// leaving out any that is null or empty at rebuild time.
    /// </summary>
    public ObservableCollection<ISeries> Series { get; set; }

    /// <summary>
    /// ThemeChanged runs before subscribing so the axes are painted for the current theme from the
    /// start; Series is still empty then, so no data labels are touched.
    /// </summary>
    public ChartWidgetValueModel()
    {
        Series = [];
        XAxisList = [new Axis()];
        YAxisList = [new Axis()];

        ThemeChanged();
        AppThemeHelper.Instance.ThemeChanged += OnAppThemeChanged;
    }

    public int ChartHeight
    {
        get => chartHeight;
        set
        {
            if (value != chartHeight)
            {
                chartHeight = value;

                OnPropertyChanged(nameof(ChartHeight));
            }
        }
    }

    public ObservableCollection<int> FirstDataSeries
    {
        get => firstDataSeries;
        set
        {
            // When the first series is already in the chart, only its values at index 0 are
            // swapped, and its name, fill and label formatter stay as they were built. Otherwise,
            // with no series or only the comparison series (then at index 0), the whole chart is
            // rebuilt.
            if (value != firstDataSeries)
            {
                firstDataSeries = value;
                OnPropertyChanged(nameof(FirstDataSeries));
                if (Series.Count >= 1 && Series[0].Values != ComparismDataSeries)
                {
                    Series[0].Values = value;
                }
                else
                {
                    CreateBarChart();
                }
            }
        }
    }

    public ObservableCollection<int> ComparismDataSeries
    {
        get => comparismDataSeries;
        set
        {
            // Index 1 exists only when both series were non-empty at the last rebuild; otherwise
            // the chart is rebuilt, which also picks up the current identifiers, legend labels and
            // colors.
            if (value != comparismDataSeries)
            {
                comparismDataSeries = value;
                OnPropertyChanged(nameof(ComparismDataSeries));
                if (Series.Count >= 2)
                {
                    Series[1].Values = value;
                }
                else
                {
                    CreateBarChart();
                }
            }
        }
    }

    public string[] DataSeriesIdentifier
    {
        get => dataSeriesIdentifier;
        set
        {
            if (value != dataSeriesIdentifier)
            {
                dataSeriesIdentifier = value;

                // Expects a non-null array, since its Length is read. Each row gets 30 per bar
                // plus 50 overall, e.g. 4 identifiers with a comparison series give 50 + 30 * 4 *
                // 2 = 290, and without one 170. The comparison series is checked only now, so it
                // must be set before the identifiers for the height to count it.
                ChartHeight = 50 + 30 * DataSeriesIdentifier.Length * (ComparismDataSeries == null ? 1 : 2);

                OnPropertyChanged(nameof(DataSeriesIdentifier));
            }
        }
    }

    public string[] LegendLabels
    {
        get => legendLabels;
        set
        {
            if (value != legendLabels)
            {
                legendLabels = value;

                OnPropertyChanged(nameof(LegendLabels));
            }
        }
    }

    public string ChartTitle
    {
        get => chartTitle;
        set
        {
            if (value != chartTitle)
            {
                chartTitle = value;

                OnPropertyChanged(nameof(ChartTitle));
            }
        }
    }

    public string IdentifierAxisTitle
    {
        get => identifierAxisTitle;
        set
        {
            if (value != identifierAxisTitle)
            {
                identifierAxisTitle = value;

                OnPropertyChanged(nameof(IdentifierAxisTitle));
            }
        }
    }

    public string ValueAxisTitle
    {
        get => valueAxisTitle;
        set
        {
            if (value != valueAxisTitle)
            {
                valueAxisTitle = value;

                OnPropertyChanged(nameof(ValueAxisTitle));
            }
        }
    }

    public string ValueAxisUnit
    {
        get => valueAxisUnit;
        set
        {
            if (value != valueAxisUnit)
            {
                valueAxisUnit = value;

                OnPropertyChanged(nameof(ValueAxisUnit));
            }
        }
    }

    public int DataMinimum
    {
        get => dataMinimum;
        set
        {
            // The field starts at 0, so assigning 0 before any other value skips this block and
            // leaves the axis limit as it was; the same holds for DataMaximum.
            if (value != dataMinimum)
            {
                dataMinimum = value;
                OnPropertyChanged(nameof(DataMinimum));
                XAxisList.First().MinLimit = value;
            }
        }
    }

    public int DataMaximum
    {
        get => dataMaximum;
        set
        {
            if (value != dataMaximum)
            {
                dataMaximum = value;
                OnPropertyChanged(nameof(DataMaximum));
                XAxisList.First().MaxLimit = value;
            }
        }
    }

    /// <summary>
    /// A new frame is built on each read from the current theme, so raising PropertyChanged for it
    /// is what makes a binding fetch the new stroke color.
    /// </summary>
    public DrawMarginFrame DrawMarginFrame => new()
    {
        Stroke = new SolidColorPaint((AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? SKColors.White : SKColors.Black),
    };

    /// <summary>
    /// Also built anew on each read from the current theme, like DrawMarginFrame.
    /// </summary>
    public SolidColorPaint LegendPaint =>
        new SolidColorPaint
        {
            Color = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? SKColors.White : SKColors.Black,
        };

    public LegendPosition LegendVisible
    {
        get => legendVisible;
        set
        {
            if (value != legendVisible)
            {
                legendVisible = value;

                OnPropertyChanged(nameof(LegendVisible));
            }
        }
    }

    public bool ValuesVisible
    {
        get => valuesVisible;
        set
        {
            if (value != valuesVisible)
            {
                valuesVisible = value;

                OnPropertyChanged(nameof(ValuesVisible));
            }
        }
    }

    /// <summary>
    /// Parsed with SKColor.TryParse only in CreateBarChart; changing it raises the notification but
    /// leaves existing bars as they are until the next rebuild.
    /// </summary>
    public string BarFillColor1
    {
        get => barFillColor1;
        set
        {
            if (value != barFillColor1)
            {
                barFillColor1 = value;

                OnPropertyChanged(nameof(BarFillColor1));
            }
        }
    }

    public string BarFillColor2
    {
        get => barFillColor2;
        set
        {
            if (value != barFillColor2)
            {
                barFillColor2 = value;

                OnPropertyChanged(nameof(BarFillColor2));
            }
        }
    }

    /// <summary>
    /// Rebuilds the series from the current settings, then announces Series even though the
    /// collection instance stays the same.
    /// </summary>
    public void ReloadBarChart()
    {
        CreateBarChart();

        OnPropertyChanged(nameof(Series));
    }

    /// <summary>
    /// Clearing first makes each rebuild start from nothing. A series is added only when its
    /// collection holds at least one value, so an empty first series moves the comparison series to
    /// index 0.
    /// </summary>
    private void CreateBarChart()
    {
        Series.Clear();

        if (FirstDataSeries != null && FirstDataSeries.Count > 0)
        {
            SolidColorPaint firstFill = null;

            // When the string is null or not a color SKColor accepts, Fill stays null.
            if(SKColor.TryParse(BarFillColor1, out SKColor color1)) 
            { 
                firstFill = new SolidColorPaint(color1);
            
            }
           
            
            // The first legend label is used only when the array has at least one entry; otherwise
            // the name is empty.
            Series.Add(new RowSeries<int>
            {
                Values = FirstDataSeries,
                Name = (LegendLabels != null && LegendLabels.Length > 0) ? LegendLabels[0] : "",
                DataLabelsPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black),
                DataLabelsFormatter = ValuesVisible ? p => $"{p.Model}" : p => "",
                DataLabelsPosition = DataLabelsPosition.End,
                DataLabelsSize = 12,
                Fill = firstFill,
                MaxBarWidth = Double.MaxValue,
                Padding = 5.0,
                Rx = 0,
                Ry = 0,
            });
        }

        if (ComparismDataSeries != null && ComparismDataSeries.Count > 0)
        {
            SolidColorPaint secondFill = null;
            
            if(SKColor.TryParse(BarFillColor2, out SKColor color2)) 
            { 
                secondFill = new SolidColorPaint(color2);
            }
            
            Series.Add(new RowSeries<int>
            {
                Values = ComparismDataSeries,
                Name = (LegendLabels != null && LegendLabels.Length > 1) ? LegendLabels[1] : "",
                DataLabelsPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black),
                DataLabelsFormatter = ValuesVisible ? p => $"{p.Model}" : p => "",
                DataLabelsPosition = DataLabelsPosition.End,
                DataLabelsSize = 12,
                Fill = secondFill,
                MaxBarWidth = Double.MaxValue,
                Padding = 5.0,
                Rx = 0,
                Ry = 0,
            });     
            
        }

        // A null title or unit is concatenated as empty text, so title "Speed" with no unit gives
        // "Speed ()".
        XAxisList.First().Name = ValueAxisTitle + " (" + ValueAxisUnit + ")";
        YAxisList.First().Name = IdentifierAxisTitle;
        // Labels are matched to the values by index along the Y axis.
        YAxisList.First().Labels = DataSeriesIdentifier;
    }

    /// <summary>
    /// Sets white paints for the dark theme and black for any other theme on the first axis of each
    /// list and on the data labels of existing series; bar fills are left alone.
    /// </summary>
    private void ThemeChanged()
    {
        XAxisList.First().NamePaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
        YAxisList.First().NamePaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);

        XAxisList.First().LabelsPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
        YAxisList.First().LabelsPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);

        XAxisList.First().TicksPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
        YAxisList.First().TicksPaint = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);

        // Only RowSeries<int> entries are recolored, which covers every series CreateBarChart
        // adds.
        foreach (var series in Series)
        {
            if (series is RowSeries<int> rowSeries)
            {
                rowSeries.DataLabelsPaint = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);
            }
        }

        DrawMarginFrame.Stroke = (AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark) ? new SolidColorPaint(SKColors.White) : new SolidColorPaint(SKColors.Black);

        OnPropertyChanged(nameof(DrawMarginFrame));

        LegendPaint.Color = AppThemeHelper.Instance.CurrentTheme == AppTheme.Dark ? SKColors.White : SKColors.Black;

        OnPropertyChanged(nameof(LegendPaint));
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Callers pass nameof explicitly; the caller-name default applies only when no argument is
    /// given.
    /// </summary>
    void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Handler for the AppThemeHelper theme event, subscribed in the constructor.
    /// </summary>
    private void OnAppThemeChanged(object sender, System.EventArgs e)
    {
        ThemeChanged();
    }
}
