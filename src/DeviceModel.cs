/*
 * Holds one device's bindable state for a MAUI view. The stored Timestamp, Online, Icon and
 * PermittedUsers values serialize with Newtonsoft, while the JsonIgnore members are computed or
 * UI-only. Each setter raises change notices for itself and for the derived properties that read
 * it: Online refreshes the status color and font, Icon and CustomIcon refresh both icon sources,
 * UnreadAlarms refreshes HasUnreadAlarms, and IsEnabled refreshes Opacity. A custom Base64 icon
 * overrides the named icon, and IsIconMulticolor is recomputed from the icon name whenever no
 * custom icon is set.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.IO;

namespace TcIoTCommunicator;

public class DeviceModel : ObservableObject
{
    private DateTime timestamp;
    /// <summary>
    /// Until Online is set, the status shows the localized not-available text.
    /// </summary>
    private string online = Resources.Localization.LocalizationV2.LOCTcListStatusNotAvailable;
    private string icon = "Default";
    private byte[] customIconBytes = null;
    private string customIcon = null;
    private string permittedUsers = "*";
    private int unreadAlarms = 0;
    private bool isIconMulticolor = true;
    private bool isEnabled = true;
    private bool isBusy = false;
    private int isBusy_Progress = 0;

    public DateTime Timestamp
    {
        get { return timestamp; }
        set
        {
            timestamp = value;
            OnPropertyChanged(nameof(Timestamp));
            // TimestampString is derived from Timestamp, so bindings to it need this notice as
            // well.
            OnPropertyChanged(nameof(TimestampString));
        }
    }

    public string Online
    {
        get { return online; }
        set
        {
            // Boolean text is normalized case-insensitively: "True" or "TRUE" becomes "online" and
            // "false" becomes "offline". Any other text, such as a localized status, is stored
            // unchanged. A null value throws from ToUpper.
            switch (value.ToUpper())
            {
                case "FALSE":
                    online = "offline";
                    break;
                case "TRUE":
                    online = "online";
                    break;
                default:
                    online = value;
                    break;
            }

            OnPropertyChanged(nameof(Online));
            OnPropertyChanged(nameof(StatusTextColor));
            OnPropertyChanged(nameof(StatusTextAttribute));
        }
    }

    public string Icon
    {
        get { return icon; }
        set
        {
            // Notices fire only on a real change. While no custom icon is set, only "TwinCAT" and
            // "Default" count as multicolor, so setting "Pump", for example, makes
            // IsIconMulticolor false.
            if (icon != value)
            {
                icon = value;
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(TintedIconSource));
                OnPropertyChanged(nameof(MulticolorIconSource));
                if (CustomIcon == null)
                {
                    IsIconMulticolor = value == "TwinCAT" || value == "Default";
                }
            }
        }
    }

    public string PermittedUsers
    {
        get { return permittedUsers; }
        set
        {
            permittedUsers = value;
            OnPropertyChanged(nameof(PermittedUsers));
        }
    }

    [JsonIgnore]
    public string Name { get; set; }

    [JsonIgnore]
    public string StreamName { get; set; }

    [JsonIgnore]
    public string TimestampString
    {
        get
        {
            // An unset Timestamp holds DateTime.MinValue, which shows as an empty string instead
            // of the year-one date. Other values use the current culture's format.
            if (DateTime.MinValue.Equals(Timestamp))
            {
                return "";
            }
            return Timestamp.ToString();
        }
    }

    [JsonIgnore]
    public string CustomIcon
    {
        get { return customIcon; }
        set
        {
            if (customIcon != value)
            {
                // The decoded bytes are cached once here; a string that is not valid Base64 throws
                // a FormatException from this setter before either field changes.
                customIconBytes = value != null ? Convert.FromBase64String(value) : null;
                customIcon = value;
                OnPropertyChanged(nameof(CustomIcon));
                OnPropertyChanged(nameof(TintedIconSource));
                OnPropertyChanged(nameof(MulticolorIconSource));

                // Only clearing the custom icon recomputes IsIconMulticolor from Icon; assigning a
                // custom icon leaves the flag as it was.
                if (value == null)
                {
                    IsIconMulticolor = Icon == "TwinCAT" || Icon == "Default";
                }
            }
        }
    }

    [JsonIgnore]
    public bool IsIconMulticolor
    {
        get { return isIconMulticolor; }
        set
        {
            if (isIconMulticolor != value)
            {
                isIconMulticolor = value;
                OnPropertyChanged(nameof(IsIconMulticolor));
            }
        }
    }

    [JsonIgnore]
    public ImageSource TintedIconSource
    {
        get
        {
            // A custom icon wins over the named one. The factory opens a new MemoryStream over the
            // cached bytes each time the image source asks for a stream.
            if (CustomIcon != null)
            {
                try // try to parse the content as a image
                {
                    return ImageSource.FromStream(() => new MemoryStream(customIconBytes));
                }
                catch (Exception) // fallback icon for unsupported images
                {
                    // Convert a 1x1 header gif from Base64 string
                    MemoryStream stream = new MemoryStream(Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs="));
                    return ImageSource.FromStream(() => stream);
                }
            }
            else
            {
                // Names missing from the supported-icon table fall back to the TwinCAT entry, and
                // the string result becomes an ImageSource through its implicit conversion from a
                // file name.
                return Constants.SupportedDeviceIcons.TryGetValue(Icon, out string iconSource) ? iconSource : Constants.SupportedDeviceIcons["TwinCAT"];
            }
        }
    }


    /// <summary>
    /// Resolves exactly as TintedIconSource does, and the Icon and CustomIcon setters notify both
    /// together.
    /// </summary>
    [JsonIgnore]
    public ImageSource MulticolorIconSource
    {
        get
        {
            if (CustomIcon != null)
            {
                try // try to parse the content as a image
                {
                    return ImageSource.FromStream(() => new MemoryStream(customIconBytes));
                }
                catch (Exception) // fallback icon for unsupported images
                {
                    // Convert a 1x1 header gif from Base64 string
                    MemoryStream stream = new MemoryStream(Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs="));
                    return ImageSource.FromStream(() => stream);
                }
            }
            else
            {
                return Constants.SupportedDeviceIcons.TryGetValue(Icon, out string iconSource) ? iconSource : Constants.SupportedDeviceIcons["TwinCAT"];
            }
        }
    }

    [JsonIgnore]
    public int UnreadAlarms
    {
        get { return unreadAlarms; }
        set
        {
            unreadAlarms = value;
            OnPropertyChanged(nameof(UnreadAlarms));
            OnPropertyChanged(nameof(HasUnreadAlarms));
        }
    }

    [JsonIgnore]
    public bool HasUnreadAlarms { get { return unreadAlarms > 0; } }

    [JsonIgnore]
    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            isEnabled = value;
            OnPropertyChanged(nameof(IsEnabled));
            OnPropertyChanged(nameof(Opacity));
        }
    }

    [JsonIgnore]
    public bool IsBusy
    {
        get { return isBusy; }

        set
        {
            // IsBusy and IsBusy_Progress notify only on change, so repeated progress reports with
            // the same value cause no UI updates.
            if (isBusy != value)
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
    }

    [JsonIgnore]
    public int IsBusy_Progress
    {
        get { return isBusy_Progress; }

        set
        {
            if (isBusy_Progress != value)
            {
                isBusy_Progress = value;
                OnPropertyChanged(nameof(IsBusy_Progress));
            }
        }
    }

    [JsonIgnore]
    public double Opacity
    {
        get
        {
            // Disabled devices render at 30% opacity.
            if (isEnabled) return 1;
            else return 0.3;
        }
    }

    [JsonIgnore]
    public Color StatusTextColor
    {
        get
        {
            // Compares case-insensitively against the text normalized by the Online setter:
            // "offline" maps to the red constant, "online" to the green one, and anything else to
            // black.
            switch (Online.ToUpper())
            {
                case "OFFLINE":
                    return Constants.Color_PrivalixRed;
                case "ONLINE":
                    return Constants.Color_AppOnlineGreen;
                default:
                    return Colors.Black;
            }
        }
    }

    [JsonIgnore]
    public FontAttributes StatusTextAttribute
    {
        get
        {
            // Italic only when the stored text reads "true" in any letter case, otherwise Bold.
            if (Online.ToUpper().Equals("TRUE")) return FontAttributes.Italic;
            else return FontAttributes.Bold;
        }
    }
}
