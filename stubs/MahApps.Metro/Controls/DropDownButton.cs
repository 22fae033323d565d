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

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(DropDownButton),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(DropDownButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsExpandedChanged));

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
            _menu.Closed += OnMenuClosed;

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

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// True while the menu is open.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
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
            SetCurrentValue(IsExpandedProperty, true);
        }

        private void OnMenuClosed(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(IsExpandedProperty, false);
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton button = (DropDownButton)d;
            button._menu.IsOpen = (bool)e.NewValue;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), ButtonPartName);
            button.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentProperty));
            button.SetValue(ContentControl.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            button.SetValue(Control.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            button.SetValue(Control.HorizontalContentAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            button.SetValue(Control.VerticalContentAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));

            ControlTemplate template = new ControlTemplate(typeof(DropDownButton));
            template.VisualTree = button;
            return template;
        }
    }
}
