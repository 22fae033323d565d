/*
 * Code-behind for the parameter comparison window, which shows two compared values per parameter
 * in a grid. Each loaded row is numbered and gets a context menu that copies one value column over
 * the other for the selected rows. Which copy direction is enabled depends on the view model's two
 * compare selections. On closing, the view model's Unload is called before the base closing logic.
 */
using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.ViewModels;
using Garrovel.ParameterList.Views;
using Garrovel.UILibrary;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// ParameterCompareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ParameterCompareWindow : WindowBase
    {
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();
        public ParameterCompareWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The title bar panel is assigned once the window's native source exists.
            TitleBar = TitleBarPanel;
        }

        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            DataGridRow dataGridRow = e.Row;
            // GetIndex is zero-based, so the first row shows 1, the second 2.
            dataGridRow.Header = dataGridRow.GetIndex() + 1;
            ParameterCompareWindowViewModel viewModel = this.DataContext as ParameterCompareWindowViewModel;
            if (viewModel != null)
            {
                MenuItem item1 = new MenuItem() { Header = CommonHelper.CompareValueFirstToSecond, Opacity = 0.9 };
                item1.Click += Item1_Click;
                MenuItem item2 = new MenuItem() { Header = CommonHelper.CompareValueSecondToFirst, Opacity = 0.9 };
                item2.Click += Item2_Click;
                // The selections are compared with enum names, e.g. "CurrentFactory". If the first
                // side is CurrentFactory only first-to-second is enabled; this check comes first,
                // so it wins when both sides are CurrentFactory.
                if (viewModel._firstCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()))
                {
                    item1.IsEnabled = true;
                    item2.IsEnabled = false;
                }
                else if (viewModel._secondCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()))
                {
                    item1.IsEnabled = false;
                    item2.IsEnabled = true;
                }
                else
                {
                    // When neither side is CurrentFactory, both copy directions are allowed.
                    item1.IsEnabled = true;
                    item2.IsEnabled = true;
                }
                ContextMenu contextMenu = new ContextMenu();
                contextMenu.Items.Add(item1);
                contextMenu.Items.Add(item2);
                // A new menu is attached to each row as it loads, so the enabled state reflects
                // the selections at that moment.
                ContextMenuService.SetContextMenu(dataGridRow, contextMenu);
            }

        }

        private void Item1_Click(object sender, RoutedEventArgs e)
        {
            // The menu text constant selects the copy direction inside SetCompareValue.
            _tryCatch.Invoke(SetCompareValue, CommonHelper.CompareValueFirstToSecond);
        }
        private void Item2_Click(object sender, RoutedEventArgs e)
        {
            _tryCatch.Invoke(SetCompareValue, CommonHelper.CompareValueSecondToFirst);
        }

        private void SetCompareValue(string changeType)
        {
            // With no selected rows there is nothing to copy.
            if (ParameterCompareDataGrid.SelectedItems == null || ParameterCompareDataGrid.SelectedItems.Count <= 0)
            {
                return;
            }
            foreach (var item in ParameterCompareDataGrid.SelectedItems)
            {
                // Every selected item is cast to ParameterCompareModel; the direction text picks
                // which value overwrites the other.
                if (changeType.Equals(CommonHelper.CompareValueFirstToSecond))
                {
                    ((ParameterCompareModel)item).CompareValue2 = ((ParameterCompareModel)item).CompareValue1;
                }
                if (changeType.Equals(CommonHelper.CompareValueSecondToFirst))
                {
                    ((ParameterCompareModel)item).CompareValue1 = ((ParameterCompareModel)item).CompareValue2;
                }
            }
            // Refreshes the grid's items so the copied values are redrawn.
            ParameterCompareDataGrid.Items.Refresh();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            ParameterCompareWindowViewModel viewModel = this.DataContext as ParameterCompareWindowViewModel;
            if (viewModel != null)
            {
                // Unload runs before base.OnClosing, while the window and its DataContext are
                // still in place.
                _tryCatch.Invoke(viewModel.Unload);
            }
            base.OnClosing(e);
        }
    }
}
