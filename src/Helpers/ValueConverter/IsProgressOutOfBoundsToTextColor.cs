/*
 * Chooses a text colour for progress: red when the bound flag marks it out of bounds, otherwise a
 * blue that depends on the theme.
 */
using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

public class IsProgressOutOfBoundsToTextColor : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
		if (value is bool isProgressOutOfBounds)
		{
			if (!isProgressOutOfBounds)
			{
				// Dark blue for the light theme and lighter blue for any other theme.
				return AppInfo.RequestedTheme != AppTheme.Light ? Color.FromArgb("#0080ff") : Color.FromArgb("#000080");
			}

            return Colors.Red;
		}

        // Non-bool input falls back to the in-bounds colour.
        return AppInfo.RequestedTheme != AppTheme.Light ? Color.FromArgb("#0080ff") : Color.FromArgb("#000080");
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value;
	}
}
