/*
 * Builds, in code, the row templates of the data page for a bool shown as a switch, a nested
 * struct and the RGBW, LED, Blinds, AC, TimeSwitch, chart, General and unknown widgets. Each
 * template first calls WidgetRow, which returns a bordered Grid whose body stack already holds the
 * name line, and then appends lines made by the small helpers further down. Paths in these
 * bindings resolve on the row's item. The header tap and the bool switch's toggled command are the
 * exceptions: they are bound to the page's BindingContext. Touch and CommandOn give each behavior
 * the row's BindingContext and pass the item itself as the command parameter.
 */
using System.Globalization;
using CommunityToolkit.Maui.Behaviors;
using LiveChartsCore.SkiaSharpView.Maui;
using Microsoft.Maui.Controls.Shapes;
using TcIoTCommunicator.Helpers;

namespace TcIoTCommunicator;

/// <summary>
/// The data page rows the other loaders do not cover: a bool shown as a switch, a nested struct,
/// and the RGBW, LED, Blinds, AC, TimeSwitch, BarChart, General and unknown widgets. Each row shows
/// the display name and what its value model holds; its controls run the DataModel commands of
/// that widget with the item as parameter, and a tap on the name line runs the page's
/// DataModelTappedCommand (on/off of the widget, opening a nested struct, toggling a bool).
/// </summary>
public partial class DataView
{
    private DataTemplate CreateBoolSwitchTemplate() => new(() =>
    {
        // The header switch is bound to the item's own Value path, so it shows the bool state; it
        // is input transparent, so a tap goes to the header's tap command.
        var row = WidgetRow("NestedStructIconSource", "Value", true, out _);
        // This walks the structure WidgetRow builds (row child 0 is the Border, whose content is
        // the body stack, whose child 0 is the header grid); reordering WidgetRow breaks this
        // cast.
        var header = (Grid)((VerticalStackLayout)((Border)row.Children[0]).Content).Children[0];
        ((View)header.Children[0]).SetBinding(VisualElement.IsVisibleProperty, "IconVisible");

        // In graph mode the value can be selected, as on the plain value row.
        var selectionSwitch = new Switch { OnColor = Color.FromArgb("#EF0000") };
        selectionSwitch.SetBinding(Switch.IsToggledProperty, "IsSelected");
        selectionSwitch.SetBinding(VisualElement.IsVisibleProperty, "MultiSelectVisible");
        var toggledBehavior = new EventToCommandBehavior { EventName = "Toggled" };
        // The behavior's BindingContext is the page's BindingContext, not the row's, so
        // SwitchToggledCommand is looked up on the page model; no command parameter is set.
        toggledBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));
        toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwitchToggledCommand");
        selectionSwitch.Behaviors.Add(toggledBehavior);
        // Column 4 is the only header column WidgetRow leaves empty (0 icon, 1 name, 2 state
        // switch, 3 lock).
        Grid.SetColumn(selectionSwitch, 4);
        header.Children.Add(selectionSwitch);
        return row;
    });

    /// <summary>
    /// There is no state path, so the header switch is hidden, and the body holds nothing but the
    /// name line.
    /// </summary>
    private DataTemplate CreateNestedStructTemplate() => new(() => WidgetRow("NestedStructIconSource", null, true, out _));

    private DataTemplate CreateRgbwWidgetTemplate() => new(() =>
    {
        // The header switch shows Value.IsTurnedOn; each following line carries its own visibility
        // flag, so hidden parts take no space.
        var row = WidgetRow("Value.IconSource", "Value.IsTurnedOn", true, out var body);
        body.Add(Visible(Line(Text("Value.DimmedPercent"), Text("Value.Unit")), "Value.IsValueVisible"));
        body.Add(Visible(WidgetSlider(row, "Value.DimmedPercent_DataMinimum", "Value.DimmedPercent_DataMaximum", "Value.DimmedPercent_SliderValue", "RGBWidgetSliderDragStartedCommand", "RGBWidgetSliderDragCompleteCommand"), "Value.IsSliderVisible"));
        body.Add(Visible(ColorBox(row, "Value.RGBDisplayColor", "RGBWidgetOpenColorPickerCommand"), "Value.IsColorPaletteVisible"));
        body.Add(Visible(Line(Text("Value.ColorTemperature"), new Label { Text = "K" }), "Value.IsColorTemperatureSliderVisible"));
        body.Add(Visible(WidgetSlider(row, "Value.ColorTemperature_DataMinimum", "Value.ColorTemperature_DataMaximum", "Value.ColorTemperature_SliderValue", "RGBWidgetColorTemperatureSliderDragStartedCommand", "RGBWidgetColorTemperatureSliderDragCompleteCommand"), "Value.IsColorTemperatureSliderVisible"));
        body.Add(Visible(Line(new Label { Text = "W" }, Text("Value.White")), "Value.IsWhiteSliderVisible"));
        // White uses the fixed-range overload, so its slider always runs from 0 to 100 whatever
        // the item holds.
        body.Add(Visible(WidgetSlider(row, 0, 100, "Value.White_SliderValue", "RGBWidgetWhiteSliderDragStartedCommand", "RGBWidgetWhiteSliderDragCompleteCommand"), "Value.IsWhiteSliderVisible"));
        body.Add(ModeLine(row, "Value.IsModeVisible", "Value.Mode", "RGBWidgetModeClickedCommand"));
        return row;
    });

    private DataTemplate CreateLedWidgetTemplate() => new(() =>
    {
        var row = WidgetRow("Value.IconSource", "Value.IsTurnedOn", true, out var body);
        body.Add(Visible(ColorBox(row, "Value.RGBDisplayColor", "LedWidgetOpenColorPickerCommand"), "Value.IsColorPaletteVisible"));
        // The channels run from 0 to 32767.
        foreach (string channel in new[] { "Red", "Green", "Blue", "White" })
        {
            // channel[..1] takes the first letter, so "Green" gives the label "G"; the value line
            // and its slider share the same visibility flag.
            body.Add(Visible(Line(new Label { Text = channel[..1] }, Text($"Value.{channel}")), $"Value.Is{channel}Visible"));
            // The command names are built from the channel: "Blue" gives
            // LedWidgetSliderBlueDragStartedCommand and LedWidgetSliderBlueDragCompleteCommand.
            body.Add(Visible(WidgetSlider(row, 0, 32767, $"Value.{channel}_SliderValue", $"LedWidgetSlider{channel}DragStartedCommand", $"LedWidgetSlider{channel}DragCompleteCommand"), $"Value.Is{channel}Visible"));
        }
        body.Add(ModeLine(row, "Value.IsModeVisible", "Value.Mode", "LedWidgetModeClickedCommand"));
        return row;
    });

    private DataTemplate CreateBlindsWidgetTemplate() => new(() =>
    {
        // For blinds the header switch shows Value.Active rather than an on/off flag.
        var row = WidgetRow("Value.IconSource", "Value.Active", true, out var body);
        foreach (string part in new[] { "Position", "Angle" })
        {
            var value = Text($"Value.{part}Value");
            // The text colour follows the matching OutOfBounds flag through the page's
            // OutOfBoundsToTextColor converter, e.g. Value.AngleOutOfBounds for the angle.
            value.SetBinding(Label.TextColorProperty, new Binding($"Value.{part}OutOfBounds", converter: (IValueConverter)FindStaticResource("OutOfBoundsToTextColor")));
            body.Add(Visible(Line(value, Text($"Value.{part}Unit")), $"Value.Is{part}ValueVisible"));
            // The up and down buttons have no visibility binding of their own, so they show for
            // both parts whenever the row does.
            body.Add(Line(Button(row, "LOCDataListWidgetUpwards", $"BlindsWidget{part}UpClickedCommand"), Button(row, "LOCDataListWidgetDownwards", $"BlindsWidget{part}DownClickedCommand")));
            body.Add(Visible(WidgetSlider(row, $"Value.{part}DataMinimum", $"Value.{part}DataMaximum", $"Value.{part}Value_SliderValue", $"BlindsWidget{part}SliderDragStartedCommand", $"BlindsWidget{part}SliderDragCompleteCommand"), $"Value.Is{part}SliderVisible"));
        }
        body.Add(ModeLine(row, "Value.IsModeVisible", "Value.Mode", "BlindsWidgetModeClickedCommand"));
        return row;
    });

    private DataTemplate CreateAcWidgetTemplate() => new(() =>
    {
        // The AC row has no header switch and no header tap; every action comes from the slider
        // and the mode lines.
        var row = WidgetRow("Value.IconSource", null, false, out var body);
        // One converter instance is looked up here and shared by the current and requested
        // temperature labels.
        var decimalConverter = (IValueConverter)FindStaticResource("DecimalValueConverter");
        var modeIcon = new TintedImage { HeightRequest = 25, WidthRequest = 25 };
        modeIcon.SetBinding(Image.SourceProperty, "Value.AcModeIconSource");
        modeIcon.SetBinding(TintedImage.TintColorProperty, "Value.AcModeIconColor");
        var current = Text("Value.CurrentTemperatureAndPrecision", decimalConverter);
        current.SetBinding(Label.TextColorProperty, new Binding("Value.OutOfBounds", converter: (IValueConverter)FindStaticResource("OutOfBoundsToTextColor")));
        // The arrow, the requested temperature and its unit form one nested line that hides as a
        // whole on Value.IsTemperatureRequestVisible.
        var request = Visible(Line(new Label { Text = "→" }, Text("Value.TemperatureRequestAndPrecision", decimalConverter), Text("Value.Unit")), "Value.IsTemperatureRequestVisible");
        body.Add(Line(modeIcon, current, Text("Value.Unit"), request));
        // The slider runs in tenths of a degree (TemperatureRequest_SliderValue).
        var slider = WidgetSlider(row, new Binding("Value.DataMinimum", converter: new TimesTen()), new Binding("Value.DataMaximum", converter: new TimesTen()), "Value.TemperatureRequest_SliderValue", "AcWidgetSliderDragStartedCommand", "AcWidgetSliderDragCompleteCommand");
        body.Add(Visible(slider, "Value.IsSliderVisible"));
        body.Add(ModeLine(row, "Value.IsModeVisible", "Value.Mode", "AcWidgetModeClickedCommand"));
        // Strength and lamella reuse ModeLine, so their arrows bind to
        // Value.IsModeStrengthChangeable and Value.IsModeLamellaChangeable.
        body.Add(ModeLine(row, "Value.IsModeStrengthVisible", "Value.ModeStrength", "AcWidgetModeStrengthClickedCommand"));
        body.Add(ModeLine(row, "Value.IsModeLamellaVisible", "Value.ModeLamella", "AcWidgetModeLamellaClickedCommand"));
        return row;
    });

    private DataTemplate CreateTimeSwitchWidgetTemplate() => new(() =>
    {
        var row = WidgetRow("Value.IconSource", "Value.IsTurnedOn", true, out var body);
        // The two lines collect the pickers in loop order, Start before End.
        var times = Line();
        var dates = Line();
        foreach (string end in new[] { "Start", "End" })
        {
            var timePicker = new TimePicker();
            timePicker.SetBinding(TimePicker.TimeProperty, $"Value.{end}Time_PickerValue");
            // The returned view is not needed; Visible sets the binding on the picker in place.
            Visible(timePicker, $"Value.Is{end}TimeVisible");
            // Focus changes run per-end commands, e.g.
            // TimeSwitchWidgetTimePickerEndUnfocusedCommand for the end time picker losing focus.
            timePicker.Behaviors.Add(CommandOn(row, "Focused", $"TimeSwitchWidgetTimePicker{end}FocusedCommand"));
            timePicker.Behaviors.Add(CommandOn(row, "Unfocused", $"TimeSwitchWidgetTimePicker{end}UnfocusedCommand"));
            times.Add(timePicker);

            var datePicker = new DatePicker();
            datePicker.SetBinding(DatePicker.DateProperty, $"Value.{end}Date_PickerValue");
            Visible(datePicker, $"Value.Is{end}DateVisible");
            datePicker.Behaviors.Add(CommandOn(row, "Focused", $"TimeSwitchWidgetDatePicker{end}FocusedCommand"));
            datePicker.Behaviors.Add(CommandOn(row, "Unfocused", $"TimeSwitchWidgetDatePicker{end}UnfocusedCommand"));
            dates.Add(datePicker);
        }
        // A picker shows only when both its own flag and the whole line's flag are true.
        body.Add(Visible(times, "Value.IsTimeVisible"));
        body.Add(Visible(dates, "Value.IsDateVisible"));
        // The yearly flag runs TimeSwitchWidgetYearlyCommand and its checkbox shows Value.Yearly.
        body.Add(Visible(DayToggle(row, "LOCDataListWidgetYearly", "Yearly"), "Value.IsDateYearlyVisible"));
        var days = Line();
        // Days are added Monday to Sunday, each bound to the flag of the same name, e.g.
        // Value.Friday with TimeSwitchWidgetFridayCommand.
        foreach (string day in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" })
            days.Add(DayToggle(row, $"LOCDataListWidget{day}", day));
        body.Add(Visible(days, "Value.IsDaysVisible"));
        body.Add(ModeLine(row, "Value.IsModeVisible", "Value.Mode", "TimeSwitchWidgetModeClickedCommand"));
        return row;
    });

    private DataTemplate CreateChartWidgetTemplate() => new(() =>
    {
        // The chart row has no icon, no switch and no header tap, only the name and the chart.
        var row = WidgetRow(null, null, false, out var body);
        var chart = new CartesianChart();
        chart.SetBinding(CartesianChart.SeriesProperty, "Value.Series");
        chart.SetBinding(CartesianChart.XAxesProperty, "Value.XAxisList");
        chart.SetBinding(CartesianChart.YAxesProperty, "Value.YAxisList");
        chart.SetBinding(CartesianChart.DrawMarginFrameProperty, "Value.DrawMarginFrame");
        chart.SetBinding(CartesianChart.LegendPositionProperty, "Value.LegendVisible");
        chart.SetBinding(CartesianChart.LegendTextPaintProperty, "Value.LegendPaint");
        // The chart's height comes from the item, since the body stack gives it no height of its
        // own.
        chart.SetBinding(VisualElement.HeightRequestProperty, "Value.ChartHeight");
        body.Add(chart);
        return row;
    });

    private DataTemplate CreateGeneralWidgetTemplate() => new(() =>
    {
        var row = WidgetRow("Value.IconSource", "Value.Value1", true, out var body);
        // WidgetRow adds the header as the first child of the body, so index 0 is always the
        // header grid.
        var header = (Grid)body.Children[0];
        Visible((View)header.Children[0], "Value.IsIconVisible");
        // Header child 2 is the state switch bound to Value.Value1; its visibility follows the
        // item instead of being fixed true.
        Visible((View)header.Children[2], "Value.IsValue1SwitchVisible");
        ((Border)row.Children[0]).SetBinding(VisualElement.BackgroundColorProperty, "Value.Color");
        foreach (string value in new[] { "Value2", "Value3" })
        {
            var shown = Text($"Value.{value}");
            shown.SetBinding(Label.TextColorProperty, new Binding($"Value.{value}OutOfBounds", converter: (IValueConverter)FindStaticResource("OutOfBoundsToTextColor")));
            body.Add(Visible(Line(shown, Text($"Value.{value}Unit")), $"Value.Is{value}Visible"));
            // The limits line shows the range as minimum, an ellipsis, maximum, and sits beside
            // the slider in the same line.
            var limits = Visible(Line(Text($"Value.{value}DataMinimum"), new Label { Text = "…" }, Text($"Value.{value}DataMaximum")), $"Value.Is{value}SliderValuesVisible");
            body.Add(Visible(Line(WidgetSlider(row, $"Value.{value}DataMinimum", $"Value.{value}DataMaximum", $"Value.{value}_SliderValue", $"GeneralWidget{value}SliderDragStartedCommand", $"GeneralWidget{value}SliderDragCompleteCommand"), limits), $"Value.Is{value}SliderVisible"));
            // Here the down button comes before the up button, the opposite order to the blinds
            // rows.
            body.Add(Visible(Line(Button(row, "LOCDataListWidgetDownwards", $"GeneralWidget{value}DownClickedCommand"), Button(row, "LOCDataListWidgetUpwards", $"GeneralWidget{value}UpClickedCommand")), $"Value.Is{value}SliderButtonsVisible"));
        }
        // For i = 2 this binds Value.IsMode2Visible, Value.Mode2 and
        // GeneralWidgetMode2ClickedCommand, and the arrow follows Value.IsMode2Changeable.
        for (int i = 1; i <= 3; i++)
            body.Add(ModeLine(row, $"Value.IsMode{i}Visible", $"Value.Mode{i}", $"GeneralWidgetMode{i}ClickedCommand"));
        return row;
    });

    private DataTemplate CreateUnknownWidgetTemplate() => new(() =>
    {
        var row = WidgetRow(null, null, false, out var body);
        // The text is translated once when the row is created, not bound, so it does not follow a
        // later language change.
        body.Add(new Label { Text = (string)ProvideTranslation("LOCDataListWidgetTypeUnknown"), TextColor = MutedTextColor });
        return row;
    });

    /// <summary>
    /// A bordered row: the name line (icon, display name, an input-transparent on/off switch bound
    /// to statePath, lock) and below it the returned body. With tappable, a tap on the name line
    /// runs the page's DataModelTappedCommand with the item.
    /// </summary>
    private Grid WidgetRow(string iconPath, string statePath, bool tappable, out VerticalStackLayout body)
    {
        // This Grid is both the returned view and the BindingContext source for every Touch and
        // CommandOn built with it.
        var row = new Grid();
        var border = new Border { StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) }, Margin = new Thickness(10, 5, 10, 5), Padding = new Thickness(10) };
        // Light and dark themes get separate stroke and background colours.
        border.SetAppTheme<Brush>(Border.StrokeProperty, new SolidColorBrush(Color.FromArgb("#AEB3B8")), new SolidColorBrush(Color.FromArgb("#666666")));
        border.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#E5E9EC"), Color.FromArgb("#333333"));

        // Five columns: icon, the name (taking the remaining width), state switch, lock, and a
        // spare column 4.
        var header = new Grid { ColumnSpacing = 5, ColumnDefinitions = { new(GridLength.Auto), new(GridLength.Star), new(GridLength.Auto), new(GridLength.Auto), new(GridLength.Auto) } };
        // With no icon path the icon is hidden and left unbound.
        var icon = new TintedImage { HeightRequest = 40, WidthRequest = 40, IsVisible = iconPath != null };
        if (iconPath != null)
            icon.SetBinding(Image.SourceProperty, iconPath);
        icon.SetAppThemeColor(TintedImage.TintColorProperty, Colors.Black, Colors.White);
        header.Add(icon, 0);
        var name = Text("DisplayName");
        name.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        name.FontAttributes = FontAttributes.Bold;
        name.LineBreakMode = LineBreakMode.TailTruncation;
        header.Add(name, 1);
        // The switch is display only; being input transparent, taps on it reach the header's tap
        // behavior.
        var state = new Switch { InputTransparent = true, IsVisible = statePath != null };
        if (statePath != null)
            state.SetBinding(Switch.IsToggledProperty, statePath);
        header.Add(state, 2);
        var readOnly = new Label { Text = "🔒", LineBreakMode = LineBreakMode.NoWrap };
        readOnly.SetBinding(VisualElement.IsVisibleProperty, "ShowReadOnly");
        header.Add(readOnly, 3);
        if (tappable)
            header.Behaviors.Add(Touch(row, new Binding("BindingContext.DataModelTappedCommand", source: this)));

        // The header is added first, so body.Children[0] is always the header grid, which the bool
        // and General templates rely on.
        body = new VerticalStackLayout { Spacing = 5 };
        body.Add(header);
        border.Content = body;
        row.Add(border);
        return row;
    }

    /// <summary>Runs the command (a path on the row's item, or a binding) with the item when the view is tapped.</summary>
    private static TouchBehavior Touch(Grid row, object command)
    {
        var touch = new TouchBehavior { PressedOpacity = 0.4 };
        // Binding the behavior's BindingContext to the row's makes plain string paths resolve on
        // the row's item.
        touch.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: row));
        // A Binding is used as given, keeping any source of its own; anything else must be a
        // string path.
        touch.SetBinding(TouchBehavior.CommandProperty, command as Binding ?? new Binding((string)command));
        // The "." path binds the parameter to the BindingContext itself, i.e. the item.
        touch.SetBinding(TouchBehavior.CommandParameterProperty, ".");
        return touch;
    }

    /// <summary>Runs the command of the row's item, with the item, when the named event fires.</summary>
    private static EventToCommandBehavior CommandOn(Grid row, string eventName, string command)
    {
        var behavior = new EventToCommandBehavior { EventName = eventName };
        // As in Touch, the row's item becomes the context, so the command path resolves on it and
        // the item is the parameter.
        behavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: row));
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, command);
        behavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, ".");
        return behavior;
    }

    /// <summary>
    /// A slider whose drag start and end run the widget's commands; the range is bound (or fixed)
    /// (a value, a path or a binding) before the value, so the value is not clamped to the default
    /// 0..1. Read-only items cannot be
    /// dragged.
    /// </summary>
    private static Slider WidgetSlider(Grid row, object minimum, object maximum, string value, string dragStarted, string dragCompleted)
    {
        var slider = new Slider { ThumbColor = Colors.White };
        // Maximum comes before Minimum: for a 160 to 300 range the default 0 to 1 becomes 0 to 300
        // and then 160 to 300, so the minimum never exceeds the maximum at any step.
        if (maximum is double max)
            slider.Maximum = max;
        else
            slider.SetBinding(Slider.MaximumProperty, maximum as BindingBase ?? new Binding((string)maximum));
        if (minimum is double min)
            slider.Minimum = min;
        else
            slider.SetBinding(Slider.MinimumProperty, minimum as BindingBase ?? new Binding((string)minimum));
        slider.SetBinding(Slider.ValueProperty, value);
        // While the item's ReadOnly is true the slider ignores touches, so no drag commands fire.
        slider.SetBinding(VisualElement.InputTransparentProperty, "ReadOnly");
        slider.Behaviors.Add(CommandOn(row, "DragStarted", dragStarted));
        slider.Behaviors.Add(CommandOn(row, "DragCompleted", dragCompleted));
        return slider;
    }

    /// <summary>
    /// The cast to object makes this call resolve to the object overload, where the double branch
    /// applies; without it the call would pick this method again.
    /// </summary>
    private static Slider WidgetSlider(Grid row, double minimum, double maximum, string value, string dragStarted, string dragCompleted) =>
        WidgetSlider(row, (object)minimum, maximum, value, dragStarted, dragCompleted);

    /// <summary>The mode text, with ▾ while the mode is changeable; a tap offers the modes (the command acts when the mode is changeable).</summary>
    private static View ModeLine(Grid row, string visiblePath, string modePath, string command)
    {
        var mode = Text(modePath);
        mode.TextColor = MutedTextColor;
        // The arrow's path is derived from the visibility path: "Value.IsModeVisible" gives
        // "Value.IsModeChangeable".
        var arrow = Visible(new Label { Text = "▾", TextColor = MutedTextColor }, visiblePath.Replace("Visible", "Changeable"));
        var line = Line(arrow, mode);
        // The whole line, arrow and text, is the tap target, and the line hides with visiblePath.
        line.Behaviors.Add(Touch(row, command));
        return Visible(line, visiblePath);
    }

    /// <summary>The colour shown; a tap opens the colour picker.</summary>
    private static View ColorBox(Grid row, string colorPath, string command)
    {
        // Only the height is fixed; the width comes from the body stack.
        var box = new BoxView { HeightRequest = 30, CornerRadius = 5 };
        box.SetBinding(BoxView.ColorProperty, colorPath);
        box.Behaviors.Add(Touch(row, command));
        return box;
    }

    /// <summary>A labelled text button running the command.</summary>
    private static Label Button(Grid row, string translationKey, string command)
    {
        var label = new Label { Text = (string)ProvideTranslation(translationKey), BackgroundColor = new Color(0.4f, 0.4f, 0.4f), TextColor = Colors.White, Padding = new Thickness(5, 10) };
        label.Behaviors.Add(Touch(row, command));
        return label;
    }

    /// <summary>A day (or yearly) flag of the time switch: its name and state; a tap sends the other state.</summary>
    private static View DayToggle(Grid row, string translationKey, string flag)
    {
        // The checkbox only shows the flag; it is input transparent so taps reach the stack's
        // command, which gets the item.
        var state = new CheckBox { InputTransparent = true };
        state.SetBinding(CheckBox.IsCheckedProperty, $"Value.{flag}");
        var toggle = new VerticalStackLayout { new Label { Text = (string)ProvideTranslation(translationKey), FontSize = 12 }, state };
        // The command name comes from the flag, so "Sunday" gives TimeSwitchWidgetSundayCommand.
        toggle.Behaviors.Add(Touch(row, $"TimeSwitchWidget{flag}Command"));
        return toggle;
    }

    private static Label Text(string path, IValueConverter converter = null)
    {
        var label = new Label { VerticalTextAlignment = TextAlignment.Center };
        // With no converter the bound value goes to the label text as is.
        label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
        return label;
    }

    private static HorizontalStackLayout Line(params View[] views)
    {
        var line = new HorizontalStackLayout { Spacing = 5 };
        foreach (var view in views)
            line.Add(view);
        return line;
    }

    /// <summary>
    /// The generic return keeps the caller's concrete type, so a Slider or Grid can be wrapped and
    /// still used as one.
    /// </summary>
    private static T Visible<T>(T view, string path) where T : View
    {
        view.SetBinding(VisualElement.IsVisibleProperty, path);
        return view;
    }

    /// <summary>Degrees to the AC slider's tenths.</summary>
    private sealed class TimesTen : IValueConverter
    {
        /// <summary>
        /// Non-double values pass through unchanged; 21.5 becomes 215.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is double d ? d * 10 : value;

        /// <summary>
        /// Only the one-way limit bindings of the AC slider use this converter, so no value is ever
        /// converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
