/*
 * Turns a whole number of seconds into hours, minutes and seconds text for display; any other
 * value passes through unchanged, both ways.
 */
using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Shows a number of seconds as a duration: 3725 gives "01:02:05".
/// </summary>
public class IntToTimespanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The hh format drops whole days, so 90061 seconds gives "01:01:01"; null or non-numeric
        // text comes back as it is.
        return value != null && long.TryParse(value.ToString(), out long seconds) ? TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss") : value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
