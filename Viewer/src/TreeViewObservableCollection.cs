using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Viewer
{
    /// <summary>
    /// RemoveRange and InsertRange are not implemented by the original
    /// ObservableCollection class since there is no corresponding
    /// CollectionChanged event arguement.
    /// For the TreeView of the special subject(Cameras, Users), its items
    /// can be easily determined whether be changed.
    /// So this class add those methods to remove or insert a group of items
    /// and simply notify that the collection has been changed by a Reset action.
    /// If any operation fires a Reset action, the Change finder will refresh
    /// the whole tree view and update the menus. In this way, we can avoid the
    /// complex handling of individual actions.
    /// </summary>
    public class TreeViewObservableCollection<T> : ObservableCollection<T> {
        /// <summary>
        /// Removes items without per-item events and then raises a single Reset, so listeners must
        /// rebuild rather than apply deltas.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            // Throws if called from inside a CollectionChanged handler while more than one handler
            // is attached.
            CheckReentrancy();

            // Must implicit convert to List<T> first, but the Items property 
            // is List<T> type, it'll be directly convert
            List<T> itemLst = this.Items as List<T>;
            // Relies on the inner Items list being a List<T>; out-of-range index or count throws
            // before any notification is raised.
            itemLst.RemoveRange(index, count);

            OnReset();
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CheckReentrancy();

            // Must implicit convert to List<T> first, but the Items property 
            // is List<T> type, it'll be directly convert
            List<T> itemLst = this.Items as List<T>;
            // Items are inserted at index in enumeration order; an index greater than Count
            // throws.
            itemLst.InsertRange(index, collection);

            OnReset();
        }

        private void OnReset()
        {
            // Count and the indexer are announced before the collection event so bindings on them
            // refresh together with the Reset.
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
