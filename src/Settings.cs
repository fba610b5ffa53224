/*
 * Static settings store where each property maps to one storage key. Reading returns the stored
 * value or a fixed default, and writing persists at once with no cache in between. Plain values go
 * through Preferences. Passwords and the recent-connection list go through GetSecret and
 * SetSecret, which block on SecureStorage's async calls. Primary and fallback broker settings are
 * parallel sets whose keys differ by a _Fallback suffix. Several keys are string literals that
 * differ from their property names, so renaming one changes which stored value is read.
 */
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace TcIoTCommunicator
{
	/// <summary>
	/// Every value lives in MAUI Preferences under a key, and each getter supplies the default used
	/// until a value is first set. The passwords, and the recent connections that hold them, live
	/// in SecureStorage instead (see GetSecret).
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Reads a value kept in SecureStorage; empty while none is stored. A value an older version
		/// kept in Preferences under the same key is moved to SecureStorage on its first read.
		/// </summary>
		static string GetSecret(string key)
		{
			// Blocks the calling thread on the async read; null here means SecureStorage has no
			// entry for the key.
			var value = SecureStorage.Default.GetAsync(key).GetAwaiter().GetResult();
			// Preferences is checked only when SecureStorage has nothing, so once a value has
			// moved, later reads end at the first lookup.
			if (value == null && Preferences.ContainsKey(key))
			{
				value = Preferences.Get(key, "");
				// The value is written to SecureStorage before it is removed from Preferences, so
				// if storing throws, the old copy stays and is moved on a later read.
				SetSecret(key, value);
				Preferences.Remove(key);
			}
			// Null only when neither store holds the key; callers then get an empty string.
			return value ?? "";
		}

		/// <summary>Stores a value in SecureStorage; null removes it, as Preferences does.</summary>
		static void SetSecret(string key, string value)
		{
			if (value == null)
			{
				SecureStorage.Default.Remove(key);
			}
			else
			{
				// Blocks until the async write completes, so a read right after sees the new
				// value.
				SecureStorage.Default.SetAsync(key, value).GetAwaiter().GetResult();
			}
		}

		/// <summary>
		/// Expression-bodied, so each read builds a new list and looks up the localized title and
		/// subtitle again.
		/// </summary>
		public static List<AppAction> DefaultAppActions => [new AppAction("scan_qr_code_quick_action", TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCAppActionsQrCodeTitle, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCAppActionsQrCodeSubTitle, "ic_qrcode_appaction.png")];

		public static List<ConnectionDetailsModel> RecentConnections
		{
			get
			{
				// Each get deserializes a fresh list, so edits to the returned list are kept only
				// if the list is assigned back through the setter.
				var jsonString = GetSecret(nameof(RecentConnections));
				// An empty string means nothing is stored, so an empty list is returned instead of
				// deserializing.
				if (jsonString == "")
				{
					return [];
				}
				return JsonConvert.DeserializeObject<List<ConnectionDetailsModel>>(jsonString);
			}
			set
			{
				// The whole list is rewritten on every set; assigning null stores the JSON text
				// null, which the getter reads back as null.
				var jsonString = JsonConvert.SerializeObject(value, Formatting.Indented);
				SetSecret(nameof(RecentConnections), jsonString);
			}
		}

		public static string DeviceId
		{
			// An empty string means no id is stored; nothing here generates one.
			get => Preferences.Get(nameof(DeviceId), "");
			set => Preferences.Set(nameof(DeviceId), value);
		}

		public static bool DeviceIdGenerated
		{
			get => Preferences.Get(nameof(DeviceIdGenerated), false);
			set => Preferences.Set(nameof(DeviceIdGenerated), value);
		}

		public static bool FirstStart
		{
			// Reads true until something stores false.
			get => Preferences.Get(nameof(FirstStart), true);
			set => Preferences.Set(nameof(FirstStart), value);
		}

		public static bool LockSettings
		{
			get => Preferences.Get(nameof(LockSettings), false);
			set => Preferences.Set(nameof(LockSettings), value);
		}

		// Fallback
		public static bool EnableFallback
		{
			get => Preferences.Get(nameof(EnableFallback), false);
			set => Preferences.Set(nameof(EnableFallback), value);
		}

		public static int CommunicationTimeout
		{
			// Stored under the key FallbackTimeout, not under the property name; the default is
			// 2000.
			get => Preferences.Get("FallbackTimeout", 2000);
			set => Preferences.Set("FallbackTimeout", value);
		}

		// Primary

		public static string BrokerAddress
		{
			get => Preferences.Get(nameof(BrokerAddress), "");
			set => Preferences.Set(nameof(BrokerAddress), value);
		}

		public static int BrokerPort
		{
			// 1883 is the standard port for unencrypted MQTT.
			get => Preferences.Get(nameof(BrokerPort), 1883);
			set => Preferences.Set(nameof(BrokerPort), value);
		}

		public static string ClientId
		{
			// The default is evaluated on each read, so while no ClientId is stored it follows
			// DeviceId: with DeviceId "abc" and nothing stored, ClientId reads "abc".
			get => Preferences.Get(nameof(ClientId), DeviceId);
			set => Preferences.Set(nameof(ClientId), value);
		}

		public static string BrokerTopic
		{
			get => Preferences.Get(nameof(BrokerTopic), "");
			set => Preferences.Set(nameof(BrokerTopic), value);
		}

		public static string BrokerUserName
		{
			get => Preferences.Get(nameof(BrokerUserName), "");
			set => Preferences.Set(nameof(BrokerUserName), value);
		}

		public static string BrokerUserPassword
		{
			// Kept in SecureStorage; assigning null removes the entry.
			get => GetSecret(nameof(BrokerUserPassword));
			set => SetSecret(nameof(BrokerUserPassword), value);
		}

		public static string Encryption
		{
			// The encryption mode is kept as a string and reads "None" until set.
			get => Preferences.Get(nameof(Encryption), "None");
			set => Preferences.Set(nameof(Encryption), value);
		}

		public static string CAFilePath
		{
			// The key CACertificate differs from the property name, and the client certificate
			// path below uses ClientCertificate the same way.
			get => Preferences.Get("CACertificate", "");
			set => Preferences.Set("CACertificate", value);
		}

		public static string PfxFilePath
		{
			get => Preferences.Get("ClientCertificate", "");
			set => Preferences.Set("ClientCertificate", value);
		}

		public static string PfxPassword
		{
			get => GetSecret(nameof(PfxPassword));
			set => SetSecret(nameof(PfxPassword), value);
		}

		public static bool AllowUntrustedCertificate
		{
			get => Preferences.Get(nameof(AllowUntrustedCertificate), false);
			set => Preferences.Set(nameof(AllowUntrustedCertificate), value);
		}

		// Fallback

		public static string BrokerAddress_Fallback
		{
			// The fallback settings mirror the primary ones; nameof gives each key the _Fallback
			// suffix, except the literal certificate keys.
			get => Preferences.Get(nameof(BrokerAddress_Fallback), "");
			set => Preferences.Set(nameof(BrokerAddress_Fallback), value);
		}

		public static int BrokerPort_Fallback
		{
			get => Preferences.Get(nameof(BrokerPort_Fallback), 1883);
			set => Preferences.Set(nameof(BrokerPort_Fallback), value);
		}

		public static string ClientId_Fallback
		{
			// Like ClientId, this follows the current DeviceId while nothing is stored.
			get => Preferences.Get(nameof(ClientId_Fallback), DeviceId);
			set => Preferences.Set(nameof(ClientId_Fallback), value);
		}

		public static string BrokerTopic_Fallback
		{
			get => Preferences.Get(nameof(BrokerTopic_Fallback), "");
			set => Preferences.Set(nameof(BrokerTopic_Fallback), value);
		}

		public static string BrokerUserName_Fallback
		{
			get => Preferences.Get(nameof(BrokerUserName_Fallback), "");
			set => Preferences.Set(nameof(BrokerUserName_Fallback), value);
		}

		public static string BrokerUserPassword_Fallback
		{
			get => GetSecret(nameof(BrokerUserPassword_Fallback));
			set => SetSecret(nameof(BrokerUserPassword_Fallback), value);
		}

		public static string Encryption_Fallback
		{
			get => Preferences.Get(nameof(Encryption_Fallback), "None");
			set => Preferences.Set(nameof(Encryption_Fallback), value);
		}

		public static string CAFilePath_Fallback
		{
			get => Preferences.Get("CACertificate_Fallback", "");
			set => Preferences.Set("CACertificate_Fallback", value);
		}

		public static string PfxFilePath_Fallback
		{
			get => Preferences.Get("ClientCertificate_Fallback", "");
			set => Preferences.Set("ClientCertificate_Fallback", value);
		}

		public static string PfxPassword_Fallback
		{
			get => GetSecret(nameof(PfxPassword_Fallback));
			set => SetSecret(nameof(PfxPassword_Fallback), value);
		}

		public static bool AllowUntrustedCertificate_Fallback
		{
			get => Preferences.Get(nameof(AllowUntrustedCertificate_Fallback), false);
			set => Preferences.Set(nameof(AllowUntrustedCertificate_Fallback), value);
		}

		/// <summary>
		/// Reads only the primary settings; the fallback values take no part.
		/// </summary>
		public static bool MqttConnectionInfosProvided()
		{
			return !BrokerAddress.Equals("") && !BrokerPort.Equals("") && !BrokerTopic.Equals("");
		}

		// App settings

		public static bool EnableMessageFilter
		{
			get => Preferences.Get(nameof(EnableMessageFilter), false);
			set => Preferences.Set(nameof(EnableMessageFilter), value);
		}

		public static bool VariablesAsDefault
		{
			get => Preferences.Get(nameof(VariablesAsDefault), true);
			set => Preferences.Set(nameof(VariablesAsDefault), value);
		}

		public static bool UseFingerprint
		{
			get => Preferences.Get(nameof(UseFingerprint), false);
			set => Preferences.Set(nameof(UseFingerprint), value);
		}

		public static bool ToggleBoolean
		{
			get => Preferences.Get(nameof(ToggleBoolean), false);
			set => Preferences.Set(nameof(ToggleBoolean), value);
		}

		public static bool DisplayBooleansAsSwitch
		{
			get => Preferences.Get(nameof(DisplayBooleansAsSwitch), true);
			set => Preferences.Set(nameof(DisplayBooleansAsSwitch), value);
		}

		public static bool EnableQrCodeButton
		{
			get => Preferences.Get(nameof(EnableQrCodeButton), true);
			set => Preferences.Set(nameof(EnableQrCodeButton), value);
		}

		public static bool HideReadOnlyIcons
		{
			get => Preferences.Get(nameof(HideReadOnlyIcons), false);
			set => Preferences.Set(nameof(HideReadOnlyIcons), value);
		}

		public static int DecimalPrecision
		{
			// Defaults to -1 until a value is stored.
			get => Preferences.Get(nameof(DecimalPrecision), -1);
			set => Preferences.Set(nameof(DecimalPrecision), value);
		}

		public static int GraphExportWidth
		{
			// Both export sizes default to 0 until set.
			get => Preferences.Get(nameof(GraphExportWidth), 0);
			set => Preferences.Set(nameof(GraphExportWidth), value);
		}

		public static int GraphExportHeight
		{
			get => Preferences.Get(nameof(GraphExportHeight), 0);
			set => Preferences.Set(nameof(GraphExportHeight), value);
		}

		public static bool GraphSmooth
		{
			get => Preferences.Get(nameof(GraphSmooth), false);
			set => Preferences.Set(nameof(GraphSmooth), value);
		}

		public static bool GraphAutoFollow
		{
			get => Preferences.Get(nameof(GraphAutoFollow), true);
			set => Preferences.Set(nameof(GraphAutoFollow), value);
		}

		public static int GraphPanningTimespan
		{
			get => Preferences.Get(nameof(GraphPanningTimespan), 5);
			set => Preferences.Set(nameof(GraphPanningTimespan), value);
		}

		public static string FCMToken
		{
			// Holds "0" until the TokenChanged handler set up at startup stores the push token.
			get => Preferences.Get(nameof(FCMToken), "0");
			set => Preferences.Set(nameof(FCMToken), value);
		}

		public static string PrivalixToken
		{
			// Uses the same "0" default as the push token above.
			get => Preferences.Get(nameof(PrivalixToken), "0");
			set => Preferences.Set(nameof(PrivalixToken), value);
		}


		public static bool KeepScreenOn
		{
			get => Preferences.Get(nameof(KeepScreenOn), false);
			set => Preferences.Set(nameof(KeepScreenOn), value);
		}

		public static bool DeviceLocked
		{
			get => Preferences.Get(nameof(DeviceLocked), false);
			set => Preferences.Set(nameof(DeviceLocked), value);
		}
	}
}
