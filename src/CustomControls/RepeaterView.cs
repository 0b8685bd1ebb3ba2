/*
 * A StackLayout that repeats its ItemTemplate once per item of ItemsSource, each view bound to its
 * item (a ViewCell template gives its View), and rebuilds when the source or its contents change.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace SydeVex.CustomControls
{
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Unhooking the old collection stops a replaced source from rebuilding this view when that
        /// source changes later.
        /// </summary>
        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            Populate();
        }

        /// <summary>
        /// Every change rebuilds all children, whatever kind of change the event reports.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Populate();

        private void Populate()
        {
            // Clearing first means a null source or template leaves the layout empty. ItemTemplate
            // is a plain property, so setting it triggers no rebuild. It must be in place before
            // ItemsSource is set or before the source next changes.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                // Template content that is neither a ViewCell nor a View makes this cast throw
                // InvalidCastException.
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
