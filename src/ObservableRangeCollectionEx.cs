using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using MvvmHelpers;

namespace TcIoTCommunicator;

/// <summary>
/// Raises a Replace change when any member raises PropertyChanged, so bound views refresh on item
/// edits as well as on adds and removes.
/// </summary>
public sealed class ObservableRangeCollectionEx<T> : ObservableRangeCollection<T> where T : INotifyPropertyChanged
{
    public ObservableRangeCollectionEx()
    {
        // Subscribing here means every add, including those from the item constructor, hooks the
        // item's PropertyChanged.
        CollectionChanged += FullObservableCollectionCollectionChanged;
    }

    public ObservableRangeCollectionEx(IEnumerable<T> pItems) : this()
    {
        foreach (var item in pItems)
        {
            Add(item);
        }
    }

    private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removed items are unhooked so the collection stops holding and forwarding them.
        if (e.NewItems != null)
            foreach (var item in e.NewItems)
                ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;

        if (e.OldItems != null)
            foreach (var item in e.OldItems)
                ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
    }

    private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Old and new item are the same object; the index comes from IndexOf, so with duplicates
        // it is the first match.
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));
        OnCollectionChanged(args);
    }
}
