/*
 * Turns a bound string into a double, rounding it when the string carries a precision after a
 * pipe.
 */
using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

public class DecimalValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null)
        {
            // For example, "3.14159|2" splits into 3.14159 and 2 and returns 3.14.
            if (value is string str && str.Contains('|'))
            {
                var parts = str.Split('|');

                if (parts.Length == 2 &&
                    double.TryParse(parts[0], out double number) &&
                    int.TryParse(parts[1], out int decimalPrecision))
                {
                    // A precision of -1 defers to Settings.DecimalPrecision, which also skips
                    // rounding when it is -1.
                    if (decimalPrecision == -1)
                    {
                        return Settings.DecimalPrecision == -1 ? number : Math.Round(number, Settings.DecimalPrecision);
                    }
                    else if (decimalPrecision > -1)
                    {
                        return Math.Round(number, decimalPrecision);
                    }

                    // A precision below -1 returns the number unrounded.
                    return number;
                }

                // A malformed pipe string is returned unchanged, still as a string.
                return value;
            }
            else if (value is string strValue && double.TryParse(strValue, out double valueDouble))
            {
                return valueDouble;
            }
        }
        // Null, non-string or unparsable input becomes NaN.
        return double.NaN;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Returns the value unchanged.
        return value;
    }
}
