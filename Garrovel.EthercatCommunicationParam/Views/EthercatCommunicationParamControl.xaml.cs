/*
 * Code-behind for the EtherCAT parameter page: it forwards page lifecycle calls and DataGrid
 * events to the EthercatCommunicationParamControlViewModel held in DataContext. Every handler does
 * nothing when DataContext is not that view model. Loaded and Unloaded toggle the view model's
 * IsUpdate flag, scrolling reports the visible row range, and BeginningEdit decides which cells
 * may be edited. A committed cell edit arms a one-shot RowEditEnding handler that commits the row,
 * refreshes the grid and passes the earlier show type to WriteVarSetting.
 */
using Garrovel.ConfigData;
using Garrovel.EthercatCommunicationParam.ViewModels;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Garrovel.ProjectEventAgent.EventArgss;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using Garrovel.UILibrary.Convert;

namespace Garrovel.EthercatCommunicationParam.Views
{
    /// <summary>
    /// EtherCAT通讯参数设置界面
    /// </summary>
    [PageProperty(PageId = "8DE5E77A-191A-4998-938B-DB2F54E7773C")]
    public partial class EthercatCommunicationParamControl : ModulePageView
    {
        /// <summary>
        /// Shared wrapper for the view-model calls made from lifecycle and event handlers on this
        /// page.
        /// </summary>
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();

        /// <summary>
        /// 构造函数
        /// </summary>
        public EthercatCommunicationParamControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 项目关闭事件响应
        /// </summary>
        public override void OnClosed()
        { 
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            // Closing does nothing unless DataContext is already this page's view model.
            if (viewModel != null)
            {
                _tryCatch.Invoke(viewModel.OnCloseProject);
            }
        }

        /// <summary>
        /// 页面跳转响应方法
        /// </summary>
        /// <param name="moduleGuid"></param>
        public override void OnLoadPage(string moduleGuid)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            { 
                // ModuleGuid is assigned before LoadPage is dispatched, so it is already set when
                // LoadPage runs.
                viewModel.ModuleGuid = moduleGuid;
                // Dispatcher.Invoke runs LoadPage synchronously on the application's UI thread, so
                // this call returns only after loading finishes. This control's own Dispatcher is
                // also handed to the helper.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _tryCatch.Invoke(viewModel.LoadPage, this.Dispatcher);
                });
            }

        }


        #region 事件响应处理
        /// <summary>
        /// 表格加载行事件，设置表格背景
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtherCatParamDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            var row = e.Row;
            // Row headers show 1-based numbers, so the row at index 0 is labelled 1.
            row.Header = row.GetIndex() + 1;
            if (this.DataContext is EthercatCommunicationParamControlViewModel)
            {
                //根据参数修改类型设置颜色
                switch ((row.Item as Variable).Parameter.ModifiedType)
                {
                    // Only NotLink parameters are drawn gray. Every other modification state,
                    // including unlisted values, keeps black text.
                    case ModifiedType.Normal:
                    case ModifiedType.Upload:
                    case ModifiedType.Projected:
                    case ModifiedType.Modified:
                        row.Foreground = Brushes.Black;
                        break;
                    case ModifiedType.NotLink:
                        row.Foreground = Brushes.Gray;
                        break;
                    default:
                        row.Foreground = Brushes.Black;
                        break;
                }
            } 
        }

        /// <summary>
        /// 表格编辑事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtherCatParamDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            {
                var editRow = e.Row.Item as Variable;
                Boolean canEdit = true;
                // EditRow is recorded before any cancel decision, and RowEditEnding later reads
                // the row's show type from it.
                viewModel.EditRow = editRow;

                // Cells in the column headed 显示类型 are always editable. The header text must match
                // exactly for the checks below to apply.
                if (!e.Column.Header.Equals("显示类型"))
                {
                    if (e.Column.Header.Equals("数据类型"))
                    {
                        // Data type cells can only be edited for Flash parameters. There is no
                        // return here, so the HOST_STRING test below also runs.
                        if (!editRow.Parameter.StoreType.Equals(StoreType.Flash))//非flash变量不可修改
                        { 
                            e.Cancel = true; 
                        }
                        // HOST_STRING parameters cannot change their data type, whatever their
                        // storage type.
                        if (editRow.Parameter.DataType.Equals(DataType.HOST_STRING))//host类型数据不能修改
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        // For all other columns only NotLink parameters are blocked; every other
                        // state, including unlisted values, allows editing.
                        switch (editRow.Parameter.ModifiedType)
                        {
                            case ModifiedType.NotLink:
                                canEdit = false;
                                break;
                            case ModifiedType.Normal://正常变量状态
                                break;
                            case ModifiedType.Upload://上传值变量状态
                                break;
                            case ModifiedType.Projected://预设值变量状态
                                break;
                            case ModifiedType.Modified://修改变量状态
                                break;
                            default:
                                break;
                        }
                        if (canEdit)
                        {
                            // In single-edit mode, the live value, string value and shown text are
                            // copied into the Setting* fields before the edit begins.
                            if (!viewModel.IsMultiDownload)
                            {
                                editRow.SettingStringValue = editRow.StringValue;
                                editRow.SettingValue = editRow.Value;
                                editRow.SettingValueText = editRow.ShowValue;
                            }
                            else
                            {
                                // In multi-download mode, starting an edit ticks the row, and the
                                // Setting* fields are left as they are.
                                if (!editRow.IsChecked)
                                {
                                    editRow.IsChecked = true;
                                }//批量下载模式下，编辑状态会被置为勾选
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 画面关闭处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EthercatCommunicationControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            {
                // IsUpdate is cleared when the control unloads and set again on Loaded, so it
                // follows whether the page is on screen.
                viewModel.IsUpdate = false;
            }
        }

        /// <summary>
        /// 画面打开处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EthercatCommunicationControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            {
                viewModel.IsUpdate = true;
            }
        }
        /// <summary>
        /// 表格滚动监听变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtherCatParamDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer != null && scrollViewer.DataContext is EthercatCommunicationParamControlViewModel)
            {
                _tryCatch.Invoke(DataGridScrollAction, sender,e);
            }
        }

        /// <summary>
        /// 根据滚动位置记录可见行范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridScrollAction(object sender, ScrollChangedEventArgs e)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            {
                // The offsets are truncated to ints and treated as row indices. For example,
                // offset 12.7 and viewport 20.0 give StartIndex 12 and EndIndex 32.
                int startIndex = (int)e.VerticalOffset;
                int endIndex = startIndex + (int)e.ViewportHeight;
                viewModel.StartIndex = startIndex;
                viewModel.EndIndex = endIndex;
            }
        }


        /// <summary>
        /// 监听准备结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtherCatParamDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (this.DataContext is EthercatCommunicationParamControlViewModel)
            {
                DataGrid dataGrid = sender as DataGrid;
                // The handler is always removed first, so repeated cell edits never attach it
                // twice. It is re-attached only on Commit, so a cancelled cell edit leaves no
                // RowEditEnding work.
                dataGrid.RowEditEnding -= EtherCatParamDataGrid_RowEditEnding;
                if (e.EditAction.Equals(DataGridEditAction.Commit))
                {
                    dataGrid.RowEditEnding += EtherCatParamDataGrid_RowEditEnding; 
                }
            }
        }

        /// <summary>
        /// 行编辑结束后，判断是否为显示类型更改
        /// 避免显示类型更改后，会直接影响到数据类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EtherCatParamDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var viewModel = this.DataContext as EthercatCommunicationParamControlViewModel;
            if (viewModel != null)
            {
                // The show type is read before CommitEdit and Refresh run, and it is passed to
                // WriteVarSetting as the old value.
                ShowType oldShowType = viewModel.EditRow.Parameter.ShowType;
               (sender as DataGrid).RowEditEnding -= EtherCatParamDataGrid_RowEditEnding;
                DataGrid dataGrid = sender as DataGrid;
                // The handler has already detached itself, so the row commit triggered here does
                // not re-enter it. It therefore runs once per committed cell edit.
                dataGrid.CommitEdit();
                // Refresh regenerates the rows, so LoadingRow reapplies row numbers and colours.
                dataGrid.Items.Refresh();
                _tryCatch.Invoke(viewModel.WriteVarSetting, oldShowType);
            }
        }
        #endregion
    }
}
