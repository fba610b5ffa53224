/*
 * Shows a text prompt whose title, message, button texts and keyboard come from the constructor,
 * and hands the typed text to okButtonClicked subscribers before closing. Opening and closing are
 * announced app-wide through WeakReferenceMessenger.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;

namespace TcIoTCommunicator
{
    public partial class PromptPopup : Popup
    {
        public PromptPopup(string title, string message, string okText, string cancelText, Keyboard keyboard)
        {
            InitializeComponent();
            titleLabel.Text = title;
            messageLabel.Text = message;
            promptEntry.Keyboard = keyboard;
            okButton.Text = okText;
            cancelButton.Text = cancelText;
        }

        public event EventHandler? okButtonClicked;

        private void okButton_Clicked(object sender, EventArgs e)
        {
            if (okButtonClicked is not null)
            {
                // create and raise the event
                PromptEventArgs eventArgs = new(promptEntry.Text);
                // The sender is the popup and the args are a PromptEventArgs, but the event type
                // is EventHandler, so subscribers have to cast to read the text. With no
                // subscriber, the text is dropped.
                okButtonClicked(this, eventArgs);
            }
            Close();
        }

        private void cancelButton_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        void Popup_Opened(System.Object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
        {
            promptEntry.Focus();
            // Focuses the entry first so typing can start at once, then tells listeners that a
            // popup is open.
            WeakReferenceMessenger.Default.Send(new PopupOpenedMessage(true));
        }

        void Popup_Closed(System.Object sender, CommunityToolkit.Maui.Core.PopupClosedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new PopupClosedMessage(true));
        }
    }
}
