namespace TcIoTCommunicator.Resources.Localization {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationV2 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationV2() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TcIoTCommunicator.Resources.Localization.LocalizationV2", typeof(LocalizationV2).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string LOCAppActionsCustomTitle {
            get {
                return ResourceManager.GetString("LOCAppActionsCustomTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open the QR content with the app.
        /// </summary>
        internal static string LOCAppActionsQrCodeSubTitle {
            get {
                return ResourceManager.GetString("LOCAppActionsQrCodeSubTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QR Code Scanned.
        /// </summary>
        internal static string LOCAppActionsQrCodeTitle {
            get {
                return ResourceManager.GetString("LOCAppActionsQrCodeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string LOCCancelButton {
            get {
                return ResourceManager.GetString("LOCCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A.
        /// </summary>
        internal static string LOCChargingWidgetAmperageUnit {
            get {
                return ResourceManager.GetString("LOCChargingWidgetAmperageUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Battery Level.
        /// </summary>
        internal static string LOCChargingWidgetBatteryLevel {
            get {
                return ResourceManager.GetString("LOCChargingWidgetBatteryLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to %.
        /// </summary>
        internal static string LOCChargingWidgetBatteryLevelUnit {
            get {
                return ResourceManager.GetString("LOCChargingWidgetBatteryLevelUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Charging Energy.
        /// </summary>
        internal static string LOCChargingWidgetChargingEnergy {
            get {
                return ResourceManager.GetString("LOCChargingWidgetChargingEnergy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Charging Time.
        /// </summary>
        internal static string LOCChargingWidgetChargingTime {
            get {
                return ResourceManager.GetString("LOCChargingWidgetChargingTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current.
        /// </summary>
        internal static string LOCChargingWidgetCurrentEnergy {
            get {
                return ResourceManager.GetString("LOCChargingWidgetCurrentEnergy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to W.
        /// </summary>
        internal static string LOCChargingWidgetCurrentEnergyUnit {
            get {
                return ResourceManager.GetString("LOCChargingWidgetCurrentEnergyUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to kWh.
        /// </summary>
        internal static string LOCChargingWidgetKiloWattHourUnit {
            get {
                return ResourceManager.GetString("LOCChargingWidgetKiloWattHourUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Reservation.
        /// </summary>
        internal static string LOCChargingWidgetReserve {
            get {
                return ResourceManager.GetString("LOCChargingWidgetReserve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        internal static string LOCChargingWidgetStart {
            get {
                return ResourceManager.GetString("LOCChargingWidgetStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        internal static string LOCChargingWidgetStop {
            get {
                return ResourceManager.GetString("LOCChargingWidgetStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V.
        /// </summary>
        internal static string LOCChargingWidgetVoltageUnit {
            get {
                return ResourceManager.GetString("LOCChargingWidgetVoltageUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        internal static string LOCEnergyWidgetPowerQuality {
            get {
                return ResourceManager.GetString("LOCEnergyWidgetPowerQuality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Energy.
        /// </summary>
        internal static string LOCEnergyWidgetEnergy {
            get {
                return ResourceManager.GetString("LOCEnergyWidgetEnergy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data page - Error sending command.
        /// </summary>
        internal static string LOCDataListCommandSendError {
            get {
                return ResourceManager.GetString("LOCDataListCommandSendError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Command sent.
        /// </summary>
        internal static string LOCDataListCommandSent {
            get {
                return ResourceManager.GetString("LOCDataListCommandSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        internal static string LOCDataListDataUndefined {
            get {
                return ResourceManager.GetString("LOCDataListDataUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Error subscribing to topics.
        /// </summary>
        internal static string LOCDataListErrorSubscribing {
            get {
                return ResourceManager.GetString("LOCDataListErrorSubscribing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Error updating data.
        /// </summary>
        internal static string LOCDataListErrorUpdatingData {
            get {
                return ResourceManager.GetString("LOCDataListErrorUpdatingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Format error receiving data.
        /// </summary>
        internal static string LOCDataListFormatError {
            get {
                return ResourceManager.GetString("LOCDataListFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Listening to topics.
        /// </summary>
        internal static string LOCDataListListening {
            get {
                return ResourceManager.GetString("LOCDataListListening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nested Struct Variables. View the other topics for the variables in this STRUCT.
        /// </summary>
        internal static string LOCDataListNestedStructVariables {
            get {
                return ResourceManager.GetString("LOCDataListNestedStructVariables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data page - Error on serialization.
        /// </summary>
        internal static string LOCDataListSerializationError {
            get {
                return ResourceManager.GetString("LOCDataListSerializationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Something went wrong when updating data, head to Messages to see more.
        /// </summary>
        internal static string LOCDataListSomethingWentWrong {
            get {
                return ResourceManager.GetString("LOCDataListSomethingWentWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data.
        /// </summary>
        internal static string LOCDataListTitle {
            get {
                return ResourceManager.GetString("LOCDataListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        internal static string LOCDataListUndefined {
            get {
                return ResourceManager.GetString("LOCDataListUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downwards.
        /// </summary>
        internal static string LOCDataListWidgetDownwards {
            get {
                return ResourceManager.GetString("LOCDataListWidgetDownwards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Friday.
        /// </summary>
        internal static string LOCDataListWidgetFriday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetFriday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UNKNOWN.
        /// </summary>
        internal static string LOCDataListWidgetModeUnknown {
            get {
                return ResourceManager.GetString("LOCDataListWidgetModeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monday.
        /// </summary>
        internal static string LOCDataListWidgetMonday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetMonday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saturday.
        /// </summary>
        internal static string LOCDataListWidgetSaturday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetSaturday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sunday.
        /// </summary>
        internal static string LOCDataListWidgetSunday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetSunday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thursday.
        /// </summary>
        internal static string LOCDataListWidgetThursday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetThursday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tuesday.
        /// </summary>
        internal static string LOCDataListWidgetTuesday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetTuesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UNKNOWN.
        /// </summary>
        internal static string LOCDataListWidgetTypeUnknown {
            get {
                return ResourceManager.GetString("LOCDataListWidgetTypeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upwards.
        /// </summary>
        internal static string LOCDataListWidgetUpwards {
            get {
                return ResourceManager.GetString("LOCDataListWidgetUpwards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wednesday.
        /// </summary>
        internal static string LOCDataListWidgetWednesday {
            get {
                return ResourceManager.GetString("LOCDataListWidgetWednesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yearly.
        /// </summary>
        internal static string LOCDataListWidgetYearly {
            get {
                return ResourceManager.GetString("LOCDataListWidgetYearly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error serializing/deserializing a one dimensional array variable. The payload may be too large or there might be an IEC61131 array indexing problem. Please check the debug log messages for details. If that doesn&apos;t help, update ev. to the newest TwinCAT version and/or IoT Communicator.
        /// </summary>
        internal static string LOCDataSerializeArrayError {
            get {
                return ResourceManager.GetString("LOCDataSerializeArrayError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete All Messages.
        /// </summary>
        internal static string LOCDeleteAllTitle {
            get {
                return ResourceManager.GetString("LOCDeleteAllTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete Message.
        /// </summary>
        internal static string LOCDeleteTitle {
            get {
                return ResourceManager.GetString("LOCDeleteTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnected.
        /// </summary>
        internal static string LOCDisconnected {
            get {
                return ResourceManager.GetString("LOCDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string LOCErrorTitle {
            get {
                return ResourceManager.GetString("LOCErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint matched!.
        /// </summary>
        internal static string LOCFingerprintAuthenticationSuccess {
            get {
                return ResourceManager.GetString("LOCFingerprintAuthenticationSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access denied due to security policy.
        /// </summary>
        internal static string LOCFingerprintErrorAccessDenied {
            get {
                return ResourceManager.GetString("LOCFingerprintErrorAccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancelled by the user.
        /// </summary>
        internal static string LOCFingerprintErrorCancelled {
            get {
                return ResourceManager.GetString("LOCFingerprintErrorCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication failed. Please try again.
        /// </summary>
        internal static string LOCFingerprintErrorFailed {
            get {
                return ResourceManager.GetString("LOCFingerprintErrorFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to access biometrics (fingerprint or faceid).
        /// </summary>
        internal static string LOCFingerprintErrorNotAvailable {
            get {
                return ResourceManager.GetString("LOCFingerprintErrorNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Too many attempts. Please try again later or restart device.
        /// </summary>
        internal static string LOCFingerprintErrorTooManyAttempts {
            get {
                return ResourceManager.GetString("LOCFingerprintErrorTooManyAttempts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter your biometric passcode to lock or unlock the app.
        /// </summary>
        internal static string LOCFingerprintSubtitle {
            get {
                return ResourceManager.GetString("LOCFingerprintSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Security Lock.
        /// </summary>
        internal static string LOCFingerprintTitle {
            get {
                return ResourceManager.GetString("LOCFingerprintTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        internal static string LOCGraphResetZoom {
            get {
                return ResourceManager.GetString("LOCGraphResetZoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph - {0}.
        /// </summary>
        internal static string LOCGraphTitle {
            get {
                return ResourceManager.GetString("LOCGraphTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate QR.
        /// </summary>
        internal static string LOCGraphToolbarGenerateQr {
            get {
                return ResourceManager.GetString("LOCGraphToolbarGenerateQr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string LOCGraphXAxisTime {
            get {
                return ResourceManager.GetString("LOCGraphXAxisTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Commercial register, + DUNS or LEI number.
        /// </summary>
        internal static string LOCLegalNoticeCommercialRegister {
            get {
                return ResourceManager.GetString("LOCLegalNoticeCommercialRegister", resourceCulture);
            }
        }
        
        internal static string LOCLegalNoticeDirector {
            get {
                return ResourceManager.GetString("LOCLegalNoticeDirector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deutschland.
        /// </summary>
        internal static string LOCLegalNoticeGermany {
            get {
                return ResourceManager.GetString("LOCLegalNoticeGermany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Legal Notice.
        /// </summary>
        internal static string LOCLegalNoticeHeadline {
            get {
                return ResourceManager.GetString("LOCLegalNoticeHeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone {0}.
        /// </summary>
        internal static string LOCLegalNoticePhone {
            get {
                return ResourceManager.GetString("LOCLegalNoticePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Registergericht, Gerichtsbezirk, Land.
        /// </summary>
        internal static string LOCLegalNoticeRegisterCourt {
            get {
                return ResourceManager.GetString("LOCLegalNoticeRegisterCourt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to vertreten durch / represented by.
        /// </summary>
        internal static string LOCLegalNoticeRepresented {
            get {
                return ResourceManager.GetString("LOCLegalNoticeRepresented", resourceCulture);
            }
        }
        
        internal static string LOCLegalNoticeStreet {
            get {
                return ResourceManager.GetString("LOCLegalNoticeStreet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ust-Id-Nr (USt-Idnr.) {0}.
        /// </summary>
        internal static string LOCLegalNoticeVatId {
            get {
                return ResourceManager.GetString("LOCLegalNoticeVatId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Privalix IoT Communicator.
        /// </summary>
        internal static string LOCMainTabletTitle {
            get {
                return ResourceManager.GetString("LOCMainTabletTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IoT Communicator.
        /// </summary>
        internal static string LOCMainTitle {
            get {
                return ResourceManager.GetString("LOCMainTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Acknowledge.
        /// </summary>
        internal static string LOCMessagesAcknowledgeButton {
            get {
                return ResourceManager.GetString("LOCMessagesAcknowledgeButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Acknowledged by.
        /// </summary>
        internal static string LOCMessagesAcknowledgedBy {
            get {
                return ResourceManager.GetString("LOCMessagesAcknowledgedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message destination: &apos;{0}&apos;. Message payload: &apos;{1}&apos;. Error while deserializing. {2}.
        /// </summary>
        internal static string LOCMessagesCorruptMessage {
            get {
                return ResourceManager.GetString("LOCMessagesCorruptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete {0}?.
        /// </summary>
        internal static string LOCMessagesDeleteAllMessages {
            get {
                return ResourceManager.GetString("LOCMessagesDeleteAllMessages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleted {0} cached messages for the current device..
        /// </summary>
        internal static string LOCMessagesDeletedPlural {
            get {
                return ResourceManager.GetString("LOCMessagesDeletedPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleted {0} cached message for the current device.
        /// </summary>
        internal static string LOCMessagesDeletedSingular {
            get {
                return ResourceManager.GetString("LOCMessagesDeletedSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete this message?.
        /// </summary>
        internal static string LOCMessagesDeleteMessage {
            get {
                return ResourceManager.GetString("LOCMessagesDeleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleting Messages.
        /// </summary>
        internal static string LOCMessagesDeleting {
            get {
                return ResourceManager.GetString("LOCMessagesDeleting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages page - Error acknowledging message.
        /// </summary>
        internal static string LOCMessagesErrorAcknowledging {
            get {
                return ResourceManager.GetString("LOCMessagesErrorAcknowledging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages page - Error deleting message.
        /// </summary>
        internal static string LOCMessagesErrorDeleting {
            get {
                return ResourceManager.GetString("LOCMessagesErrorDeleting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages page - Error subscribing to topics.
        /// </summary>
        internal static string LOCMessagesErrorSubscribing {
            get {
                return ResourceManager.GetString("LOCMessagesErrorSubscribing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages page - Listening to topics.
        /// </summary>
        internal static string LOCMessagesListening {
            get {
                return ResourceManager.GetString("LOCMessagesListening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not yet acknowledged..
        /// </summary>
        internal static string LOCMessagesNotYetAcknowledged {
            get {
                return ResourceManager.GetString("LOCMessagesNotYetAcknowledged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Received {0} messages since entering this page..
        /// </summary>
        internal static string LOCMessagesReceivedPlural {
            get {
                return ResourceManager.GetString("LOCMessagesReceivedPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Received {0} message since entering this page.
        /// </summary>
        internal static string LOCMessagesReceivedSingular {
            get {
                return ResourceManager.GetString("LOCMessagesReceivedSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receiving Messages.
        /// </summary>
        internal static string LOCMessagesReceiving {
            get {
                return ResourceManager.GetString("LOCMessagesReceiving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages.
        /// </summary>
        internal static string LOCMessagesTitle {
            get {
                return ResourceManager.GetString("LOCMessagesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default message.
        /// </summary>
        internal static string LOCMessagesDefault {
            get {
                return ResourceManager.GetString("LOCMessagesDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info message.
        /// </summary>
        internal static string LOCMessagesInfo {
            get {
                return ResourceManager.GetString("LOCMessagesInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning message.
        /// </summary>
        internal static string LOCMessagesWarning {
            get {
                return ResourceManager.GetString("LOCMessagesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error message.
        /// </summary>
        internal static string LOCMessagesError {
            get {
                return ResourceManager.GetString("LOCMessagesError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Critical message.
        /// </summary>
        internal static string LOCMessagesCritical {
            get {
                return ResourceManager.GetString("LOCMessagesCritical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        internal static string LOCOkButton {
            get {
                return ResourceManager.GetString("LOCOkButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string LOCCloseButton {
            get {
                return ResourceManager.GetString("LOCCloseButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        internal static string LOCOpenButton {
            get {
                return ResourceManager.GetString("LOCOpenButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string LOCQrCodeCopyUrl {
            get {
                return ResourceManager.GetString("LOCQrCodeCopyUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export.
        /// </summary>
        internal static string LOCQrCodeExport {
            get {
                return ResourceManager.GetString("LOCQrCodeExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export QR Code.
        /// </summary>
        internal static string LOCQrCodeExportTitle {
            get {
                return ResourceManager.GetString("LOCQrCodeExportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully copied to clipboard.
        /// </summary>
        internal static string LOCQrCodeUrlCopied {
            get {
                return ResourceManager.GetString("LOCQrCodeUrlCopied", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected color.
        /// </summary>
        internal static string LOCColorPickerSelectedColor {
            get {
                return ResourceManager.GetString("LOCColorPickerSelectedColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Broker.
        /// </summary>
        internal static string LOCRecentConnectionsBroker {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsBroker", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client ID.
        /// </summary>
        internal static string LOCRecentConnectionsClientId {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsClientId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete all recently used connections?.
        /// </summary>
        internal static string LOCRecentConnectionsDeleteAllMessage {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsDeleteAllMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Encryption.
        /// </summary>
        internal static string LOCRecentConnectionsEncryption {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server CA file.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionCA {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionCA", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server CA file and client certificate.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionCAAndClient {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionCAAndClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server CA file and client certificate.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionCAAndClientUntrusted {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionCAAndClientUntrusted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Server CA file.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionCAUntrusted {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionCAUntrusted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client certificate.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionClient {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionClient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Client certificate.
        /// </summary>
        internal static string LOCRecentConnectionsEncryptionClientUntrusted {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsEncryptionClientUntrusted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A maximum of 3 favorites is allowed. Remove one to add this connection.
        /// </summary>
        internal static string LOCRecentConnectionsFavoriteLimitError {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsFavoriteLimitError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please enter a name.
        /// </summary>
        internal static string LOCRecentConnectionsFavoriteNameError {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsFavoriteNameError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name to use for this connection.
        /// </summary>
        internal static string LOCRecentConnectionsNamePlaceholder {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsNamePlaceholder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string LOCRecentConnectionsPort {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsPort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recently used connections.
        /// </summary>
        internal static string LOCRecentConnectionsTitle {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Topic.
        /// </summary>
        internal static string LOCRecentConnectionsTopic {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsTopic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Username.
        /// </summary>
        internal static string LOCRecentConnectionsUsername {
            get {
                return ResourceManager.GetString("LOCRecentConnectionsUsername", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Allow untrusted certificates (NOT RECOMMENDED, details online).
        /// </summary>
        internal static string LOCSettingsAllowUntrusted {
            get {
                return ResourceManager.GetString("LOCSettingsAllowUntrusted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to App Settings.
        /// </summary>
        internal static string LOCSettingsAppSettingsHeading {
            get {
                return ResourceManager.GetString("LOCSettingsAppSettingsHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication.
        /// </summary>
        internal static string LOCSettingsAuthentication {
            get {
                return ResourceManager.GetString("LOCSettingsAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph Auto Panning.
        /// </summary>
        internal static string LOCSettingsAutoPanning {
            get {
                return ResourceManager.GetString("LOCSettingsAutoPanning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph Panning Timespan.
        /// </summary>
        internal static string LOCSettingsAutoPanningTimespan {
            get {
                return ResourceManager.GetString("LOCSettingsAutoPanningTimespan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Broker Address.
        /// </summary>
        internal static string LOCSettingsBrokerAddress {
            get {
                return ResourceManager.GetString("LOCSettingsBrokerAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server CA File (*.cer).
        /// </summary>
        internal static string LOCSettingsCaCertificate {
            get {
                return ResourceManager.GetString("LOCSettingsCaCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client ID.
        /// </summary>
        internal static string LOCSettingsClientId {
            get {
                return ResourceManager.GetString("LOCSettingsClientId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Net. Timeout (s).
        /// </summary>
        internal static string LOCSettingsCommunicationTimeout {
            get {
                return ResourceManager.GetString("LOCSettingsCommunicationTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main Connection Details.
        /// </summary>
        internal static string LOCSettingsConnectionDetailsHeading {
            get {
                return ResourceManager.GetString("LOCSettingsConnectionDetailsHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updated Connection Details.
        /// </summary>
        internal static string LOCSettingsConnectionDetailsUpdated {
            get {
                return ResourceManager.GetString("LOCSettingsConnectionDetailsUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy To Clipboard.
        /// </summary>
        internal static string LOCSettingsCopyToClipboard {
            get {
                return ResourceManager.GetString("LOCSettingsCopyToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direct Connection With Data Page.
        /// </summary>
        internal static string LOCSettingsDataPageAsDefault {
            get {
                return ResourceManager.GetString("LOCSettingsDataPageAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Page.
        /// </summary>
        internal static string LOCSettingsDataPageSettings {
            get {
                return ResourceManager.GetString("LOCSettingsDataPageSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decimal Precision.
        /// </summary>
        internal static string LOCSettingsDecimalPrecision {
            get {
                return ResourceManager.GetString("LOCSettingsDecimalPrecision", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device.
        /// </summary>
        internal static string LOCSettingsDeviceHeading {
            get {
                return ResourceManager.GetString("LOCSettingsDeviceHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device ID.
        /// </summary>
        internal static string LOCSettingsDeviceIdHeading {
            get {
                return ResourceManager.GetString("LOCSettingsDeviceIdHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device Info (Development).
        /// </summary>
        internal static string LOCSettingsDeviceInfoButton {
            get {
                return ResourceManager.GetString("LOCSettingsDeviceInfoButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Booleans As Switch (If Data Page Is Default).
        /// </summary>
        internal static string LOCSettingsDisplayBooleansAsSwitch {
            get {
                return ResourceManager.GetString("LOCSettingsDisplayBooleansAsSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide Lock/Unlock In Read Only Properties.
        /// </summary>
        internal static string LOCSettingsHideReadOnlyIcons {
            get {
                return ResourceManager.GetString("LOCSettingsHideReadOnlyIcons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Fallback Connection (Not Yet Implemented).
        /// </summary>
        internal static string LOCSettingsEnableFallback {
            get {
                return ResourceManager.GetString("LOCSettingsEnableFallback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default Message Service (MQTT)?.
        /// </summary>
        internal static string LOCSettingsEnableMessageFilter {
            get {
                return ResourceManager.GetString("LOCSettingsEnableMessageFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable Application QR Code Scanner.
        /// </summary>
        internal static string LOCSettingsEnableQrCodeButton {
            get {
                return ResourceManager.GetString("LOCSettingsEnableQrCodeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Encryption.
        /// </summary>
        internal static string LOCSettingsEncryption {
            get {
                return ResourceManager.GetString("LOCSettingsEncryption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Entered value is not a valid decimal number.
        /// </summary>
        internal static string LOCSettingsErrorNotValidDecimal {
            get {
                return ResourceManager.GetString("LOCSettingsErrorNotValidDecimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fallback Connection.
        /// </summary>
        internal static string LOCSettingsFallbackConnection {
            get {
                return ResourceManager.GetString("LOCSettingsFallbackConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fallback Details (Not Yet Implemented).
        /// </summary>
        internal static string LOCSettingsFallbackHeading {
            get {
                return ResourceManager.GetString("LOCSettingsFallbackHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint access denied due to security policy.
        /// </summary>
        internal static string LOCSettingsFingerprintDeniedMessage {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintDeniedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access denied!.
        /// </summary>
        internal static string LOCSettingsFingerprintDeniedTitle {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintDeniedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Something went wrong. No fingerprint or faceid setup on this device?.
        /// </summary>
        internal static string LOCSettingsFingerprintRequestFailure {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintRequestFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use your fingerprint to verify your identity and unlock the app..
        /// </summary>
        internal static string LOCSettingsFingerprintRequestMessage {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintRequestMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your fingerprint matches!.
        /// </summary>
        internal static string LOCSettingsFingerprintRequestSuccess {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintRequestSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock Application?.
        /// </summary>
        internal static string LOCSettingsFingerprintRequestTitle {
            get {
                return ResourceManager.GetString("LOCSettingsFingerprintRequestTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Panning timespan must be between 5 and 60 minutes!.
        /// </summary>
        internal static string LOCSettingsGraphPanningTimespanInvalid {
            get {
                return ResourceManager.GetString("LOCSettingsGraphPanningTimespanInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Device/Fallback Details When Overview Input Is Pristine.
        /// </summary>
        internal static string LOCSettingsHintDetailsHidden {
            get {
                return ResourceManager.GetString("LOCSettingsHintDetailsHidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        internal static string LOCSettingsInfoSheetHeading {
            get {
                return ResourceManager.GetString("LOCSettingsInfoSheetHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        internal static string LOCSettingsInfoToolbarText {
            get {
                return ResourceManager.GetString("LOCSettingsInfoToolbarText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep Screen On.
        /// </summary>
        internal static string LOCSettingsKeepScreenOn {
            get {
                return ResourceManager.GetString("LOCSettingsKeepScreenOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Legal Notice.
        /// </summary>
        internal static string LOCSettingsLegalNotice {
            get {
                return ResourceManager.GetString("LOCSettingsLegalNotice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph.
        /// </summary>
        internal static string LOCSettingsLiveGraph {
            get {
                return ResourceManager.GetString("LOCSettingsLiveGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Import Failed. Please Try Again.
        /// </summary>
        internal static string LOCSettingsLoadingCertificateFailed {
            get {
                return ResourceManager.GetString("LOCSettingsLoadingCertificateFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock Application.
        /// </summary>
        internal static string LOCSettingsLockApplication {
            get {
                return ResourceManager.GetString("LOCSettingsLockApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        internal static string LOCSettingsMainConnection {
            get {
                return ResourceManager.GetString("LOCSettingsMainConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string LOCSettingsPassword {
            get {
                return ResourceManager.GetString("LOCSettingsPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Client Certificate (*.pfx).
        /// </summary>
        internal static string LOCSettingsPfxCertificate {
            get {
                return ResourceManager.GetString("LOCSettingsPfxCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pfx Password.
        /// </summary>
        internal static string LOCSettingsPfxPassword {
            get {
                return ResourceManager.GetString("LOCSettingsPfxPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string LOCSettingsPort {
            get {
                return ResourceManager.GetString("LOCSettingsPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Privacy.
        /// </summary>
        internal static string LOCSettingsPrivacyNotice {
            get {
                return ResourceManager.GetString("LOCSettingsPrivacyNotice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QR Code Scanned is not in the right format.
        /// </summary>
        internal static string LOCSettingsQrCodeInWrongFormat {
            get {
                return ResourceManager.GetString("LOCSettingsQrCodeInWrongFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Place a QR code inside the viewfinder rectangle to scan it.
        /// </summary>
        internal static string LOCSettingsQrCodeScannerDefaultText {
            get {
                return ResourceManager.GetString("LOCSettingsQrCodeScannerDefaultText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan QR Code.
        /// </summary>
        internal static string LOCSettingsQrCodeScannerTitle {
            get {
                return ResourceManager.GetString("LOCSettingsQrCodeScannerTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recently Used Connections.
        /// </summary>
        internal static string LOCSettingsRecentConnections {
            get {
                return ResourceManager.GetString("LOCSettingsRecentConnections", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Connection Details.
        /// </summary>
        internal static string LOCSettingsResetConnectionDetails {
            get {
                return ResourceManager.GetString("LOCSettingsResetConnectionDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan QR Code.
        /// </summary>
        internal static string LOCSettingsScanQrCode {
            get {
                return ResourceManager.GetString("LOCSettingsScanQrCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to App is locked.
        /// </summary>
        internal static string LOCSettingsSecurityLocked {
            get {
                return ResourceManager.GetString("LOCSettingsSecurityLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to App is unlocked.
        /// </summary>
        internal static string LOCSettingsSecurityUnlocked {
            get {
                return ResourceManager.GetString("LOCSettingsSecurityUnlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smooth Graph Line.
        /// </summary>
        internal static string LOCSettingsSmoothLine {
            get {
                return ResourceManager.GetString("LOCSettingsSmoothLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        internal static string LOCSettingsTabHeading {
            get {
                return ResourceManager.GetString("LOCSettingsTabHeading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Third Party Notice.
        /// </summary>
        internal static string LOCSettingsThirdPartyNotice {
            get {
                return ResourceManager.GetString("LOCSettingsThirdPartyNotice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Source.
        /// </summary>
        internal static string LOCSettingsThirdPartyNoticeHtmlTitle {
            get {
                return ResourceManager.GetString("LOCSettingsThirdPartyNoticeHtmlTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle Booleans By Click (faster).
        /// </summary>
        internal static string LOCSettingsToggleBooleans {
            get {
                return ResourceManager.GetString("LOCSettingsToggleBooleans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Topic.
        /// </summary>
        internal static string LOCSettingsTopic {
            get {
                return ResourceManager.GetString("LOCSettingsTopic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Username.
        /// </summary>
        internal static string LOCSettingsUsername {
            get {
                return ResourceManager.GetString("LOCSettingsUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show.
        /// </summary>
        internal static string LOCShowButton {
            get {
                return ResourceManager.GetString("LOCShowButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adding device failed. Use the correct type reference/class identifier (symbol)..
        /// </summary>
        internal static string LOCTcListAddDeviceFailed {
            get {
                return ResourceManager.GetString("LOCTcListAddDeviceFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error. Make sure Client ID, Broker Address, (username,) (encryption settings,) and TC3 Topic are valid..
        /// </summary>
        internal static string LOCTcListConnectionDetailsMissing {
            get {
                return ResourceManager.GetString("LOCTcListConnectionDetailsMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to PLC failed. Check settings and network..
        /// </summary>
        internal static string LOCTcListConnectionFailed {
            get {
                return ResourceManager.GetString("LOCTcListConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to PLC successful!.
        /// </summary>
        internal static string LOCTcListConnectionSuccess {
            get {
                return ResourceManager.GetString("LOCTcListConnectionSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corrupt data in device description found, description will be deleted.
        /// </summary>
        internal static string LOCTcListCorruptDeviceDesc {
            get {
                return ResourceManager.GetString("LOCTcListCorruptDeviceDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corrupt data in cached messages found, device unread alarm will be reset..
        /// </summary>
        internal static string LOCTcListCorruptUnreadAlarms {
            get {
                return ResourceManager.GetString("LOCTcListCorruptUnreadAlarms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setting Cycletime failed..
        /// </summary>
        internal static string LOCTcListCycletimeError {
            get {
                return ResourceManager.GetString("LOCTcListCycletimeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accessing settings is not possible due to missing permissions. Provide the required permissions..
        /// </summary>
        internal static string LOCTcListNavigatingFailedPermissions {
            get {
                return ResourceManager.GetString("LOCTcListNavigatingFailedPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to PLC failed during scheduling. Is the selected TC3 Task ID cyclic?.
        /// </summary>
        internal static string LOCTcListCyclicConnectionFailed {
            get {
                return ResourceManager.GetString("LOCTcListCyclicConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deleting device failed.
        /// </summary>
        internal static string LOCTcListDeleteDeviceFailed {
            get {
                return ResourceManager.GetString("LOCTcListDeleteDeviceFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete {0}, {1} at {2}?.
        /// </summary>
        internal static string LOCTcListDeleteDeviceText {
            get {
                return ResourceManager.GetString("LOCTcListDeleteDeviceText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT Authorization Error. Check username and password..
        /// </summary>
        internal static string LOCTcListMqttAuthorizationError {
            get {
                return ResourceManager.GetString("LOCTcListMqttAuthorizationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT communication error. Check broker address..
        /// </summary>
        internal static string LOCTcListMqttCommunicationError {
            get {
                return ResourceManager.GetString("LOCTcListMqttCommunicationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT configuration error. Check connection settings e.g. username..
        /// </summary>
        internal static string LOCTcListMqttConfigurationError {
            get {
                return ResourceManager.GetString("LOCTcListMqttConfigurationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT protocol error. Check broker configuration and Client ID..
        /// </summary>
        internal static string LOCTcListMqttProtocolError {
            get {
                return ResourceManager.GetString("LOCTcListMqttProtocolError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT timeout error. Check broker address and network..
        /// </summary>
        internal static string LOCTcListMqttTimeoutError {
            get {
                return ResourceManager.GetString("LOCTcListMqttTimeoutError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT certificate error. Check certificate(s) and password..
        /// </summary>
        internal static string LOCTcListMqttTlsCertificateError {
            get {
                return ResourceManager.GetString("LOCTcListMqttTlsCertificateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MQTT error: unexpected disconnect. Check network and broker address..
        /// </summary>
        internal static string LOCTcListMqttUnexpectedDisconnectError {
            get {
                return ResourceManager.GetString("LOCTcListMqttUnexpectedDisconnectError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IoT Communicator Notification.
        /// </summary>
        internal static string LOCTcListNotificationTitle {
            get {
                return ResourceManager.GetString("LOCTcListNotificationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not open data page for the selected device..
        /// </summary>
        internal static string LOCTcListOpeningDatapageFailed {
            get {
                return ResourceManager.GetString("LOCTcListOpeningDatapageFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not open graph for the selected device..
        /// </summary>
        internal static string LOCTcListOpeningGraphFailed {
            get {
                return ResourceManager.GetString("LOCTcListOpeningGraphFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Private connection.
        /// </summary>
        internal static string LOCTcListPrivateConnection {
            get {
                return ResourceManager.GetString("LOCTcListPrivateConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reconnect Cyclic Devices.
        /// </summary>
        internal static string LOCTcListReconnect {
            get {
                return ResourceManager.GetString("LOCTcListReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection settings changed, resubscribing and refreshing to topics. If reconnecting fails for a device, delete the device and create a new one..
        /// </summary>
        internal static string LOCTcListSettingsChanged {
            get {
                return ResourceManager.GetString("LOCTcListSettingsChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status not available..
        /// </summary>
        internal static string LOCTcListStatusNotAvailable {
            get {
                return ResourceManager.GetString("LOCTcListStatusNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyclic Devices.
        /// </summary>
        internal static string LOCTcListTitle {
            get {
                return ResourceManager.GetString("LOCTcListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh Page.
        /// </summary>
        internal static string LOCTcListToolbarRefresh {
            get {
                return ResourceManager.GetString("LOCTcListToolbarRefresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Updating Remote Notification Settings Failed.
        /// </summary>
        internal static string LOCTcListUpdatePushSettingsFailed {
            get {
                return ResourceManager.GetString("LOCTcListUpdatePushSettingsFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Try Again.
        /// </summary>
        internal static string LOCTryAgainButton {
            get {
                return ResourceManager.GetString("LOCTryAgainButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel setup?.
        /// </summary>
        internal static string LOCWelcomeCancelText {
            get {
                return ResourceManager.GetString("LOCWelcomeCancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Welcome.
        /// </summary>
        internal static string LOCWelcomeTitle {
            get {
                return ResourceManager.GetString("LOCWelcomeTitle", resourceCulture);
            }
        }
    }
}
