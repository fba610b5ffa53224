/*
 * Edits one set of broker connection fields through abstract properties that each subclass maps to
 * its own storage, and fills those fields from three sources: file pickers for the CA and PFX
 * certificate paths, an entry chosen on the recent connections page, or a scanned QR code. Every
 * write made here is followed by an explicit OnPropertyChanged with the property's name, so bound
 * entries refresh. Commands are built on first access and cached in private fields. A QR scan
 * pushes a camera page, takes the first barcode found, and handles it in one of two ways. A
 * navigation link is passed on through the messenger. Otherwise the barcode is parsed as
 * '&'-separated key=value settings, the fields are written, a favorite may be added to
 * Settings.RecentConnections, and the camera page is popped.
 */
using BarcodeScanning;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;

namespace TcIoTCommunicator
{
    /// <summary>
    /// One connection page (its entries, certificate pickers, recently used connections and QR
    /// import). Each page says through the abstract properties which Settings keys it edits: the
    /// settings page the primary keys, the fallback page the "_Fallback" keys.
    /// </summary>
    public abstract class BrokerConnectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as the localized unlocked text; only the public SecurityButtonText setter changes
        /// it, and that setter raises the change notification.
        /// </summary>
        private string securityButtonText = TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsSecurityUnlocked;

        /// <summary>
        /// Each command field stays null until its property getter is first read; the getter then
        /// builds the command and keeps it, so every binding gets the same instance.
        /// </summary>
        Command openCAFilePickerCommand = null;
        Command clearCAFilePathCommand = null;

        Command openPFXFilePickerCommand = null;
        Command clearPFXFilePathCommand = null;

        Command openRecentConnectionCommand = null;

        // The connection fields, each stored in the page's own Settings key.
        public abstract string BrokerAddress { get; set; }
        /// <summary>
        /// The port is kept as text: LoadRecentConnection writes the int port through ToString, and
        /// a QR scan writes the raw text after "port=".
        /// </summary>
        public abstract string BrokerPort { get; set; }
        public abstract string ClientId { get; set; }
        public abstract string BrokerTopic { get; set; }
        public abstract string BrokerUsername { get; set; }
        public abstract string BrokerUserPassword { get; set; }
        public abstract string Encryption { get; set; }
        public abstract string CACertificate { get; set; }
        public abstract string PFXCertificate { get; set; }
        public abstract string PfxPassword { get; set; }
        /// <summary>
        /// A QR scan writes this from its skipCertCheck value; LoadRecentConnection writes it from
        /// the stored AllowUntrusted flag.
        /// </summary>
        public abstract bool AllowUntrustedCertificate { get; set; }

        /// <summary>
        /// True while the connection came from a QR code with lock=true (a private connection) and
        /// its fields are read-only. Only the primary connection keeps it; elsewhere it stays false.
        /// </summary>
        public virtual bool LockSettings
        {
            // The base getter always returns false and its setter discards the value, so the
            // LockSettings write during a QR scan has no effect unless a subclass overrides both.
            get => false;
            set { }
        }

        /// <summary>
        /// Shown when ClientId is empty; a QR code without a clientid part also falls back to
        /// Settings.DeviceId.
        /// </summary>
        public string PlaceholderClientId => Settings.DeviceId;
        public string SecurityButtonText 
        { 
            get => securityButtonText;
            set
            {
                securityButtonText = value;
                // The name passed must match the property name exactly, or bindings on
                // SecurityButtonText do not refresh.
                OnPropertyChanged("SecurityButtonText");
            }
        }

        public Command OpenCAFilePickerCommand
        {
            get
            {
                // The null-coalescing assignment builds the command only on the first read; later
                // reads return the cached one.
                return openCAFilePickerCommand ??
                (openCAFilePickerCommand = new Command(OpenCAFilePicker));
            }
        }

        public Command ClearCAFilePathCommand
        {
            get
            {
                return clearCAFilePathCommand ??
                (clearCAFilePathCommand = new Command(() => 
                {
                    // Clearing stores an empty string rather than null, then announces the change
                    // so the bound path label empties.
                    CACertificate = "";
                    OnPropertyChanged("CACertificate");
                }));
            }
        }

        public Command OpenPFXFilePickerCommand
        {
            get
            {
                return openPFXFilePickerCommand ??
                (openPFXFilePickerCommand = new Command(OpenPFXFilePicker));
            }
        }

        public Command ClearPFXFilePathCommand
        {
            get
            {
                return clearPFXFilePathCommand ??
                (clearPFXFilePathCommand = new Command(() =>
                {
                    PFXCertificate = "";
                    OnPropertyChanged("PFXCertificate");
                }));
            }
        }

        /// <summary>
        /// The whole pick runs inside BeginInvokeOnMainThread, so this method returns at once and
        /// the field is set later, after the user picks a file.
        /// </summary>
        private void OpenCAFilePicker()
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Open File Picker
                    var result = await Microsoft.Maui.Storage.FilePicker.PickAsync();
                    // A null result means the picker was closed without a choice; the stored path
                    // then stays as it was.
                    if (result != null)
                    {
                        // On iOS the Documents folder part of the path is replaced by
                        // Constants.iOS_MyDocumentsPlaceholder, and Replace substitutes every
                        // occurrence. For example, "<Documents>/certs/ca.pem" is stored as the
                        // placeholder followed by "/certs/ca.pem". Paths outside Documents, and
                        // paths on other platforms, are stored unchanged.
                        if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                        {
                            if (result.FullPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
                            {
                                CACertificate = result.FullPath.Replace(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.iOS_MyDocumentsPlaceholder);
                            }
                            else
                            {
                                CACertificate = result.FullPath;
                            }
                        }
                        else
                        {
                            CACertificate = result.FullPath;
                        }
                        OnPropertyChanged("CACertificate");
                    }
                }
                catch (Exception)
                {
                    // Any exception from the picker or from the path handling ends in a red toast,
                    // and CACertificate keeps its previous value.
                    NavigationService.GetInstance().ShowToast(TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsLoadingCertificateFailed, Colors.Red);
                }
            });
        }
        /// <summary>
        /// Same flow as OpenCAFilePicker, but the result goes to PFXCertificate.
        /// </summary>
        private void OpenPFXFilePicker()
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Open File Picker
                    var result = await Microsoft.Maui.Storage.FilePicker.PickAsync();
                    if (result != null)
                    {
                        // Same iOS Documents placeholder substitution as for the CA path.
                        if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                        {
                            if (result.FullPath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
                            {
                                PFXCertificate = result.FullPath.Replace(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.iOS_MyDocumentsPlaceholder);
                            }
                            else
                            {
                                PFXCertificate = result.FullPath;
                            }
                        }
                        else
                        {
                            PFXCertificate = result.FullPath;
                        }
                        OnPropertyChanged("PFXCertificate");
                    }
                }
                catch (Exception)
                {
                    NavigationService.GetInstance().ShowToast(TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsLoadingCertificateFailed, Colors.Red);
                }
            });
        }

        public Command OpenRecentConnectionCommand
        {
            get
            {
                return openRecentConnectionCommand ??
                (openRecentConnectionCommand = new Command(OpenRecentConnectionsView));
            }
        }

        private void OpenRecentConnectionsView()
        {
            // Each call creates a new view and view model, and the selection handler is attached
            // to that new view model.
            var view = new RecentConnectionsView
            {
                BindingContext = new RecentConnectionsViewModel()
            };
            ((RecentConnectionsViewModel)view.BindingContext).ConnectionModelSelected += RecentConnectionsViewModel_ConnectionModelSelected;

            // The push is queued on the main thread, so the page appears after this method has
            // returned.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.GetInstance().PushAsync(view);
            });
        }

        private void RecentConnectionsViewModel_ConnectionModelSelected(object sender, ConnectionDetailsModel e)
        {
            // The pop is only queued here; LoadRecentConnection below runs right away, before the
            // page has left.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.GetInstance().PopAsync();
            });
            var viewModel = (RecentConnectionsViewModel)sender;
            // Detaching the handler means a later ConnectionModelSelected from the same view model
            // instance no longer reaches this page.
            viewModel.ConnectionModelSelected -= RecentConnectionsViewModel_ConnectionModelSelected;
            LoadRecentConnection(e);
        }

        public void LoadRecentConnection(ConnectionDetailsModel connection)
        {
            // A null connection leaves every field untouched.
            if (connection == null)
            {
                return;
            }
            // Each field is written and announced only when it differs from the stored connection,
            // so unchanged fields cause no setter call and no notification.
            if (BrokerAddress != connection.BrokerAddress)
            {
                BrokerAddress = connection.BrokerAddress;
                OnPropertyChanged("BrokerAddress");
            }
            // The int port is compared as text; for example, 8883 becomes "8883", and it is
            // written only if the current text is something else.
            if (BrokerPort != connection.BrokerPort.ToString())
            {
                BrokerPort = connection.BrokerPort.ToString();
                OnPropertyChanged("BrokerPort");
            }
            if (ClientId != connection.ClientId)
            {
                // A null or empty client id is stored as "". Because null differs from "", a field
                // already holding "" is written again with "" when the stored id is null.
                ClientId = String.IsNullOrEmpty(connection.ClientId) ? "" : connection.ClientId;
                OnPropertyChanged("ClientId");
            }
            if (BrokerTopic != connection.BrokerTopic)
            {
                BrokerTopic = connection.BrokerTopic;
                OnPropertyChanged("BrokerTopic");
            }
            if (BrokerUsername != connection.Username)
            {
                BrokerUsername = connection.Username;
                OnPropertyChanged("BrokerUsername");
            }
            if (BrokerUserPassword != connection.Password)
            {
                BrokerUserPassword = connection.Password;
                OnPropertyChanged("BrokerUserPassword");
            }
            if (Encryption != connection.Encryption)
            {
                Encryption = connection.Encryption;
                OnPropertyChanged("");
            }
            if (CACertificate != connection.CaPath)
            {
                CACertificate = connection.CaPath;
                OnPropertyChanged("CACertificate");
            }
            if (PFXCertificate != connection.PfxPath)
            {
                PFXCertificate = connection.PfxPath;
                OnPropertyChanged("PFXCertificate");
            }
            if (PfxPassword != connection.PfxPassword)
            {
                PfxPassword = connection.PfxPassword;
                OnPropertyChanged("PfxPassword");
            }
            if (AllowUntrustedCertificate != connection.AllowUntrusted)
            {
                AllowUntrustedCertificate = connection.AllowUntrusted;
                OnPropertyChanged("AllowUntrustedCertificate");
            }
        }

        Command scanQrCommand = null;
        /// <summary>
        /// The command's async lambda awaits ScanQrCodeClicked, so each execution pushes a new
        /// scanner page.
        /// </summary>
        public Command ScanQrCommand => scanQrCommand ?? (scanQrCommand = new Command(async () =>
        {
            await ScanQrCodeClicked();
        }));

        /// <summary>
        /// barcodeDetected makes sure only the first barcode in a scan is handled; scanView holds
        /// the current camera view so the event handlers can switch it off.
        /// </summary>
        bool barcodeDetected = false;
        CameraView scanView;
        public async Task ScanQrCodeClicked()
        {
            // Reset for every scan; otherwise a previous scan would block this one.
            barcodeDetected = false;
            scanView = new CameraView
            {
                VibrationOnDetected = true,
                TapToFocusEnabled = true,
            };
            scanView.OnDetectionFinished += (sender, e) =>
            {
                // Detection events with no results are ignored and leave the camera running; the
                // first non-empty event switches the camera off.
                if (e.BarcodeResults.Count > 0)
                {
                    scanView.CameraEnabled = false;

                    // Detections that still arrive after the first handled one return here without
                    // doing anything.
                    if (barcodeDetected)
                    {
                        return;
                    }
                    barcodeDetected = true;
                    // Only the first barcode of the event is used; the others are ignored.
                    BarcodeResult result = e.BarcodeResults.First();

                    // --- Check for a navigation link ---
                    string[] navigation = AppOpenedByUrlMessage.ParseNavigationLink(result.RawValue);
                    // A recognised navigation link pops the scanner and is handed to the
                    // AppOpenedByUrlMessage receiver; the connection fields stay unchanged.
                    if (navigation != null)
                    {
                        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await NavigationService.GetInstance().PopAsync();
                        });

                        // Create Alert View for QR Code URI
                        WeakReferenceMessenger.Default.Send(new AppOpenedByUrlMessage(navigation));
                        return;
                    }

                    // --- Check for connection settings ---
                    string[] qrCodeData = result.RawValue.Split('&');
                    bool lockSettings = false;
                    string aeBroker = "";
                    string aePort = "";
                    string aeClientId = Settings.DeviceId;
                    string aeTopic = "";
                    string aeUser = "";
                    string aePassword = "";
                    string aeEncryption = "";
                    string aeCert = "";
                    bool aeSkipCertCheck = false;

                    string aeFavorite = "";

                    // For each part, the first key in this chain that occurs anywhere in the part
                    // picks its branch, compared case-insensitively. The value is then taken by
                    // removing as many leading characters as the key is long, so the key is
                    // expected at the start of the part. For example, "port=8883" loses 5
                    // characters and gives "8883". Parts that match no key are skipped, and if a
                    // key is repeated, the last part with it wins.
                    foreach (string data in qrCodeData)
                    {
                        if (data.Contains("lock=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The lock is on only for "true" in any case or "1"; any other value,
                            // such as "yes", leaves it off.
                            lockSettings = data.Remove(0, 5).Equals("true", StringComparison.CurrentCultureIgnoreCase) || data.Remove(0, 5) == "1";
                        }
                        else if (data.Contains("broker=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aeBroker = data.Remove(0, 7);

                        }
                        else if (data.Contains("port=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aePort = data.Remove(0, 5);
                        }
                        else if (data.Contains("clientid=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // When no clientid part is present, aeClientId keeps its default of
                            // Settings.DeviceId.
                            aeClientId = data.Remove(0, 9);
                        }
                        else if (data.Contains("topic=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aeTopic = data.Remove(0, 6);
                        }
                        else if (data.Contains("user=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aeUser = data.Remove(0, 5);
                        }
                        else if (data.Contains("password=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aePassword = data.Remove(0, 9);
                        }
                        else if (data.Contains("tls=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The raw tls value is checked further down; unknown values end up as
                            // "None".
                            aeEncryption = data.Remove(0, 4);
                        }
                        else if (data.Contains("skipCertCheck=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aeSkipCertCheck = data.Remove(0, 14).Equals("true", StringComparison.CurrentCultureIgnoreCase) || data.Remove(0, 14) == "1";
                        }
                        else if (data.Contains("cafile=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The cafile value is the certificate body. It is wrapped in PEM
                            // BEGIN/END lines and written to a new file named by a new GUID under
                            // Documents/Certificates, so every scan that carries a cafile creates
                            // another file.
                            string aeCert_base64 = data.Remove(0, 7);
                            string directory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Certificates");
                            // The Certificates folder is created on first use, so the StreamWriter
                            // below has a directory to write into.
                            if (!System.IO.Directory.Exists(directory))
                            {
                                System.IO.Directory.CreateDirectory(directory);
                            }
                            aeCert = System.IO.Path.Combine(directory, $"{Guid.NewGuid()}.pem");

                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(aeCert))
                            {
                                sw.Write("-----BEGIN CERTIFICATE-----\r\n");
                                sw.Write(aeCert_base64);
                                sw.Write("\r\n-----END CERTIFICATE-----");
                            }

                            // Same iOS placeholder substitution as the file pickers use, so a
                            // scanned certificate path is stored in the same form as a picked one.
                            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                            {
                                if (aeCert.Contains(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
                                {
                                    aeCert = aeCert.Replace(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Constants.iOS_MyDocumentsPlaceholder);
                                }
                            }
                        }
                        else if (data.Contains("favoriteName=", StringComparison.CurrentCultureIgnoreCase))
                        {
                            aeFavorite = data.Remove(0, 13);
                        }

                    }
                    // Broker, port and topic must all be present; otherwise the fields stay
                    // unchanged and a wrong-format alert is shown.
                    if (aeBroker != "" && aePort != "" && aeTopic != "")
                    {
                        // Only the primary connection keeps lock= (see LockSettings).
                        LockSettings = lockSettings;
                        OnPropertyChanged("LockSettings");
                        BrokerAddress = aeBroker;
                        OnPropertyChanged("BrokerAddress");
                        BrokerPort = String.IsNullOrEmpty(aePort) ? "1883" : aePort;
                        OnPropertyChanged("BrokerPort");
                        ClientId = aeClientId;
                        OnPropertyChanged("ClientId");
                        BrokerTopic = aeTopic;
                        OnPropertyChanged("BrokerTopic");
                        BrokerUsername = aeUser;
                        OnPropertyChanged("BrokerUsername");
                        BrokerUserPassword = aePassword;
                        OnPropertyChanged("BrokerUserPassword");
                        // Only these four exact, case-sensitive values are kept; anything else,
                        // including a missing tls part, becomes "None".
                        if (aeEncryption == "Default" || aeEncryption == "TLSv1_0" || aeEncryption == "TLSv1_1" || aeEncryption == "TLSv1_2")
                        {
                            Encryption = aeEncryption;
                        }
                        else
                        {
                            Encryption = "None";
                        }
                        OnPropertyChanged("Encryption");

                        // An empty aeCert, meaning there was no cafile part, clears any CA path
                        // set before.
                        CACertificate = aeCert;
                        OnPropertyChanged("CACertificate");

                        // The QR format carries no client certificate, so the PFX path and its
                        // password are cleared.
                        PFXCertificate = "";
                        OnPropertyChanged("PFXCertificate");
                        PfxPassword = "";
                        OnPropertyChanged("PfxPassword");
                        AllowUntrustedCertificate = aeSkipCertCheck;
                        OnPropertyChanged("AllowUntrustedCertificate");

                        // A favorite is saved only when favoriteName is not blank and the
                        // connection is not locked. If three or more favorites already exist, an
                        // alert is shown instead, and the fields written above still stay.
                        if (!string.IsNullOrWhiteSpace(aeFavorite) && !lockSettings)
                        {
                            if (Settings.RecentConnections.Count(x => x.IsFavorite) < 3)
                            {
                                // A port that is not an integer, for example "abc", is stored in
                                // the favorite as 1883. Encryption is read back from the property,
                                // so the favorite holds the normalized value.
                                ConnectionDetailsModel favorite = new ConnectionDetailsModel(aeBroker, int.TryParse(aePort, out int favoritePort) ? favoritePort : 1883, aeClientId, aeTopic,
                                    aeUser, aePassword, Encryption, aeCert, "", "", aeSkipCertCheck);
                                favorite.IsFavorite = true;
                                favorite.CustomConnectionName = aeFavorite;

                                var recentConnections = Settings.RecentConnections;
                                // An existing entry equal to the new favorite is removed, then the
                                // favorite is inserted at the front, so the list holds it once.
                                // The list is then assigned back to Settings.RecentConnections.
                                var exists = recentConnections.FirstOrDefault(x => x.Equals(favorite));
                                if (exists != null)
                                {
                                    recentConnections.Remove(exists);
                                }
                                recentConnections.Insert(0, favorite);
                                Settings.RecentConnections = recentConnections;
                            }
                            else
                            {
                                NavigationService.GetInstance().ShowAlert(TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCErrorTitle, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCRecentConnectionsFavoriteLimitError, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCOkButton);
                            }
                        }
                        // The success toast is also shown when the favorite limit alert was
                        // raised.
                        NavigationService.GetInstance().ShowToast(TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsConnectionDetailsUpdated, Colors.Green);
                    }
                    else
                    {
                        NavigationService.GetInstance().ShowAlert(TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCErrorTitle, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCSettingsQrCodeInWrongFormat, TcIoTCommunicator.Resources.Localization.LocalizationV2.LOCOkButton);
                    }
                    // The scanner page is popped after both outcomes, success or wrong format.
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigationService.GetInstance().PopAsync();
                    });
                    return;
                }
            };

            // A bare page that holds only the camera view; the handlers below switch the camera on
            // and off as the page shows and hides.
            ContentPage page = new ContentPage
            {
                Content = scanView
            };

            // When the page appears, the camera is enabled if permission is already granted.
            // Otherwise permission is requested once and checked again. If permission is still
            // denied, or an exception occurs, the page stays open with the camera off.
            page.Appearing += async (object sender, EventArgs args) =>
            {
                try
                {
                    // Check permissions
                    if ((await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>()) == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                    {
                        scanView.CameraEnabled = true;
                        return;
                    }

                    // Try requesting permission
                    await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();

                    // Check again if permissions are granted
                    if ((await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>()) == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                    {
                        scanView.CameraEnabled = true;
                    }
                }
                catch (Exception)
                {

                }
            };

            page.Disappearing += (object sender, EventArgs args) =>
            {
                // Camera needs to be turned off when Disappearing, given it is a new view open.
                scanView.CameraEnabled = false;
            };

            // Pushes the scanner page; the detection handler pops it once a barcode has been
            // handled.
            await NavigationService.GetInstance().PushAsync(page);
        }
    }
}
