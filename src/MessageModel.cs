/*
 * Holds one message with its timestamp, text, type, sent flag and acknowledgement, serialized with
 * Newtonsoft.Json, while the icon, tint, label, opacity and local timestamp derived for display
 * are kept out of JSON. Changing Type or Acknowledgement raises PropertyChanged for the derived
 * properties that read them, so bound views refresh.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public class MessageModel : INotifyPropertyChanged
    {
        private string type = "Default";
        private string acknowledgement = "None";

        /// <summary>
        /// Excluded from JSON, so it is only set here through the constructor.
        /// </summary>
        [JsonIgnore]
        public string Guid { get; set; }

        [JsonProperty("Timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("Type")]
        public string Type
        {
            get => type;
            set
            {
                // Skipping equal values avoids change notices when the type is assigned again
                // unchanged.
                if (type != value)
                {
                    type = value;
                    // The notices name the two properties computed from Type, not Type itself.
                    OnPropertyChanged(nameof(MessageTypeIconSource));
                    OnPropertyChanged(nameof(MessageTypeIconTintColor));
                }
            }
        }

        /// <summary>
        /// Serialized under the lowercase key "sent", unlike the other keys.
        /// </summary>
        [JsonProperty("sent")]
        public bool Sent { get; set; }

        [JsonProperty("Acknowledgement")]
        public string Acknowledgement
        {
            get => acknowledgement;
            set
            {
                if (acknowledgement != value)
                {
                    acknowledgement = value;
                    OnPropertyChanged(nameof(AcknowledgementLabel));
                    OnPropertyChanged(nameof(Opacity));
                }
            }
        }

        /// <summary>
        /// "None" means unacknowledged and gives a cross plus the not-yet text; any other value,
        /// such as a user name, follows a check mark and the acknowledged-by text.
        /// </summary>
        [JsonIgnore]
        public string AcknowledgementLabel => Acknowledgement == "None" ? "❌    " + LocalizationV2.LOCMessagesNotYetAcknowledged : "✅    " + LocalizationV2.LOCMessagesAcknowledgedBy + " " + Acknowledgement;

        /// <summary>
        /// Unacknowledged messages are drawn faded at 0.3.
        /// </summary>
        [JsonIgnore]
        public double Opacity => Acknowledgement == "None" ? 0.3 : 1.0;

        [JsonIgnore]
        public string LocaleTimestampString => Timestamp.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern, CultureInfo.CurrentCulture);

        [JsonIgnore]
        public string MessageTypeIconSource
        {
            get
            {
                // A null or empty type shows no icon, like "Default".
                if (string.IsNullOrEmpty(Type))
                    return "";

                // "Warning" and "Error" share an icon and differ only by tint; unrecognized types
                // get the question icon.
                return Type switch
                {
                    "Default" => "",
                    "Info" => "ic_info_circle_fill.png",
                    "Warning" => "ic_exclamation_triangle_fill.png",
                    "Error" => "ic_exclamation_triangle_fill.png",
                    "Critical" => "ic_exclamation_octagon_fill.png",
                    _ => "ic_question_circle_fill.png",
                };
            }
        }

        [JsonIgnore]
        public Color MessageTypeIconTintColor
        {
            get
            {
                if (string.IsNullOrEmpty(Type))
                    return Colors.Transparent;

                // Unrecognized types fall back to gray.
                return Type switch
                {
                    "Default" => Colors.Transparent,
                    "Info" => Color.FromArgb("#FF007FFF"),
                    "Warning" => Color.FromArgb("#FFFFBF00"),
                    "Error" => Colors.Red,
                    "Critical" => Color.FromArgb("#FFa424a4"),
                    _ => Color.FromArgb("#FF808080"),
                };
            }
        }

        public MessageModel(DateTime timestamp, string message, string guid)
        {
            Timestamp = timestamp;
            Message = message;
            Guid = guid;
        }

        // INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
