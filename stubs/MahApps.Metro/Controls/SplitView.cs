// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Lays out the content and a side pane in a dock panel, where IsPaneOpen shows or collapses
    /// the pane and OpenPaneLength sets its width. This stub's display mode enum has only Overlay
    /// and Inline, while MahApps also defines CompactOverlay and CompactInline.
    /// </summary>
    public enum SplitViewDisplayMode
    {
        Overlay,
        Inline,
    }

    /// <summary>
    /// Content with a side pane (Pane) on its left, OpenPaneLength wide while IsPaneOpen is true.
    /// The stand-in lays the pane beside the content in either display mode.
    /// </summary>
    public class SplitView : ContentControl
    {
        public static readonly DependencyProperty PaneProperty =
            DependencyProperty.Register(nameof(Pane), typeof(UIElement), typeof(SplitView), new FrameworkPropertyMetadata(null, (d, e) =>
            {
                var splitView = (SplitView)d;
                if (e.OldValue != null) splitView.RemoveLogicalChild(e.OldValue);
                if (e.NewValue != null) splitView.AddLogicalChild(e.NewValue);
            }));

        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(SplitView), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register(nameof(DisplayMode), typeof(SplitViewDisplayMode), typeof(SplitView), new FrameworkPropertyMetadata(SplitViewDisplayMode.Overlay));

        public static readonly DependencyProperty OpenPaneLengthProperty =
            DependencyProperty.Register(nameof(OpenPaneLength), typeof(double), typeof(SplitView), new FrameworkPropertyMetadata(320.0));

        public SplitView()
        {
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var pane = new FrameworkElementFactory(typeof(ContentPresenter));
            pane.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(PaneProperty));
            pane.SetValue(WidthProperty, new TemplateBindingExtension(OpenPaneLengthProperty));
            pane.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(IsPaneOpen))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter(),
            });
            dock.AppendChild(pane);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            dock.AppendChild(content);
            Template = new ControlTemplate(typeof(SplitView)) { VisualTree = dock };
        }

        public UIElement Pane
        {
            get { return (UIElement)GetValue(PaneProperty); }
            set { SetValue(PaneProperty, value); }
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

        public double OpenPaneLength
        {
            get { return (double)GetValue(OpenPaneLengthProperty); }
            set { SetValue(OpenPaneLengthProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new ArrayList();
                for (var content = base.LogicalChildren; content != null && content.MoveNext();) children.Add(content.Current);
                if (Pane != null) children.Add(Pane);
                return children.GetEnumerator();
            }
        }
    }
}
