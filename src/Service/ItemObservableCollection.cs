/*
 * Lets one listener on ItemPropertyChanged hear about property changes of any item in the
 * collection, and learn which item changed. Each insert or replace subscribes the new item's
 * PropertyChanged. Each remove, replace or clear unsubscribes the outgoing item first, so the
 * subscriptions follow items in and out of the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Fiber.Service
{
    public class ItemPropertyChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public T Item { get; }

        public ItemPropertyChangedEventArgs(T item, string propertyName) : base(propertyName)
        {
            Item = item;
        }
    }

    /// <summary>
    /// An ObservableCollection that also reports a property change of any item it holds.
    /// </summary>
    public class ItemObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item != null) item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            // Unsubscribe before the base removal, because this[index] no longer refers to the
            // item afterwards.
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            Unsubscribe(this[index]);
            base.SetItem(index, item);
            if (item != null) item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void ClearItems()
        {
            // ClearItems does not go through RemoveItem, so each item has to be unsubscribed here
            // before the list empties.
            foreach (T item in this) Unsubscribe(item);
            base.ClearItems();
        }

        private void Unsubscribe(T item)
        {
            if (item != null) item.PropertyChanged -= Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is the item that raised the event; the cast holds because only T items
            // are ever subscribed.
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<T>((T)sender, e.PropertyName));
        }
    }
}
