/*
 * Code-behind for the parameter comparison window. Each grid row gets a number and a context menu
 * that copies compare value 1 into value 2, or the reverse, for every selected row. Which
 * direction is enabled depends on whether either comparison side is set to CurrentFactory in the
 * ParameterCompareWindowViewModel held in DataContext. On closing, the view model's Unload runs
 * before the base closing logic.
 */
using Garrovel.UILibrary;
using Garrovel.UILibrary.Convert;
using Garrovel.EthercatCommunicationParam.ViewModels;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Garrovel.EthercatCommunicationParam.Views
{
    /// <summary>
    /// ParameterCompareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ParameterCompareWindow : WindowBase
    {
        #region 构造函数
        /// <summary>
        /// Shared wrapper for the copy actions and the unload call.
        /// </summary>
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper(); 

        /// <summary>
        /// 构造函数
        /// </summary>
        public ParameterCompareWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region   内部方法

        /// <summary>
        /// 设置行号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            DataGridRow dataGridRow = e.Row;
            dataGridRow.Header = dataGridRow.GetIndex() + 1;
            ParameterCompareWindowViewModel viewModel = this.DataContext as ParameterCompareWindowViewModel;
            //设置右键
            if (viewModel  != null)
            {
                // A new menu is built each time a row loads, so its enabled states follow the
                // compare sources selected at that moment.
                MenuItem item1 = new MenuItem() { Header = "比较值1-->比较值2", Opacity = 0.9 };
                item1.Click += Item1_Click;

                MenuItem item2 = new MenuItem() { Header = "比较值1<--比较值2", Opacity = 0.9 };
                item2.Click += Item2_Click;
                // The side set to CurrentFactory is never a copy target. If the first side is
                // CurrentFactory, only 1 to 2 is allowed; if the second is, only 2 to 1; otherwise
                // both directions are allowed. The first side is checked first, and the comparison
                // is against the enum name text.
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
                    item1.IsEnabled = true;
                    item2.IsEnabled = true;
                }
                ContextMenu contextMenu = new ContextMenu();
                contextMenu.Items.Add(item1);
                contextMenu.Items.Add(item2);
               
                ContextMenuService.SetContextMenu(dataGridRow, contextMenu);
            }
        }
        /// <summary>
        /// 左侧赋值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item1_Click(object sender, RoutedEventArgs e)
        {
            _tryCatch.Invoke(SetCompareValue, "1");
        }

        /// <summary>
        /// 右侧赋值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item2_Click(object sender, RoutedEventArgs e)
        {
            _tryCatch.Invoke(SetCompareValue, "2");
        }


        /// <summary>
        /// 赋值方法
        /// </summary>
        /// <param name="changeType"></param>
        private void SetCompareValue(String changeType)
        {
            
            if (ParameterCompareDataGrid.SelectedItems == null && ParameterCompareDataGrid.SelectedItems.Count<=0)
            {
                return;
            }
            // Every selected row is updated, not only the right-clicked one. "1" copies value 1
            // into value 2, and "2" copies value 2 into value 1.
            foreach (ParameterCompareModel item in ParameterCompareDataGrid.SelectedItems)
            {
                if (changeType.Equals("1")) 
                { 
                    item.CompareValue2 = item.CompareValue1;
                }
                if (changeType.Equals("2"))
                {
                    item.CompareValue1 = item.CompareValue2;
                }
            }
            // Refresh redraws the grid so the copied values appear, and LoadingRow rebuilds each
            // row's menu.
            ParameterCompareDataGrid.Items.Refresh();
        }


        /// <summary>
        /// 窗口关闭处理事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            var viewModel = this.DataContext as ParameterCompareWindowViewModel;
            if (viewModel!=null)
            {
                // Unload runs before base.OnClosing, even if a Closing handler later cancels the
                // close.
                _tryCatch.Invoke(viewModel.Unload);
            }            
            base.OnClosing(e);
        }
        #endregion

    }
}
