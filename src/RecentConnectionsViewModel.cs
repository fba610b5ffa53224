/*
 * Backs a page of recent connections by loading the saved connections from Settings into an
 * observable list that the page can bind to, while relay commands let the user pick, rename,
 * favorite, delete or clear them. Each edit reads Settings.RecentConnections, changes the matching
 * entry and assigns the list back to the setting. Deletions then rebuild the displayed list on the
 * main thread through UpdateList. PageClosing writes back any names or favorite flags that still
 * differ from what is stored.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using MvvmHelpers;
using TcIoTCommunicator.Resources.Localization;
using Microsoft.Maui.Devices;

namespace TcIoTCommunicator
{
    /// <summary>
    /// View model for recent connections.
    /// </summary>
    public partial class RecentConnectionsViewModel : BaseViewModel
    {
        /// <summary>
        /// The recent connections list.
        /// </summary>
        public ObservableRangeCollection<ConnectionDetailsModel> RecentConnectionsList { get; set; }

        /// <summary>
        /// Event for when a connection model is selected.
        /// </summary>
        public event EventHandler<ConnectionDetailsModel> ConnectionModelSelected;

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public RecentConnectionsViewModel()
        {
            // Copies the stored connections once, so later changes to Settings appear here only
            // after UpdateList runs.
            RecentConnectionsList = new ObservableRangeCollection<ConnectionDetailsModel>(Settings.RecentConnections);
        }

        #endregion

        #region Command Functions

        [RelayCommand]
        public void ConnectionTapped(ConnectionDetailsModel connection)
        {
            // If no handler is subscribed, a tap has no effect.
            ConnectionModelSelected?.Invoke(this, connection);
        }

        [RelayCommand]
        private void DeleteAll()
        {
            // The alert is awaited inside the main-thread callback, so the command returns before
            // the user answers.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var okay = await NavigationService.GetInstance().ShowAlert(LocalizationV2.LOCDeleteAllTitle, LocalizationV2.LOCRecentConnectionsDeleteAllMessage, LocalizationV2.LOCOkButton, LocalizationV2.LOCCancelButton);
                if (okay)
                {
                    // Only a confirmed alert clears the stored list, and cancelling leaves
                    // Settings untouched.
                    Settings.RecentConnections = new List<ConnectionDetailsModel>();
                    UpdateList();
                }
            });
        }
        [RelayCommand]
        private void ConnectionNameEditEnd(ConnectionDetailsModel connection)
        {
            // get the current list, update the connection model with the changed name and save it back
            var index = Settings.RecentConnections.IndexOf(connection);
            var list = Settings.RecentConnections;
            // IndexOf matches the edited item against the freshly read list by the model's
            // equality, not by reference.
            list[index].CustomConnectionName = connection.CustomConnectionName;
            Settings.RecentConnections = list;
        }

        [RelayCommand]
        private void ToggleIsFavorite(ConnectionDetailsModel connection)
        {
            // A connection needs a non-blank custom name before it can become a favorite.
            if (!connection.IsFavorite && string.IsNullOrWhiteSpace(connection.CustomConnectionName))
            {
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCRecentConnectionsFavoriteNameError, Colors.Red, Colors.White);
                // Returning here skips the save below.
                return;
            }
            else if (!connection.IsFavorite && RecentConnectionsList.Count(x => x.IsFavorite) < 3 || connection.IsFavorite)
            {
                // Because && binds tighter than ||, this branch runs when unfavoriting, or when
                // favoriting while fewer than three entries in the displayed list are favorites.
                try
                {
                    HapticFeedback.Perform(HapticFeedbackType.Click);
                }
                catch (Exception)
                {
                    // ignore for platforms without haptic feedback support
                }
                connection.IsFavorite = !connection.IsFavorite;
            }
            else
            {
                // Reached when adding a fourth favorite, for example with three already set; the
                // flag stays as it was.
                NavigationService.GetInstance().ShowToast(LocalizationV2.LOCRecentConnectionsFavoriteLimitError, Colors.Red, Colors.White);
            }
            
            
            // get the current list, update the connection model with favorite value and save it back
            var index = Settings.RecentConnections.IndexOf(connection);
            var list = Settings.RecentConnections;
            // This save also runs after the limit toast, writing back the unchanged flag.
            list[index].IsFavorite = connection.IsFavorite;
            Settings.RecentConnections = list;
        }

        [RelayCommand]
        private void DeleteConnection(ConnectionDetailsModel connection)
        {
            var list = Settings.RecentConnections;
            // Remove matches by equality, and UpdateList then rebuilds the displayed list from the
            // saved one.
            list.Remove(connection);
            Settings.RecentConnections = list;
            UpdateList();
        }

        [RelayCommand]
        private void PageClosing()
        {
            var list = Settings.RecentConnections;
            // Entries are compared by position, so nothing is written if the two lists differ in
            // length.
            if (RecentConnectionsList.Count == list.Count)
            {
                var changed = false;
                for (var i = 0; i < list.Count; i++)
                {
                    // A name is copied only where the same-position entries are equal but their
                    // names differ.
                    if (RecentConnectionsList[i].Equals(list[i]) && RecentConnectionsList[i].CustomConnectionName != list[i].CustomConnectionName)
                    {
                        list[i].CustomConnectionName = RecentConnectionsList[i].CustomConnectionName;
                        changed = true;
                    }
                    if (RecentConnectionsList[i].Equals(list[i]) && RecentConnectionsList[i].IsFavorite != list[i].IsFavorite)
                    {
                        list[i].IsFavorite = RecentConnectionsList[i].IsFavorite;
                        changed = true;
                    }
                }
                if (changed)
                {
                    // Settings is rewritten only when at least one name or flag changed.
                    Settings.RecentConnections = list;
                }
            }
        }
        
        private void UpdateList()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // ReplaceRange swaps the whole contents at once from a new copy of the stored
                // list.
                RecentConnectionsList.ReplaceRange(new ObservableRangeCollection<ConnectionDetailsModel>(Settings.RecentConnections));
            });
        }
        #endregion
    }
}
