/*
 * Renders the given string as a QR code PNG, writes it to the app cache and shows it from that
 * file. The cached path is reused by the export handler for the platform share sheet, while the
 * copy handler puts the raw string on the clipboard and shows a toast. Opening and closing the
 * popup broadcast messages through the default weak-reference messenger.
 */
using System;
using QRCoder;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Graphics.Platform;
using TcIoTCommunicator.Resources.Localization;
using Colors = Microsoft.Maui.Graphics.Colors;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Core;

namespace TcIoTCommunicator;

public partial class QrPreviewPopup : CommunityToolkit.Maui.Views.Popup
{
    private string qrCodeString;
    private string? qrCodeFilePath;

    public QrPreviewPopup(string qrCodeString)
	{
		InitializeComponent();
        this.qrCodeString = qrCodeString;

        var generator = new QRCodeGenerator();
        var qrCode = generator.CreateQrCode(qrCodeString, QRCodeGenerator.ECCLevel.Default, false, false);
        var qrCodePng = new PngByteQRCode(qrCode);
        // Draws 20 pixels per module with quiet zones, so a 21-module code plus four modules of
        // margin on each side comes out 580 pixels square.
        var image = qrCodePng.GetGraphic(20, true);
        
        // The file name is fixed, so each new popup overwrites the last image, and export shares
        // whatever was written most recently.
        qrCodeFilePath = Path.Combine(FileSystem.Current.CacheDirectory, "qrcode.png");
        File.WriteAllBytes(qrCodeFilePath, image);
        BarcodeView.Source = ImageSource.FromFile(qrCodeFilePath);

    }

    private void ExportButton_Clicked(object sender, EventArgs e)
    {
        ShareFileRequest request = new ShareFileRequest
        {
            Title = LocalizationV2.LOCQrCodeExportTitle,
            File = new ShareFile(qrCodeFilePath),
        };
        
        Share.RequestAsync(request);
    }

    private void CopyUrlButton_Clicked(object sender, EventArgs e)
    {
        Clipboard.SetTextAsync(qrCodeString);
        NavigationService.GetInstance().ShowToast(LocalizationV2.LOCQrCodeUrlCopied, Colors.Green, Colors.White,0.5);
    }

    private void Popup_Opened(object? sender, PopupOpenedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send(new PopupOpenedMessage(true));
    }

    private void Popup_Closed(object? sender, PopupClosedEventArgs e)
    {
        WeakReferenceMessenger.Default.Send(new PopupClosedMessage(true));
    }
}
