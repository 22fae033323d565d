// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// How the pane of a SplitView sits next to its content.
    /// </summary>
    public enum SplitViewDisplayMode
    {
        /// <summary>The open pane covers the content; the closed pane is hidden.</summary>
        Overlay,
        /// <summary>The open pane pushes the content aside; the closed pane is hidden.</summary>
        Inline,
        /// <summary>The open pane covers the content; the closed pane keeps CompactPaneLength.</summary>
        CompactOverlay,
        /// <summary>The open pane pushes the content aside; the closed pane keeps CompactPaneLength.</summary>
        CompactInline
    }

    /// <summary>
    /// The side of a SplitView that holds the pane.
    /// </summary>
    public enum SplitViewPanePlacement
    {
        Left,
        Right
    }

    /// <summary>
    /// Content with a side pane (Pane) that opens to OpenPaneLength while IsPaneOpen is true.
    /// </summary>
    public class SplitView : ContentControl
    {
        private const string PanePartName = "PART_Pane";
        private const string ContentPartName = "PART_Content";

        public static readonly DependencyProperty PaneProperty =
            DependencyProperty.Register(nameof(Pane), typeof(UIElement), typeof(SplitView),
                new FrameworkPropertyMetadata(null, OnPaneChanged));

        public static readonly DependencyProperty PaneBackgroundProperty =
            DependencyProperty.Register(nameof(PaneBackground), typeof(Brush), typeof(SplitView),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(SplitView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLayoutPropertyChanged));

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register(nameof(DisplayMode), typeof(SplitViewDisplayMode), typeof(SplitView),
                new FrameworkPropertyMetadata(SplitViewDisplayMode.Overlay, OnLayoutPropertyChanged));

        public static readonly DependencyProperty PanePlacementProperty =
            DependencyProperty.Register(nameof(PanePlacement), typeof(SplitViewPanePlacement), typeof(SplitView),
                new FrameworkPropertyMetadata(SplitViewPanePlacement.Left, OnLayoutPropertyChanged));

        public static readonly DependencyProperty OpenPaneLengthProperty =
            DependencyProperty.Register(nameof(OpenPaneLength), typeof(double), typeof(SplitView),
                new FrameworkPropertyMetadata(320.0, OnLayoutPropertyChanged));

        public static readonly DependencyProperty CompactPaneLengthProperty =
            DependencyProperty.Register(nameof(CompactPaneLength), typeof(double), typeof(SplitView),
                new FrameworkPropertyMetadata(48.0, OnLayoutPropertyChanged));

        private FrameworkElement _panePart;
        private FrameworkElement _contentPart;

        public SplitView()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// The side pane.
        /// </summary>
        public UIElement Pane
        {
            get { return (UIElement)GetValue(PaneProperty); }
            set { SetValue(PaneProperty, value); }
        }

        public Brush PaneBackground
        {
            get { return (Brush)GetValue(PaneBackgroundProperty); }
            set { SetValue(PaneBackgroundProperty, value); }
        }

        public bool IsPaneOpen
        {
            get { return (bool)GetValue(IsPaneOpenProperty); }
            set { SetValue(IsPaneOpenProperty, value); }
        }

        public SplitViewDisplayMode DisplayMode
        {
            get { return (SplitViewDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public SplitViewPanePlacement PanePlacement
        {
            get { return (SplitViewPanePlacement)GetValue(PanePlacementProperty); }
            set { SetValue(PanePlacementProperty, value); }
        }

        public double OpenPaneLength
        {
            get { return (double)GetValue(OpenPaneLengthProperty); }
            set { SetValue(OpenPaneLengthProperty, value); }
        }

        public double CompactPaneLength
        {
            get { return (double)GetValue(CompactPaneLengthProperty); }
            set { SetValue(CompactPaneLengthProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                List<object> children = new List<object>();
                IEnumerator baseChildren = base.LogicalChildren;
                if (baseChildren != null)
                {
                    while (baseChildren.MoveNext())
                    {
                        children.Add(baseChildren.Current);
                    }
                }
                if (Pane != null)
                {
                    children.Add(Pane);
                }
                return children.GetEnumerator();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _panePart = GetTemplateChild(PanePartName) as FrameworkElement;
            _contentPart = GetTemplateChild(ContentPartName) as FrameworkElement;
            UpdateParts();
        }

        private static void OnPaneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SplitView splitView = (SplitView)d;
            if (e.OldValue != null)
            {
                splitView.RemoveLogicalChild(e.OldValue);
            }
            if (e.NewValue != null)
            {
                splitView.AddLogicalChild(e.NewValue);
            }
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SplitView)d).UpdateParts();
        }

        private void UpdateParts()
        {
            if (_panePart == null || _contentPart == null)
            {
                return;
            }

            bool compact = DisplayMode == SplitViewDisplayMode.CompactOverlay || DisplayMode == SplitViewDisplayMode.CompactInline;
            bool inline = DisplayMode == SplitViewDisplayMode.Inline || DisplayMode == SplitViewDisplayMode.CompactInline;

            double paneWidth;
            if (IsPaneOpen)
            {
                paneWidth = OpenPaneLength;
            }
            else if (compact)
            {
                paneWidth = CompactPaneLength;
            }
            else
            {
                paneWidth = 0.0;
            }

            // Content is pushed aside by the whole pane in the inline modes and by the
            // compact strip in the compact overlay mode.
            double contentInset;
            if (inline)
            {
                contentInset = paneWidth;
            }
            else if (compact)
            {
                contentInset = CompactPaneLength;
            }
            else
            {
                contentInset = 0.0;
            }

            bool left = PanePlacement == SplitViewPanePlacement.Left;
            _panePart.Visibility = paneWidth > 0.0 ? Visibility.Visible : Visibility.Collapsed;
            _panePart.Width = paneWidth;
            _panePart.HorizontalAlignment = left ? HorizontalAlignment.Left : HorizontalAlignment.Right;
            _contentPart.Margin = left ? new Thickness(contentInset, 0, 0, 0) : new Thickness(0, 0, contentInset, 0);
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            border.AppendChild(grid);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter), ContentPartName);
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            grid.AppendChild(content);

            FrameworkElementFactory pane = new FrameworkElementFactory(typeof(Border), PanePartName);
            pane.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(PaneBackgroundProperty));
            grid.AppendChild(pane);

            FrameworkElementFactory paneContent = new FrameworkElementFactory(typeof(ContentPresenter));
            paneContent.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(PaneProperty));
            pane.AppendChild(paneContent);

            ControlTemplate template = new ControlTemplate(typeof(SplitView));
            template.VisualTree = border;
            return template;
        }
    }
}
