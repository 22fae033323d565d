// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The window edge a flyout sits against.
    /// </summary>
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A panel of content shown over a window edge while IsOpen is true and collapsed otherwise.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout),
                new FrameworkPropertyMetadata(Position.Left, OnPositionChanged));

        public static readonly RoutedEvent IsOpenChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(IsOpenChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Flyout));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            ApplyPosition();
        }

        /// <summary>
        /// Raised after IsOpen changed.
        /// </summary>
        public event RoutedEventHandler IsOpenChanged
        {
            add { AddHandler(IsOpenChangedEvent, value); }
            remove { RemoveHandler(IsOpenChangedEvent, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Flyout flyout = (Flyout)d;
            flyout.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            flyout.RaiseEvent(new RoutedEventArgs(IsOpenChangedEvent, flyout));
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Flyout)d).ApplyPosition();
        }

        private void ApplyPosition()
        {
            switch (Position)
            {
                case Position.Left:
                    SetCurrentValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    SetCurrentValue(VerticalAlignmentProperty, VerticalAlignment.Stretch);
                    break;
                case Position.Right:
                    SetCurrentValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                    SetCurrentValue(VerticalAlignmentProperty, VerticalAlignment.Stretch);
                    break;
                case Position.Top:
                    SetCurrentValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                    SetCurrentValue(VerticalAlignmentProperty, VerticalAlignment.Top);
                    break;
                case Position.Bottom:
                    SetCurrentValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                    SetCurrentValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the flyouts of a window, laid over each other in one cell.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Flyout;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new Flyout();
        }
    }
}
