// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A button showing Content; clicking it opens a menu of its items (Items or ItemsSource).
    /// The menu takes ItemTemplate, DisplayMemberPath and ItemContainerStyle (a MenuItem style,
    /// e.g. with Command/CommandParameter setters) from this control, and its DataContext.
    /// </summary>
    public class DropDownButton : ItemsControl
    {
        private const string ButtonPartName = "PART_Button";

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(DropDownButton),
                new FrameworkPropertyMetadata(null));

        private readonly ContextMenu _menu;
        private ButtonBase _button;

        public DropDownButton()
        {
            _menu = new ContextMenu();
            _menu.PlacementTarget = this;
            _menu.Placement = PlacementMode.Bottom;
            _menu.ItemsSource = Items;
            _menu.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
            _menu.SetBinding(ItemsControl.ItemTemplateProperty, new Binding(nameof(ItemTemplate)) { Source = this });
            _menu.SetBinding(ItemsControl.DisplayMemberPathProperty, new Binding(nameof(DisplayMemberPath)) { Source = this });
            _menu.SetBinding(ItemsControl.ItemContainerStyleProperty, new Binding(nameof(ItemContainerStyle)) { Source = this });

            Template = CreateTemplate();
        }

        /// <summary>
        /// What the button shows.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_button != null)
            {
                _button.Click -= OnButtonClick;
            }

            base.OnApplyTemplate();

            _button = GetTemplateChild(ButtonPartName) as ButtonBase;
            if (_button != null)
            {
                _button.Click += OnButtonClick;
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            _menu.IsOpen = true;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), ButtonPartName);
            button.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentProperty));

            ControlTemplate template = new ControlTemplate(typeof(DropDownButton));
            template.VisualTree = button;
            return template;
        }
    }
}
