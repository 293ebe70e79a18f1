// Stand-in for MahApps.Metro (MahApps.Metro.Controls.HamburgerMenu), written from this project's callers.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A menu list beside a content area: the list shows <see cref="ItemsSource"/>, a click on an
    /// item raises <see cref="ItemClick"/>, and <see cref="ContentControl.Content"/> is shown
    /// beside it (template in Themes/Generic.xaml).
    /// </summary>
    [TemplatePart(Name = "PART_Items", Type = typeof(ListBox))]
    public class HamburgerMenu : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(HamburgerMenu));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu));

        private ListBox _items;

        static HamburgerMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
        }

        public event ItemClickEventHandler ItemClick;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _items?.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemsMouseUp));
            _items = GetTemplateChild("PART_Items") as ListBox;
            _items?.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemsMouseUp), true);
        }

        /// <summary>
        /// The menu keeps no selected item or index of its own, unlike MahApps's HamburgerMenu,
        /// which exposes SelectedItem and SelectedIndex.
        /// </summary>
        private void OnItemsMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement(_items, (DependencyObject)e.OriginalSource) is ListBoxItem container)
            {
                ItemClick?.Invoke(this, new ItemClickEventArgs(_items.ItemContainerGenerator.ItemFromContainer(container)));
            }
        }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(object clickedItem)
        {
            ClickedItem = clickedItem;
        }

        public object ClickedItem { get; }
    }
}
