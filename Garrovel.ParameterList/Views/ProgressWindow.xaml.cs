/*
 * Hosts a progress window that attaches its title-bar panel once the native window exists and
 * calls the view model's UnRegister as the window begins to close.
 */
using Garrovel.ParameterList.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : UILibrary.WindowBase
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DataContext is ProgressWindowViewModel viewModel)
            {
                // Runs before base.OnClosing, so UnRegister is called even if the close is later
                // cancelled.
                viewModel.UnRegister();
            }
            base.OnClosing(e);
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.TitleBar = TitleBarPanel;
        }
    }
}
