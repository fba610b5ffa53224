/*
 * Two binding converters test whether a value is a double; the derived one overrides only Convert
 * and shares the base's ConvertBack.
 */
using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// True when the value is a double; IsNotDoubleConverter gives the opposite.
/// </summary>
public class IsDoubleConverter : IValueConverter
{
    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is double;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}

public class IsNotDoubleConverter : IsDoubleConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value counts as not a double, so this returns true for null.
        return value is not double;
    }
}
