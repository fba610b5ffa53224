using System.Globalization;

namespace TcIoTCommunicator.Helpers.ValueConverter;

/// <summary>
/// Shows only the file name of a stored certificate path; an empty path stays empty.
/// </summary>
public class PathToFileNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is string path && !string.IsNullOrEmpty(path) ? Path.GetFileName(path) : string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
