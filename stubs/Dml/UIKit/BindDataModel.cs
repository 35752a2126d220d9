// Stand-in for the maker's Dml.UIKit.BindDataModel: the observable items a view binds to. The view
// hears the whole list whenever the bound collection or one of its items (INotifyPropertyChanged) changes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Dml.UIKit
{
    public class BindDataModel<T>
    {
        private readonly List<INotifyPropertyChanged> hooked = new List<INotifyPropertyChanged>();
        private ObservableCollection<T> data;
        private Action<IReadOnlyList<T>> views;

        public IReadOnlyList<T> Items => (IReadOnlyList<T>)data ?? Array.Empty<T>();

        public void BindData(ObservableCollection<T> collection)
        {
            if (data != null) data.CollectionChanged -= OnCollectionChanged;
            data = collection;
            data.CollectionChanged += OnCollectionChanged;
            Changed();
        }

        public void UnbindData(ObservableCollection<T> collection)
        {
            if (!ReferenceEquals(data, collection)) return;
            data.CollectionChanged -= OnCollectionChanged;
            data = null;
            Changed();
        }

        /// <summary>The view hears the items at once and after each change.</summary>
        public void Bind(Action<IReadOnlyList<T>> view)
        {
            views += view;
            view(Items);
        }

        public void Unbind(Action<IReadOnlyList<T>> view) => views -= view;

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Changed();

        private void OnItemChanged(object sender, PropertyChangedEventArgs e) => views?.Invoke(Items);

        private void Changed()
        {
            foreach (INotifyPropertyChanged item in hooked) item.PropertyChanged -= OnItemChanged;
            hooked.Clear();
            hooked.AddRange(Items.OfType<INotifyPropertyChanged>());
            foreach (INotifyPropertyChanged item in hooked) item.PropertyChanged += OnItemChanged;
            views?.Invoke(Items);
        }
    }
}
