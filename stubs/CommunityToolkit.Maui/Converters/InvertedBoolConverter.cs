// Stand-in for the CommunityToolkit.Maui package (not served here): negates a bool, both ways.

using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Invert(value);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return Invert(value);
	}

	static object Invert(object value)
	{
		if (value is bool b)
			return !b;
		throw new ArgumentException($"{nameof(InvertedBoolConverter)} expects a bool, got {value?.GetType().Name ?? "null"}.");
	}
}
