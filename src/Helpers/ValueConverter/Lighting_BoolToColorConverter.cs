using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Colours the dimming slider: a light that is on gets the accent colour, off or unknown gets gray.
/// </summary>
public class Lighting_BoolToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? Constants.Color_PrivalixRed : Constants.Color_PrivalixMidGray;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
