// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// An on/off switch shown as a check box under its header. When the user flips it,
    /// IsOn is updated first and then Command runs with CommandParameter.
    /// </summary>
    public class ToggleSwitch : HeaderedContentControl
    {
        /// <summary>
        /// Shows the header above a check box that is two-way bound to IsOn. After a user click, it
        /// runs Command with CommandParameter when CanExecute allows. This stub raises no Toggled
        /// event, unlike the MahApps ToggleSwitch, which does.
        /// </summary>
        private const string SwitchPartName = "PART_Switch";

        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register(nameof(IsOn), typeof(bool), typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(ToggleSwitch),
                new FrameworkPropertyMetadata(null));

        private ToggleButton _switch;

        public ToggleSwitch()
        {
            Template = CreateTemplate();
        }

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_switch != null)
            {
                _switch.Click -= OnSwitchClick;
            }

            base.OnApplyTemplate();

            _switch = GetTemplateChild(SwitchPartName) as ToggleButton;
            if (_switch != null)
            {
                _switch.Click += OnSwitchClick;
            }
        }

        private void OnSwitchClick(object sender, RoutedEventArgs e)
        {
            // The check box has already pushed its new state into IsOn through the binding.
            ICommand command = Command;
            object parameter = CommandParameter;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));

            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            panel.AppendChild(header);

            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox), SwitchPartName);
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsOn))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });
            panel.AppendChild(check);

            ControlTemplate template = new ControlTemplate(typeof(ToggleSwitch));
            template.VisualTree = panel;
            return template;
        }
    }
}
