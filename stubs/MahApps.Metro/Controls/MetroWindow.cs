// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window that can host flyouts over its content. Dialogs shown for it
    /// through DialogManager are plain message boxes owned by the window.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow),
                new FrameworkPropertyMetadata(null));

        public MetroWindow()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// Flyouts laid over the window content.
        /// </summary>
        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            FrameworkElementFactory adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            border.AppendChild(adorner);

            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            adorner.AppendChild(grid);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            grid.AppendChild(content);

            FrameworkElementFactory flyouts = new FrameworkElementFactory(typeof(ContentPresenter));
            flyouts.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(FlyoutsProperty));
            grid.AppendChild(flyouts);

            ControlTemplate template = new ControlTemplate(typeof(MetroWindow));
            template.VisualTree = border;
            return template;
        }
    }
}
