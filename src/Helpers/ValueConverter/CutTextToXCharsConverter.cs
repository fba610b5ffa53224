using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Cuts a text to the number of characters given as parameter (20 without one) and marks the cut
/// with "...". "Favourite connection to the plant" gives "Favourite connectio...".
/// </summary>
public class CutTextToXCharsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int maxChars = parameter != null && int.TryParse(parameter.ToString(), out int chars) ? chars : 20;

        return value is string text && text.Length > maxChars ? text[..(maxChars - 1)] + "..." : value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
