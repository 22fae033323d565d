/*
 * Code-behind for a trigger parameter view. It points a right-clicked Grid's context menu at the
 * view model's move and delete commands, and copies the tree's selection into the view model. Both
 * handlers read the view model from DataContext.
 */
using Garrovel.TriggerOsc.Models;
using Garrovel.TriggerOsc.ViewModels;
using Garrovel.UILibrary;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garrovel.TriggerOsc.Views
{
    /// <summary>
    /// TriggerParameterControl.xaml 的互動邏輯
    /// </summary>
    public partial class TriggerParameterControl : ModulePageView
    {
        public TriggerParameterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Commands are bound just before the menu opens. The sender must be a Grid whose
        /// ContextMenu holds four MenuItems in the order top, up, down, delete.
        /// </summary>
        private void StackPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as Grid;
            var viewModel = this.DataContext as TriggerParameterControlViewModel;

            (item.ContextMenu.Items[0] as MenuItem).Command = viewModel.TopMoveItemCommand;
            (item.ContextMenu.Items[1] as MenuItem).Command = viewModel.UpMoveItemCommand;
            (item.ContextMenu.Items[2] as MenuItem).Command = viewModel.DownMoveItemCommand;
            (item.ContextMenu.Items[3] as MenuItem).Command = viewModel.DeleteItemCommand;
        }

        private void soureList_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = this.DataContext as TriggerParameterControlViewModel;
            // With no matching view model bound, selection changes are ignored.
            if (viewModel != null)
            {
                // A missing selection, or an item that is not an OscChannelItem, sets
                // SelectedChannelItem to null.
                var selectedItem = soureList.SelectedItem as OscChannelItem;
                if (selectedItem != null)
                    viewModel.SelectedChannelItem = selectedItem;
                else
                    viewModel.SelectedChannelItem = null;
            }
        }
    }
}
