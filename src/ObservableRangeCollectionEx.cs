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
        CollectionChanged += UpdateItemHooks;
    }

    public ObservableRangeCollectionEx(IEnumerable<T> pItems) : this()
    {
        foreach (var item in pItems)
        {
            Add(item);
        }
    }

    // The items whose PropertyChanged is hooked. A Reset (Clear, ReplaceRange, RemoveRange in its
    // default mode) names no items, so on a Reset these are unhooked and the items held are hooked.
    private readonly List<T> hookedItems = new List<T>();

    private void UpdateItemHooks(object sender, NotifyCollectionChangedEventArgs e)
    {
        // An item's own edit comes back as a Replace of the item by itself, which changes no hook;
        // it may come on another thread, so the list of hooked items is left alone.
        if (e.Action == NotifyCollectionChangedAction.Replace && e.NewItems[0] == e.OldItems[0])
            return;

        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (var item in hookedItems)
                item.PropertyChanged -= ItemPropertyChanged;
            hookedItems.Clear();
            foreach (var item in this)
                item.PropertyChanged += ItemPropertyChanged;
            hookedItems.AddRange(this);
        }

        // Removed items are unhooked so the collection stops holding and forwarding them.
        if (e.NewItems != null)
            foreach (var item in e.NewItems)
            {
                ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                hookedItems.Add((T)item);
            }

        if (e.OldItems != null)
            foreach (var item in e.OldItems)
            {
                ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                hookedItems.Remove((T)item);
            }
    }

    private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Old and new item are the same object; the index comes from IndexOf, so with duplicates
        // it is the first match.
        var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));
        OnCollectionChanged(args);
    }
}
