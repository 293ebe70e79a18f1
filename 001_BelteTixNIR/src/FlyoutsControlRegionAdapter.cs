/*
 * Hosts a Prism region in a MahApps FlyoutsControl. Adapt wraps each added view in a Flyout built
 * by CreateFlyout and removes that flyout when the view leaves the region. EnumNameConverter
 * carries the position value across to the other enum type.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MahApps.Metro.Controls;
using Prism.Regions;

namespace BelteTix.NIR
{
    /// <summary>
    /// Shows each view of the region in a flyout whose IsOpen (both ways), Position, IsModal,
    /// IsPinned and Header follow the view's view model.
    /// </summary>
    public class FlyoutsControlRegionAdapter : RegionAdapterBase<FlyoutsControl>
    {
        public FlyoutsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, FlyoutsControl regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                // Only Add and Remove are handled; other collection actions leave the flyouts as
                // they are. A removed view is matched to its flyout by reference, through Content.
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (var view in e.NewItems)
                        regionTarget.Items.Add(CreateFlyout(view));
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                    foreach (var view in e.OldItems)
                        regionTarget.Items.Remove(regionTarget.Items.OfType<Flyout>().First(f => f.Content == view));
            };
        }

        protected override IRegion CreateRegion() => new Region();

        private static Flyout CreateFlyout(object view)
        {
            var flyout = new Flyout { Content = view };
            // Source is the view and each path goes through DataContext, so the bindings follow a
            // view model set after the flyout is built. TwoWay lets a flyout closed in the UI
            // write false back to IsOpen.
            flyout.SetBinding(Flyout.IsOpenProperty, new Binding("DataContext.IsOpen") { Source = view, Mode = BindingMode.TwoWay });
            flyout.SetBinding(Flyout.PositionProperty, new Binding("DataContext.Position") { Source = view, Converter = new EnumNameConverter() });
            flyout.SetBinding(Flyout.IsModalProperty, new Binding("DataContext.IsModal") { Source = view });
            flyout.SetBinding(Flyout.IsPinnedProperty, new Binding("DataContext.IsPinned") { Source = view });
            flyout.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("DataContext.Header") { Source = view });
            return flyout;
        }

        /// <summary>
        /// The flyout library's position and MahApps' share their names.
        /// </summary>
        private sealed class EnumNameConverter : IValueConverter
        {
            /// <summary>
            /// Converts by member name, so a value named Right becomes the target enum's Right;
            /// Enum.Parse throws for a name the target enum lacks.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Enum.Parse(targetType, value.ToString());

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Enum.Parse(targetType, value.ToString());
        }
    }
}
