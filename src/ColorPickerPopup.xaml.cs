/*
 * Shows a color palette seeded with the given color, announces popup opening and closing through
 * the weak-reference messenger, and raises ColorConfirmed with the palette's color once picks
 * pause for 100 ms.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using System.Timers;

namespace TcIoTCommunicator
{
    public partial class ColorPickerPopup : Popup
    {
        public event EventHandler? ColorConfirmed;
        /// <summary>
        /// Created on the first pick and reused afterwards, so only one Elapsed handler is ever
        /// attached.
        /// </summary>
        private System.Timers.Timer? colorChangedTimer;
        private Color selectedColor;

        public ColorPickerPopup(Color color)
        {
            InitializeComponent();
            ColorPalette.PickedColor = color;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Close();
        }
       
        private void Popup_Opened(object sender, PopupOpenedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new PopupOpenedMessage(true));
        }
        
        private void Popup_Closed(object sender, PopupClosedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new PopupClosedMessage(true));
        }
       
        private void ColorPalette_PickedColorChanged(object sender, Maui.ColorPicker.PickedColorChangedEventArgs e)
        {
            selectedColor = e.NewPickedColorValue;

            if (colorChangedTimer == null)
            {
                // With AutoReset false, each start fires Elapsed at most once.
                colorChangedTimer = new System.Timers.Timer(100)
                {
                    AutoReset = false
                };
                colorChangedTimer.Elapsed += (s, args) =>
                {
                    ColorConfirmed?.Invoke(this, new ColorPickerEventArgs(ColorPalette.PickedColor));
                };
            }

            // Stopping before starting restarts the 100 ms wait on every pick, so picks at 0, 50
            // and 120 ms raise one ColorConfirmed at about 220 ms.
            colorChangedTimer.Stop();
            colorChangedTimer.Start();
        }
    }
}
