using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Inverts a bool both ways; a non-bool value is returned as it is.
/// </summary>
public class InvertBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : value;
    }
}
