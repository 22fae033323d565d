/*
 * Code-behind for a DataGrid page whose rows are Variable items describing motor parameters.
 * Loading the page hands the module id to the view model and runs its load on the UI dispatcher.
 * Row colour and edit permission come from each parameter's ModifiedType. A committed cell edit
 * arms a one-shot row-end handler, which commits the row, refreshes the grid and has the view
 * model write the setting with the earlier show type.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Garrovel.ConfigData;
using Garrovel.MotorParam.ViewModels;
using Garrovel.ProjectData;
using Garrovel.UILibrary;

namespace Garrovel.MotorParam.Views
{
    /// <summary>
    /// MotorParamControl.xaml 的交互逻辑
    /// </summary>
    [PagePropertyAttribute(PageId = "E67F9641-9CAD-471C-9976-B97D7BA98E90")]
    public partial class MotorParamControl : ModulePageView
    {
        /// <summary>
        /// Every view-model call made by this page, both the load and the write, goes through this
        /// helper.
        /// </summary>
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();

        public MotorParamControl()
        {
            InitializeComponent();
        }

        public override void OnLoadPage(string moduleGuid)
        {
            if (DataContext is MotorParamControlViewModel viewModel)
            {
                viewModel.ModuleGuid = moduleGuid;
                // Dispatcher.Invoke runs synchronously on the UI thread, so OnLoadPage blocks
                // until LoadPage returns, even when called from another thread.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    () => { _tryCatch.Invoke(viewModel.LoadPage); });
            }
        }

        private void MotorParamDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (DataContext is MotorParamControlViewModel)
            {
                DataGridRow row = e.Row;
                var item = row.Item as Variable;
                // Only read-only rows turn gray; every other type, including any value not listed,
                // is drawn black.
                switch (item.Parameter.ModifiedType)
                {
                    case ModifiedType.PositionRW:
                    case ModifiedType.SpeedRW:
                    case ModifiedType.TorqueRW:
                    case ModifiedType.PositionSpeedTorqueRW:
                        row.Foreground = Brushes.Black;
                        break;
                    case ModifiedType.RO:
                        row.Foreground = Brushes.Gray;
                        break;
                    default:
                        row.Foreground = Brushes.Black;
                        break;
                }
            }
        }
        private void MotorParamDataGrid_BeginningEdit(object sender,
            DataGridBeginningEditEventArgs e)
        {

            if (DataContext is MotorParamControlViewModel viewModel)
            {
                var variable = e.Row.Item as Variable;
                // Stored so the later row-end handler knows which row's show type to read and
                // write.
                viewModel.EditRow = variable;
                // Rows already marked modified skip every check below, so their edit always
                // proceeds without ticking the box.
                if (!variable.IsModified)
                {
                    var isEditable = true;
                    // An edit in the 显示类型 column starts without the read-only check and without
                    // ticking the row.
                    if (e.Column.Header.Equals("显示类型"))
                        return;
                    // Only RO clears isEditable; the listed RW types and any unlisted value leave
                    // it true.
                    switch (variable.Parameter.ModifiedType)
                    {
                        case ModifiedType.RO:
                            isEditable = false;
                            break;
                        case ModifiedType.PositionRW:
                            break;
                        case ModifiedType.SpeedRW:
                            break;
                        case ModifiedType.TorqueRW:
                            break;
                        case ModifiedType.PositionSpeedTorqueRW:
                            break;
                    }

                    if (isEditable)
                    {
                        // Starting an allowed edit ticks the row's check box.
                        if (variable.IsChecked != true)
                            variable.IsChecked = true;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void MotorParamDataGrid_CellEditEnding(object sender,
            DataGridCellEditEndingEventArgs e)
        {
            if (DataContext is MotorParamControlViewModel)
            {
                var grid = sender as DataGrid;
                // Detaching first keeps the handler attached at most once; it is re-attached only
                // on a committed cell edit, so a cancelled edit does not lead to a write.
                grid.RowEditEnding -= MotorParamDataGrid_RowEditEnding;
                if (e.EditAction.Equals (DataGridEditAction.Commit))
                {
                    grid.RowEditEnding += MotorParamDataGrid_RowEditEnding;
                }
            }
        }


        private void MotorParamDataGrid_RowEditEnding(object sender,
            DataGridRowEditEndingEventArgs e)
        {
            if (DataContext is MotorParamControlViewModel viewModel && viewModel.EditRow != null)
            {
                // Read before CommitEdit and the refresh, so WriteVarSetting receives the show
                // type as it stood before this step.
                var oldShowType = viewModel.EditRow.Parameter.ShowType;
                (sender as DataGrid).RowEditEnding -= MotorParamDataGrid_RowEditEnding;
                var dataGrid = sender as DataGrid;
                dataGrid.CommitEdit();
                dataGrid.Items.Refresh();
                _tryCatch.Invoke<ShowType>(viewModel.WriteVarSetting, oldShowType);
            }
        }
    }
}
