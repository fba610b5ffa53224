/*
 * Keeps the message list for one device up to date from MQTT events and lets the user filter,
 * acknowledge and delete messages. Added and deleted messages arrive on the service's thread and
 * are batched into two locked buffers. Each new event restarts a timer, and when it fires the
 * batch is merged on the main thread. PageAppearing and the ConnectionOpened handler attach the
 * message handlers and subscribe; ConnectionClosed and PageDisappearing detach them. Deletes and
 * acknowledgements are only sent to the service, and the list changes only when the matching event
 * comes back.
 */
using CommunityToolkit.Mvvm.Input;
using System.Collections.Specialized;
using TcIoTCommunicator.Helpers;
using TcIoTCommunicator.Resources.Localization;

namespace TcIoTCommunicator
{
    public partial class MessagesViewModel : MvvmHelpers.BaseViewModel
    {
        /// <summary>
        /// Shared by every handler and command below; all subscribing, deleting and acknowledging
        /// goes through it, and its events are the only source of list changes.
        /// </summary>
        readonly MqttService mqttService;

        /// <summary>
        /// Bottom margin 100 on iOS at major version 26 or later, else zero; paired with
        /// ContentPadding's -100 so the two offsets cancel out.
        /// </summary>
        public Thickness ContentMargin
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                    return new Thickness(0, 0, 0, 100);
                else
                    return new Thickness(0);
            }
        }

        public Thickness ContentPadding
        {
            get
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major >= 26)
                    return new Thickness(0, 0, 0, -100);
                else
                    return new Thickness(0);
            }
        }

        /// <summary>
        /// Filled by the merge step; the add and delete handlers read it from the MQTT thread, so
        /// it is read there under the buffer locks.
        /// </summary>
        ObservableRangeCollectionEx<MessageModel> listMessages = new ObservableRangeCollectionEx<MessageModel>();
        public ObservableRangeCollectionEx<MessageModel> ListMessages
        {                                        
            get { return listMessages; }
        
            // Replacing the collection raises both notifications because views bound to
            // FilteredMessages also depend on it; in-place changes must raise FilteredMessages
            // themselves.
            private set
            {
                if (listMessages == null)
                    return;

                listMessages = value;

                OnPropertyChanged(nameof(ListMessages));
                OnPropertyChanged(nameof(FilteredMessages));
            }
        }

        /// <summary>
        /// Recomputed on every read, so each checkbox setter raises this property to make bound
        /// views read it again.
        /// </summary>
        public List<MessageModel> FilteredMessages
        {
            get
            {
                // With every type checked the copy skips the per-message test.
                if (DefaultChecked && InfoChecked && WarningChecked && ErrorChecked && CriticalChecked)
                    return ListMessages.ToList();
                
                string[] definedTypes = new string[] { "Default", "Info", "Warning", "Error", "Critical" };

                // A message is kept if its type is checked, and messages whose Type is not one of
                // the five names always stay. Example: with only Error unchecked, "Error" messages
                // are hidden while "Warning" and an unlisted type such as "Debug" remain.
                return ListMessages.Where(x =>
                                           (DefaultChecked && x.Type == definedTypes[0]) ||
                                           (InfoChecked && x.Type == definedTypes[1]) ||
                                           (WarningChecked && x.Type == definedTypes[2]) ||
                                           (ErrorChecked && x.Type == definedTypes[3]) ||
                                           (CriticalChecked && x.Type == definedTypes[4]) ||
                                           !definedTypes.Contains(x.Type)).ToList();
            }
        }

        string _badgeCount = "";

        DeviceModel Device { get; set; }

        /// <summary>
        /// unreadMessages is only passed to BadgeCount, so "0" shows as no badge.
        /// </summary>
        public MessagesViewModel(MqttService mqttService, DeviceModel device, string unreadMessages)
        {
            BadgeCount = unreadMessages;
            this.mqttService = mqttService;

            IsDisconnected = !mqttService.IsConnected;

            Device = device;

            // Goes through the setter, so the empty list and FilteredMessages are both announced
            // to bindings.
            ListMessages = new ObservableRangeCollectionEx<MessageModel>();

            if (DeviceInfo.Platform == DevicePlatform.iOS)
                Icon = "ic_announcement.png";
        }

        public string BadgeCount
        {
            get { return _badgeCount; }

            set
            {
                // A count of "0" is stored as empty so no badge shows; any other text is kept as
                // given.
                _badgeCount = value.Equals("0") ? string.Empty : value;
                OnPropertyChanged("BadgeCount");
            }
        }

        public Color BadgeColor
        {
            get
            {
                // Blue only on Android; null everywhere else.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    return Colors.Blue;

                return null;
            }
        }

        public bool ShowMessageFilter
        {
            // Read from Settings on each get and never raised, so a change shows only when the
            // binding reads it again.
            get { return Settings.EnableMessageFilter; }
        }

        bool hasMessages;

        public bool HasMessages
        {
            get { return hasMessages; }

            // NotHasMessages is derived from the same field, so it is raised here too.
            set
            {
                hasMessages = value;
                OnPropertyChanged(nameof(HasMessages));
                OnPropertyChanged(nameof(NotHasMessages));
            }
        }

        public bool NotHasMessages
        {
            get { return !hasMessages; }
        }


        bool isDisconnected;

        public bool IsDisconnected
        {
            get { return isDisconnected; }

            // Sets IsConnected to the opposite and raises Opacity, so the three bindings never
            // disagree.
            set
            {
                isDisconnected = value;
                IsConnected = !value;
                OnPropertyChanged(nameof(IsDisconnected));
                OnPropertyChanged(nameof(Opacity));
            }
        }

        bool isConnected;

        public bool IsConnected
        {
            get { return isConnected; }

            set
            {
                isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
                
            }
        }

        public double Opacity
        {
            get
            {
                // Views bound here are dimmed to 0.3 while disconnected.
                return IsDisconnected ? 0.3 : 1;
            }
        }

        /// <summary>
        /// One pending timer per buffer; each event cancels the old one and starts a new one, so a
        /// burst is handled in one pass after it stops.
        /// </summary>
        TcIoTCommunicator.Helpers.Timer _timerAdded;
        TcIoTCommunicator.Helpers.Timer _timerDeleted;

        bool defaultChecked = true;
        public bool DefaultChecked
        {
            get { return defaultChecked; }
            set
            {
                // Only a real change notifies, so setting the same value does not rebuild the
                // filtered list.
                if (defaultChecked != value)
                {
                    defaultChecked = value;
                    OnPropertyChanged(nameof(DefaultChecked));
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }
        /// <summary>
        /// The toolkit generates a ToggleDefaultCheckedCommand from this method for the view to
        /// bind; the other four toggles work the same way.
        /// </summary>
        [RelayCommand]
        public void ToggleDefaultChecked()
        {
            DefaultChecked = !DefaultChecked;
        }

        bool infoChecked = true;

        public bool InfoChecked
        {
            get { return infoChecked; }
            set
            {
                if (infoChecked != value)
                {
                    infoChecked = value;
                    OnPropertyChanged(nameof(InfoChecked));
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }
        [RelayCommand]
        public void ToggleInfoChecked()
        {
            InfoChecked = !InfoChecked;
        }

        bool warningChecked = true;
        public bool WarningChecked
        {
            get { return warningChecked; }
            set
            {
                if (warningChecked != value)
                {
                    warningChecked = value;
                    OnPropertyChanged(nameof(WarningChecked));
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }
        [RelayCommand]
        public void ToggleWarningChecked()
        {
            WarningChecked = !WarningChecked;
        }

        bool errorChecked = true;
        public bool ErrorChecked
        {
            get { return errorChecked; }
            set
            {
                if (errorChecked != value)
                {
                    errorChecked = value;
                    OnPropertyChanged(nameof(ErrorChecked));
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }
        [RelayCommand]
        public void ToggleErrorChecked()
        {
            ErrorChecked = !ErrorChecked;
        }

        bool criticalChecked = true;

        public bool CriticalChecked
        {
            get { return criticalChecked; }
            set
            {
                if (criticalChecked != value)
                {
                    criticalChecked = value;
                    OnPropertyChanged(nameof(CriticalChecked));
                    OnPropertyChanged(nameof(FilteredMessages));
                }
            }
        }
        [RelayCommand]
        public void ToggleCriticalChecked()
        {
            CriticalChecked = !CriticalChecked;
        }

        /// <summary>
        /// Holds added messages until the merge timer fires, and also serves as the lock both sides
        /// use.
        /// </summary>
        readonly List<MessageModel> receivedTcAlarms = new List<MessageModel>();
        /// <summary>
        /// Runs on the service's thread. A message whose Guid is already known is an update. If its
        /// text or timestamp changed, the old entry is dropped and the new one buffered. Otherwise
        /// only Acknowledgement, or else Sent, is copied onto the existing object, and no merge is
        /// scheduled.
        /// </summary>
        private void MqttService_MessageAdded(object sender, MessageModel e)
        {
            try
            {
                MessageModel alarm;
                // The lookups and the buffering run under the buffer's lock, which the merge also
                // holds, so a message arriving on the MQTT thread is neither lost nor doubled.
                lock (receivedTcAlarms)
                {
                    if ((alarm = ListMessages.FirstOrDefault(x => x.Guid.Equals(e.Guid))) != null)
                    {
                        if (alarm.Message != e.Message || alarm.Timestamp != e.Timestamp)
                        {
                            // Removing from the bound collection must happen on the main thread,
                            // so it is queued; the method then goes on to buffer e as a new
                            // message.
                            MainThread.BeginInvokeOnMainThread(() => { ListMessages.Remove(alarm); });
                        }
                        else
                        {
                            // Only one field is copied per event: if both Acknowledgement and Sent
                            // differ, Sent stays old until a later event.
                            if (alarm.Acknowledgement != e.Acknowledgement)
                                alarm.Acknowledgement = e.Acknowledgement;
                            else
                            {
                                if (alarm.Sent != e.Sent)
                                {
                                    alarm.Sent = e.Sent;
                                }
                            }

                            return;
                        }
                    }

                    // The same check against messages buffered but not yet merged, so a quick
                    // repeat does not buffer the same Guid twice.
                    if ((alarm = receivedTcAlarms.FirstOrDefault(x => x.Guid.Equals(e.Guid))) != null)
                    {
                        if (alarm.Message != e.Message || alarm.Timestamp != e.Timestamp)
                        {
                            // The stale buffered copy is dropped and the new one added below.
                            receivedTcAlarms.Remove(alarm);
                        }
                        else
                        {
                            if (alarm.Acknowledgement != e.Acknowledgement)
                                alarm.Acknowledgement = e.Acknowledgement;
                            else
                            {
                                if (alarm.Sent != e.Sent)
                                {
                                    alarm.Sent = e.Sent;
                                }
                            }

                            return;
                        }                    
                    }

                    receivedTcAlarms.Add(e);
                }

                _timerAdded?.Cancel();
                // The merge runs from the timer rather than once per message, so a burst of
                // messages rebuilds the list a single time.
                _timerAdded = new TcIoTCommunicator.Helpers.Timer((obj) => { TimerAddedElapsed(obj); }, null, 500);

                // Shows the busy state until the merge clears it.
                MainThread.BeginInvokeOnMainThread(() => { IsBusy = true; });
            }
            catch (Exception ex) 
            { 

            }
        }

        /// <summary>
        /// Merges the buffer into the list on the main thread. Old and new messages are joined and
        /// sorted newest first into a fresh collection assigned through the setter. Example: the
        /// list holds timestamps 5 and 1 and the buffer holds 3, so the new order is 5, 3, 1.
        /// </summary>
        private async void TimerAddedElapsed(object state)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                lock (receivedTcAlarms)
                {
                    var concat = ListMessages.ToList();
                    concat.AddRange(receivedTcAlarms);

                    var addMessages = new ObservableRangeCollectionEx<MessageModel>();
                    var ordered = concat.OrderByDescending(x => x.Timestamp);

                    foreach (MessageModel alarm in ordered)
                        addMessages.Add(alarm);

                    ListMessages = addMessages;

                    // Cleared inside the same lock so a message added while the merge ran is not
                    // lost or merged twice.
                    receivedTcAlarms.Clear();
                }

                IsBusy = false;
                // Set to true without checking the count, because a merge only follows at least
                // one buffered message.
                HasMessages = true;
            });            

            try
            {
                // Runs after the merge, off the main thread; messages now shown are cleared as
                // unread on the service for this device.
                await mqttService.DeleteUnreadMessageFromMachine(Device.Name, Device.StreamName);
            }
            catch (Exception ex) { }
        }

        readonly List<MessageModel> deletedAlarms = new List<MessageModel>();
        /// <summary>
        /// Deletions are matched by Guid. A message still waiting in the add buffer is dropped from
        /// it; any other id that is not in ListMessages is ignored.
        /// </summary>
        private void MqttService_MessageDeleted(object sender, string e)
        {
            try
            {
                // Dropped from the buffer first so a message added and deleted within one burst
                // never appears.
                lock (receivedTcAlarms)
                    receivedTcAlarms.RemoveAll(x => x.Guid.Equals(e));

                // The lookup and the batch run under the batch's lock, which the removal also
                // holds, so a deletion arriving on the MQTT thread is not lost.
                lock (deletedAlarms)
                {
                    MessageModel message = ListMessages.FirstOrDefault(x => x.Guid.Equals(e));
                    // An unknown Guid returns before the timer is restarted, so it does not start
                    // a removal pass.
                    if (message == null)
                        return;
                
                    deletedAlarms.Add(message);
                }

                _timerDeleted?.Cancel();
                // A longer delay than the add timer; each deletion restarts it, so a run of
                // deletions from DeleteAll is applied in one pass.
                _timerDeleted = new TcIoTCommunicator.Helpers.Timer((obj) => { TimerDeletedElapsed(obj); }, null, 1000);

                MainThread.BeginInvokeOnMainThread(() => { IsBusy = true; });
            }
            catch (Exception ex) 
            { 
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorDeleting, Colors.Red, Colors.White);
            }
        }

        /// <summary>
        /// Applies the queued deletions on the main thread in one batch.
        /// </summary>
        private void TimerDeletedElapsed(object state)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                lock (deletedAlarms)
                {
                    // The collection object stays the same, so its setter never runs; a single
                    // Reset event refreshes views bound to ListMessages, and FilteredMessages is
                    // raised by hand below.
                    ListMessages.RemoveRange(deletedAlarms, NotifyCollectionChangedAction.Reset);
                    OnPropertyChanged(nameof(FilteredMessages));
                    deletedAlarms.Clear();
                }


                IsBusy = false;
                // Unlike after a merge, the count is checked because the last message may have
                // gone.
                HasMessages = ListMessages.Count > 0;
            });
        }

        /// <summary>
        /// The getter always returns null, so the list never keeps a selection and tapping the same
        /// message again sets it again.
        /// </summary>
        public MessageModel SelectedItem
        {
            get { return null; }
            set
            {
                if (value == null)
                    return;

                OnPropertyChanged(nameof(SelectedItem));

                // "None" marks a message nobody has acknowledged; an acknowledged one gets a plain
                // alert naming who acknowledged it.
                if (value.Acknowledgement != "None")
                {
                    NavigationService.GetInstance().ShowAlert(value.LocaleTimestampString, $"({LocalizationV2.LOCMessagesAcknowledgedBy} {value.Acknowledgement}){Environment.NewLine}{Environment.NewLine}{value.Message}", LocalizationV2.LOCOkButton);
                }
                else
                {
                    // Queued on the main thread because the alert awaits the user's choice, and
                    // the setter cannot wait for it.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var ack = await NavigationService.GetInstance().ShowAlert(value.LocaleTimestampString, value.Message,
                                                                                  LocalizationV2.LOCMessagesAcknowledgeButton,
                                                                                  LocalizationV2.LOCCancelButton);

                        // Only the acknowledge button leads to AcknowledgeMessage; cancel does
                        // nothing.
                        if (ack)
                            await AcknowledgeMessage(value);
                    });
                }
            }
        }

        [RelayCommand]
        public async Task PageAppearing()
        {
            // The connection handlers are attached on every appearance and detached in
            // PageDisappearing. The connection may have closed or opened while the page was
            // hidden, so its state is taken from it here.
            mqttService.ConnectionOpened += MqttService_ConnectionOpened;
            mqttService.ConnectionClosed += MqttService_ConnectionClosed;
            IsDisconnected = !mqttService.IsConnected;
            // The page stays busy while there is no connection; MqttService_ConnectionOpened
            // clears it.
            IsBusy = IsDisconnected;

            // The message handlers are attached and the subscription made only when a connection
            // exists at this point. Otherwise ConnectionOpened does both when the connection comes
            // up.
            if (mqttService.IsConnected)
            {
                mqttService.MessageAdded += MqttService_MessageAdded;
                mqttService.MessageDeleted += MqttService_MessageDeleted;

                try
                {
                    await mqttService.SubscribeToMessages(Device.Name, Device.StreamName);
                    // Clears the unread messages once the page is showing them.
                    await mqttService.DeleteUnreadMessageFromMachine(Device.Name, Device.StreamName);
                }
                catch 
                { 
                    // A failure in either call shows the same toast, and the handlers stay
                    // attached.
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorSubscribing, Colors.Red, Colors.White);
                }
            }
        }

        [RelayCommand]
        public async Task PageDisappearing()
        {            
            try
            {
                // A failure is ignored so the handlers below are always detached.
                await mqttService.UnsubscribeFromAlarms(Device.Name, Device.StreamName);
            }
            catch (Exception ex) { }

            // The connection handlers are attached again by PageAppearing.
            mqttService.MessageAdded -= MqttService_MessageAdded;
            mqttService.MessageDeleted -= MqttService_MessageDeleted;
            mqttService.ConnectionOpened -= MqttService_ConnectionOpened;
            mqttService.ConnectionClosed -= MqttService_ConnectionClosed;
        }

        /// <summary>
        /// Detaches only the message handlers; the connection handlers stay so ConnectionOpened can
        /// attach them again and resubscribe.
        /// </summary>
        void MqttService_ConnectionClosed(object sender, EventArgs e)
        {
            IsDisconnected = true;
            IsBusy = true;            
            mqttService.MessageAdded -= MqttService_MessageAdded;
            mqttService.MessageDeleted -= MqttService_MessageDeleted;
        }

        /// <summary>
        /// Resubscribes on every open, so messages resume after a reconnect without the page
        /// reappearing.
        /// </summary>
        async void MqttService_ConnectionOpened(object sender, EventArgs e)
        {
            IsDisconnected = false;
            IsBusy = false;
            
            // A reconnect after a close the app made itself (entering the background) comes with
            // no ConnectionClosed, so the handlers are detached first to stay attached once.
            mqttService.MessageAdded -= MqttService_MessageAdded;
            mqttService.MessageDeleted -= MqttService_MessageDeleted;
            mqttService.MessageAdded += MqttService_MessageAdded;
            mqttService.MessageDeleted += MqttService_MessageDeleted;
                                                   
            try
            {
                await mqttService.SubscribeToMessages(Device.Name, Device.StreamName);
            }
            catch (Exception ex)
            {
                // The handlers stay attached even when the subscription fails.
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorSubscribing, Colors.Red, Colors.White);
            }
        }
        #region Interaction with Alarms

        /// <summary>
        /// Asks for confirmation and sends the delete request. The message stays in the list until
        /// MessageDeleted reports its Guid.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMessage(MessageModel message)
        {
            // The confirmation dialog has to run on the main thread.
            await MainThread.InvokeOnMainThreadAsync( async () =>
            {
                var deleteAlarm = await NavigationService.GetInstance().ShowAlert(LocalizationV2.LOCDeleteTitle, LocalizationV2.LOCMessagesDeleteMessage, LocalizationV2.LOCOkButton, LocalizationV2.LOCCancelButton);
                if (deleteAlarm)
                {
                    try
                    {
                        await mqttService.DeleteMessage(Device.Name, Device.StreamName, message.Guid);
                    }
                    catch (Exception ex)
                    {
                        NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorDeleting, Colors.Red, Colors.White);
                    }
                }
            });
        }

        [RelayCommand]
        public async Task DeleteAll()
        {
            if (ListMessages.Count > 0)
            {
                // A snapshot, because ListMessages changes as deletion events come back during the
                // loop.
                List<MessageModel> deleteThese = new List<MessageModel>(ListMessages);

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // The prompt is formatted with the snapshot count, so it names the number of
                    // messages actually sent for deletion.
                    var deleteAll = await NavigationService.GetInstance().ShowAlert(LocalizationV2.LOCDeleteAllTitle,
                                                                                    string.Format(LocalizationV2.LOCMessagesDeleteAllMessages, deleteThese.Count), 
                                                                                    LocalizationV2.LOCOkButton, 
                                                                                    LocalizationV2.LOCCancelButton);
                    if (deleteAll)
                    {
                        int deleteCounter = 0;
                        foreach (MessageModel alarm in deleteThese)
                        {
                            // Pauses before every tenth request, counting from the first. Example:
                            // 25 messages pause before the 1st, 11th and 21st, so three pauses.
                            if (deleteCounter % 10 == 0)
                            { 
                                await Task.Delay(50);
                            }

                            try
                            {
                                await mqttService.DeleteMessage(Device.Name, Device.StreamName, alarm.Guid);
                            }
                            catch (Exception ex)
                            {
                                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorDeleting, Colors.Red, Colors.White);
                                // The first failure stops the loop, so one toast is shown and the
                                // remaining messages are not tried.
                                break;
                            }

                            deleteCounter++;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Builds the action sheet: acknowledge is offered only for unacknowledged messages, and
        /// delete always.
        /// </summary>
        [RelayCommand]
        public async Task OpenMessageMenu(MessageModel message)
        {
            List<string> options = new List<string>();
            if (message.Acknowledgement == "None")
            {
                options.Add(LocalizationV2.LOCMessagesAcknowledgeButton);
            }

            options.Add(LocalizationV2.LOCDeleteTitle);

            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                string res = await NavigationService.GetInstance().ShowActionSheet(null, options, LocalizationV2.LOCCancelButton);

                // The choice is matched by its localized label; cancel or a dismissed sheet
                // matches neither branch and nothing happens.
                if (res == LocalizationV2.LOCMessagesAcknowledgeButton)
                {
                    await AcknowledgeMessage(message);
                }
                else
                if (res == LocalizationV2.LOCDeleteTitle)
                {
                    // Still shows DeleteMessage's own confirmation, so deleting from the menu
                    // needs a second tap.
                    await DeleteMessage(message);
                }
            });
        }

        /// <summary>
        /// Messages already acknowledged are skipped.
        /// </summary>
        [RelayCommand]
        public async Task AcknowledgeMessage(MessageModel message)
        {
            if (message.Acknowledgement == "None")
            {
                // A new object is sent and the shown message is not changed here. Its
                // Acknowledgement is updated when the service sends the message back with the same
                // Guid, text and timestamp, through MqttService_MessageAdded.
                var ack = new MessageModel(message.Timestamp, message.Message, message.Guid)
                {
                    Acknowledgement = string.IsNullOrWhiteSpace(Settings.BrokerUserName) ? "Anonymous" : Settings.BrokerUserName,
                    Type = message.Type,
                    Sent = message.Sent
                };

                try
                {
                    await mqttService.SendAcknowledgeMessage(ack, Device);
                }
                catch (Exception ex)
                {
                    NavigationService.GetInstance().ShowToast(LocalizationV2.LOCMessagesErrorAcknowledging, Colors.Red, Colors.White);
                }
            }
        }
        #endregion
    }
}
