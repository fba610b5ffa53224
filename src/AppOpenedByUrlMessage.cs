using CommunityToolkit.Mvvm.Messaging.Messages;

namespace TcIoTCommunicator;

/// <summary>
/// Message that will be sent when the app is opened with an URL.
/// </summary>
public class AppOpenedByUrlMessage : ValueChangedMessage<string[]>
{
    /// <summary>
    /// Recipients get the string array exactly as it was sent.
    /// </summary>
    public AppOpenedByUrlMessage(string[] value) : base(value) {}

    /// <summary>
    /// Reads a navigation link (tciotcommunicator://v1/navigate&amp;device=..[&amp;data=..][&amp;monitoring=..])
    /// into the value this message carries: device, data path and monitored values, each "" when
    /// missing and left encoded as in the link. Null when the text is no navigation link. Used for
    /// scanned QR codes and for links the app is opened with.
    /// </summary>
    public static string[] ParseNavigationLink(string qrCodeData)
    {
        if (qrCodeData.Split("://")[0].Equals(Constants.CustomUrlAppScheme) &&
            qrCodeData.Contains("/navigate"))
        {
            string navigateDevice = "";
            string navigateData = "";
            string navigateMonitoring = "";

            if (qrCodeData != null)
            {
                if (qrCodeData.Contains("/navigate"))
                {
                    string[] qrCodeSections = qrCodeData.Split("&");
                    foreach (string section in qrCodeSections)
                    {
                        if (section.Contains("device="))
                        {
                            navigateDevice = section.Split("=")[1];
                            continue;
                        }
                        if (section.Contains("data="))
                        {
                            navigateData = section.Split("=")[1];
                            continue;
                        }
                        if (section.Contains("monitoring="))
                        {
                            navigateMonitoring = section.Split("=")[1];
                            continue;
                        }
                    }
                }
            }

            return new string[] { navigateDevice, navigateData, navigateMonitoring };
        }
        return null;
    }
}
