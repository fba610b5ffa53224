// Stand-in for the CommunityToolkit.Maui package (not served here): true when the value is a list
// holding at least one item.

using System.Collections;
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class IsListNotNullOrEmptyConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is not IEnumerable list)
			return false;
		var enumerator = list.GetEnumerator();
		try
		{
			return enumerator.MoveNext();
		}
		finally
		{
			(enumerator as IDisposable)?.Dispose();
		}
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
