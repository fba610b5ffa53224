/*
 * View-model properties for the fallback broker connection, each reading and writing a `Settings`
 * entry with the `_Fallback` suffix. Most setters return early when the value equals the stored
 * one and otherwise store it directly. Port and client id map their defaults (1883 and the device
 * id) to an empty string for display and turn blank input back into those defaults. Setting the
 * encryption mode also updates `SecurityButtonText`.
 */
using BarcodeScanning;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Color = Microsoft.Maui.Graphics.Color;

namespace TcIoTCommunicator
{
    /// <summary>
    /// Overrides the base class's connection properties so they use the fallback settings instead.
    /// </summary>
    public class FallbackConnectionViewModel : BrokerConnectionViewModel
    {
        /// <summary>
        /// Sets the initial button text from the stored mode, because the `Encryption` setter only
        /// updates it when the value changes.
        /// </summary>
        public FallbackConnectionViewModel() 
        {
            SecurityButtonText = Settings.Encryption_Fallback == "None" ? TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsSecurityUnlocked : TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsSecurityLocked;
        }
        /// <summary>
        /// Unlike most properties here, this writes through without comparing to the stored value
        /// first.
        /// </summary>
        public bool EnableFallback 
        { 
            get => Settings.EnableFallback; 
            set => Settings.EnableFallback = value; 
        }
        public override string BrokerAddress
        {
            get => Settings.BrokerAddress_Fallback;
            set
            {
                if (Settings.BrokerAddress_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.BrokerAddress_Fallback = value;
                }
            }
        }
        public override string BrokerPort
        {
            // The default port 1883 is shown as an empty field, not as "1883".
            get => (Settings.BrokerPort_Fallback == 1883) ? "" : Settings.BrokerPort_Fallback.ToString();
            set
            {
                // Compares the input with the stored number's text; with 8883 stored, typing
                // "8883" returns early.
                if (value.Equals(Settings.BrokerPort_Fallback.ToString()))
                {
                    return;
                }
                else
                {
                    // Blank and non-numeric input both become 1883. For example, "abc" stores
                    // 1883, and the getter then returns "".
                    if (String.IsNullOrWhiteSpace(value))
                    {
                        value = "1883";
                    }
                    if (!IsNumeric(value))
                    {
                        value = "1883";
                    }
                    Settings.BrokerPort_Fallback = Convert.ToInt32(value);
                    // Raises the change because the stored port can differ from the typed text, so
                    // the field refreshes, for example from "abc" to an empty string.
                    OnPropertyChanged("BrokerPort");
                }
            }
        }
        public override string ClientId
        {
            // A client id equal to `DeviceId` is shown as empty.
            get => (Settings.ClientId_Fallback == Settings.DeviceId) ? "" : Settings.ClientId_Fallback;
            set
            {
                if (value.Equals(Settings.ClientId_Fallback))
                {
                    return;
                }
                else
                {
                    // Clearing the field stores `DeviceId`, which the getter again shows as empty.
                    if (String.IsNullOrWhiteSpace(value))
                    {
                        value = Settings.DeviceId;
                    }
                    Settings.ClientId_Fallback = value;
                }
            }
        }
        /// <summary>
        /// Uses `int.TryParse`, so text outside the `Int32` range, such as "99999999999", fails and
        /// the port falls back to 1883.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            return int.TryParse(value, out _);
        }
        /// <summary>
        /// This setter and the ones that follow store the value only when it differs, with no
        /// validation.
        /// </summary>
        public override string BrokerTopic
        {
            get => Settings.BrokerTopic_Fallback;
            set
            {
                if (Settings.BrokerTopic_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.BrokerTopic_Fallback = value;
                }
            }
        }
        public override string BrokerUsername
        {
            get => Settings.BrokerUserName_Fallback;
            set
            {
                if (Settings.BrokerUserName_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.BrokerUserName_Fallback = value;
                }
            }
        }
        public override string BrokerUserPassword
        {
            get => Settings.BrokerUserPassword_Fallback;
            set
            {
                if (Settings.BrokerUserPassword_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.BrokerUserPassword_Fallback = value;
                }
            }
        }

        public override string Encryption
        {
            get => Settings.Encryption_Fallback;
            set
            {
                if (Settings.Encryption_Fallback == value)
                {
                    return;
                }
                else
                {
                    // Only the exact string "None" gives the unlocked text; any other mode gives
                    // the locked text. The text is set before the setting is stored.
                    SecurityButtonText = value == "None" ? TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsSecurityUnlocked : TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsSecurityLocked;
                    Settings.Encryption_Fallback = value;
                }
            }
        }      

        /// <summary>
        /// The certificate file paths are stored as given and are not checked for existence.
        /// </summary>
        public override string CACertificate
        {
            get => Settings.CAFilePath_Fallback;
            set
            {
                if (Settings.CAFilePath_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.CAFilePath_Fallback = value;
                }
            }
        }

        public override string PFXCertificate
        {
            get => Settings.PfxFilePath_Fallback;
            set
            {
                if (Settings.PfxFilePath_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.PfxFilePath_Fallback = value;
                }
            }
        }

        public override string PfxPassword
        {
            get => Settings.PfxPassword_Fallback;
            set
            {
                if (Settings.PfxPassword_Fallback == value)
                {
                    return;
                }
                else
                {
                    Settings.PfxPassword_Fallback = value;
                }
            }
        }

        /// <summary>
        /// Writes through without a change check, like `EnableFallback`.
        /// </summary>
        public override bool AllowUntrustedCertificate
        {
            get => Settings.AllowUntrustedCertificate_Fallback;
            set => Settings.AllowUntrustedCertificate_Fallback = value;
        }
    }
}
