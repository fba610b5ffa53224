/*
 * Holds the settings of one broker connection as eleven values that together define its identity.
 * Equals, GetHashCode and FavoriteIdentifier are all built from those same eleven, while
 * CustomConnectionName and IsFavorite stay outside them. EncryptionSummaryString turns the
 * encryption mode and certificate settings into a short localized label. Only IsFavorite raises
 * PropertyChanged, so bound views refresh for the favorite flag alone and not when other settings
 * change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public class ConnectionDetailsModel : INotifyPropertyChanged
    {
        public string CustomConnectionName { get; set; }

        bool isFavorite;
        public bool IsFavorite
        {
            get { return isFavorite; }
            set 
            { 
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }
        /// <summary>
        /// Joins the eleven identity values with "||". Null strings become empty, and the port and
        /// flag appear as text, so port 1883 contributes "1883" and AllowUntrusted contributes
        /// "True" or "False".
        /// </summary>
        public string FavoriteIdentifier => string.Join("||", [
            BrokerAddress,
            BrokerPort,
            ClientId,
            BrokerTopic,
            Username,
            Password,
            Encryption,
            CaPath,
            PfxPath,
            PfxPassword,
            AllowUntrusted]);
        public string BrokerAddress { get; set; }
        public int BrokerPort { get; set; }
        public string ClientId { get; set; }
        public string BrokerTopic { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Encryption { get; set; }
        public string CaPath { get; set; }
        public string PfxPath { get; set; }
        public string PfxPassword { get; set; }
        public bool AllowUntrusted { get; set; }
        
        /// <summary>
        /// Returns "-" when Encryption is exactly "None". Otherwise a suffix is chosen from whether
        /// CaPath and PfxPath are non-empty and whether AllowUntrusted is set. For example, "TLS"
        /// with only CaPath set and AllowUntrusted true gives "TLS " followed by the CA-untrusted
        /// text. When both paths are empty, Encryption is returned alone, whatever the flag.
        /// </summary>
        public string EncryptionSummaryString
        {
            get
            {
                if (Encryption == "None")
                {
                    return "-";
                }
                else if (!String.IsNullOrEmpty(CaPath) && String.IsNullOrEmpty(PfxPath) && !AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionCA}";
                }
                else if (String.IsNullOrEmpty(CaPath) && !String.IsNullOrEmpty(PfxPath) && !AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionClient}";
                }
                else if (!String.IsNullOrEmpty(CaPath) && !String.IsNullOrEmpty(PfxPath) && !AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionCAAndClient}";
                }
                else if (!String.IsNullOrEmpty(CaPath) && String.IsNullOrEmpty(PfxPath) && AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionCAUntrusted}";
                }
                else if (String.IsNullOrEmpty(CaPath) && !String.IsNullOrEmpty(PfxPath) && AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionClientUntrusted}";
                }
                else if (!String.IsNullOrEmpty(CaPath) && !String.IsNullOrEmpty(PfxPath) && AllowUntrusted)
                {
                    return $"{Encryption} {LocalizationV2.LOCRecentConnectionsEncryptionCAAndClientUntrusted}";
                }
                else 
                {
                    return Encryption ;
                }
            }
        }
        

        /// <summary>
        /// CustomConnectionName is not assigned here and stays null until set; IsFavorite starts
        /// false.
        /// </summary>
        public ConnectionDetailsModel(string brokerAddress, int brokerPort, string clientId, string brokerTopic, string username, string password, string encryption, string caPath, string pfxPath, string pfxPassword, bool allowUntrusted)
        {
            BrokerAddress = brokerAddress;
            BrokerPort = brokerPort;
            ClientId = clientId;
            BrokerTopic = brokerTopic;
            Username = username;
            Password = password;
            Encryption = encryption;
            CaPath = caPath;
            PfxPath = pfxPath;
            PfxPassword = pfxPassword;
            AllowUntrusted = allowUntrusted;
        }

        public override string ToString()
        {
            return $"{BrokerAddress} - {BrokerTopic}";
        }

        /// <summary>
        /// Compares strings with ordinal, case-sensitive ==. A non-ConnectionDetailsModel or null
        /// argument yields false. Two entries differing only in CustomConnectionName or IsFavorite
        /// count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                var other = obj as ConnectionDetailsModel;
                return other != null
                    && other.BrokerAddress == BrokerAddress
                    && other.BrokerPort == BrokerPort
                    && other.ClientId == ClientId
                    && other.BrokerTopic == BrokerTopic
                    && other.Username == Username
                    && other.Password == Password
                    && other.Encryption == Encryption
                    && other.CaPath == CaPath
                    && other.PfxPath == PfxPath
                    && other.PfxPassword == PfxPassword
                    && other.AllowUntrusted == AllowUntrusted;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same eleven values as Equals, so equal objects hash alike; both must change
        /// together. Because every property is settable, editing one after the object is stored in
        /// a hashed collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(BrokerAddress);
            hash.Add(BrokerPort);
            hash.Add(ClientId);
            hash.Add(BrokerTopic);
            hash.Add(Username);
            hash.Add(Password);
            hash.Add(Encryption);
            hash.Add(CaPath);
            hash.Add(PfxPath);
            hash.Add(PfxPassword);
            hash.Add(AllowUntrusted);
            return hash.ToHashCode();
        }

        #region PropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name when a caller omits it. The null-conditional call makes
        /// raising the event harmless when nothing is subscribed.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
