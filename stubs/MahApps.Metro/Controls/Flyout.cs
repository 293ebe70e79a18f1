// Stand-in for MahApps.Metro (MahApps.Metro.Controls: Flyout, FlyoutsControl, Position), written from this project's callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A panel with a header and close button along one edge of its area, shown while IsOpen.
    /// A modal flyout shades and blocks the rest of the area; an unpinned one closes on a click
    /// outside it (template in Themes/Generic.xaml).
    /// </summary>
    [TemplatePart(Name = "PART_Overlay", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Close", Type = typeof(Button))]
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left));

        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(
            nameof(IsModal), typeof(bool), typeof(Flyout));

        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register(
            nameof(IsPinned), typeof(bool), typeof(Flyout), new PropertyMetadata(true));

        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            set => SetValue(IsModalProperty, value);
        }

        public bool IsPinned
        {
            get => (bool)GetValue(IsPinnedProperty);
            set => SetValue(IsPinnedProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Close") is Button close)
            {
                close.Click += (sender, e) => IsOpen = false;
            }

            if (GetTemplateChild("PART_Overlay") is FrameworkElement overlay)
            {
                overlay.MouseLeftButtonDown += OnOverlayMouseDown;
            }
        }

        private void OnOverlayMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsPinned) IsOpen = false;
        }
    }

    /// <summary>
    /// Holds flyouts stacked over one area; an item that is not a Flyout is wrapped in one.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        static FlyoutsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutsControl), new FrameworkPropertyMetadata(typeof(FlyoutsControl)));
        }

        protected override DependencyObject GetContainerForItemOverride() => new Flyout();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is Flyout;
    }
}
