/*
 * Shows a window whose row headers number the grid rows from 1, attaches the title-bar panel once
 * the native window exists, and calls the view model's Unload before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Garrovel.ParameterList.ViewModels;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// CustomParameterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomParameterWindow : UILibrary.WindowBase
    {
        public CustomParameterWindow()
        {
            InitializeComponent();
        }
        private void CustomParameterDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row gets header 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DataContext is CustomParameterWindowViewModel viewModel)
            {
                // Runs before base.OnClosing, so Unload happens even if a later handler cancels
                // the close.
                viewModel.Unload();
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
