using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Shows a number with at most three digits in all: 123.456 gives "123", 12.345 gives "12.3" and
/// 1.2345 gives "1.23".
/// </summary>
public class DoubleTo3DigitMaxConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null || !double.TryParse(value.ToString(), NumberStyles.Any, culture, out double number))
            return value;

        int integerDigits = Math.Abs(number) < 1 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(number))) + 1;

        return Math.Round(number, Math.Clamp(3 - integerDigits, 0, 2)).ToString(culture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
