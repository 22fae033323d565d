/*
 * Lets the user choose parameters by group. Picking a group in the tree sets the view model's
 * CurrentGroupId, clears SearchKey and rebinds the grid. Rows are numbered from 1, and closing the
 * window calls Unload on the view model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Garrovel.ParameterList.ViewModels;
using Garrovel.UILibrary;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// Interaction logic for SelectParameterWindow.xaml
    /// </summary>
    public partial class SelectParameterWindow : WindowBase
    {
        public SelectParameterWindow()
        {
            InitializeComponent();
        }

        private void ParameterSelectGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        private void ParameterSelectTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The helper returns a value here that is discarded.
            _ = new TryCatchHelper().Invoke<object, RoutedPropertyChangedEventArgs<object>>(TreeItemChanged, sender, e);
        }
        private void TreeItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is SelectParameterWindowViewModel viewModel)
            {
                // Tree selections that are not ParameterGroupEntity, including a cleared
                // selection, are ignored.
                if (e.NewValue is not ParameterGroupEntity selectItem) return;

                // The update is queued on a pool thread and then marshalled back to the UI thread,
                // so the selection-changed handler returns before the rebind runs.
                Task.Factory.StartNew(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        viewModel.CurrentGroupId = selectItem.Id;
                        // The search text is cleared before BindData runs, so the new group is
                        // loaded with an empty search key.
                        viewModel.SearchKey = string.Empty;
                        _ = new TryCatchHelper().Invoke(viewModel.BindData);
                    });
                });
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DataContext is SelectParameterWindowViewModel viewModel)
            {
                _ = new TryCatchHelper().Invoke(viewModel.Unload);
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
