/*
 * Code-behind for the parameter list grid, which turns user edits into writes through
 * ParameterListControlViewModel. BeginningEdit records the edited row and decides whether the cell
 * may be edited, and CellEditEnding attaches the RowEditEnding handler only for committed edits.
 * RowEditEnding then commits, refreshes and calls WriteVarSetting with the ShowType captured
 * earlier; CommitAndSave follows the same path on demand and then triggers the multi-write.
 * Scrolling reports the visible index range to the view model. Load and unload toggle IsUpdate and
 * save the exe configuration, and OnLoadPage applies the module id, the download mode and the row
 * style taken from the registry.
 */
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ParameterList.ViewModels;
using Garrovel.ProjectData;
using Garrovel.TranslatorLibrary;
using Garrovel.UILibrary;
using MahApps.Metro.Controls;
using System;
using System.Configuration;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// ParameterListControl.xaml 的互動邏輯
    /// </summary>
    [PageProperty(PageId = "8897D92B-355D-4D38-AC31-69F041B54123")]
    public partial class ParameterListControl
    {
        /// <summary>
        /// Holds the grid's cell style as it was when OnLoadPage ran, before any registry-selected
        /// style replaced it.
        /// </summary>
        private Style _originCellStyle = new Style();
        /// <summary>
        /// One helper instance routes every handler's view-model call in this control.
        /// </summary>
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();

        public ParameterListControl()
        {
            InitializeComponent();
        }

        // Commit the edit
        // Write the edited setting
        private void CommitAndSave(object sender, RoutedEventArgs e)
        {
            // 先完成當前的編輯
            ParameterListDataGrid.CommitEdit();

            // 在完成編輯後檢查驗證錯誤
            bool hasValidationErrorBeforeCommand;
            // HasCellValidationError is not public on DataGrid, so it is read by reflection; if
            // the property cannot be found, the grid is treated as having no errors.
            const BindingFlags bindingFlags =
                BindingFlags.Instance | 
                BindingFlags.NonPublic | 
                BindingFlags.FlattenHierarchy;
            var propertyInfo = 
                ParameterListDataGrid.GetType().GetProperty("HasCellValidationError", bindingFlags);
            if (propertyInfo != null)
            {
                hasValidationErrorBeforeCommand = (bool)propertyInfo.GetValue(ParameterListDataGrid, null);
            }
            else
            {
                hasValidationErrorBeforeCommand = false;
            }

            if (DataContext is ParameterListControlViewModel viewModel)
            {
                if (viewModel.EditRow != null && !hasValidationErrorBeforeCommand)
                {
                    // 保存原始的 ShowType 值
                    var originalValue = viewModel.EditRow.Parameter.ShowType;

                    // 確保在寫入前完全清除當前的編輯狀態
                    var dataGrid = ParameterListDataGrid;
                    // The edit is committed again and the items refreshed so the grid has no
                    // pending edit when the write runs.
                    dataGrid.CommitEdit();

                    // 重整 DataGrid 的顯示
                    dataGrid.Items.Refresh();

                    // 執行寫入操作
                    _tryCatch.Invoke<ShowType>(viewModel.WriteVarSetting, originalValue);
                    // The multi-write runs after the single-row write, and it also runs when no
                    // row was being edited; it never runs while a validation error is present.
                    viewModel.MultiWriteMenuItemCommand();
                }
                else if (viewModel.EditRow == null && !hasValidationErrorBeforeCommand)
                {
                    viewModel.MultiWriteMenuItemCommand();
                }
            }
        }

        private void DataGridLoadingRowAction(object sender, DataGridRowEventArgs e)
        {
            if (DataContext is ParameterListControlViewModel)
            {
                var dataGridRow = e.Row;
                // Zero-based index plus one, so headers read 1, 2, 3 and so on.
                dataGridRow.Header = dataGridRow.GetIndex() + 1; // 换成顺序显示

                if (dataGridRow.Item is Variable variable)
                {
                    // Every branch sets the colour explicitly, so a row never keeps a colour from
                    // an earlier load; only WriteOnly parameters are shown in gray.
                    switch (variable.Parameter.ModifiedType)
                    {
                        case ModifiedType.UpdateAndSave:
                        case ModifiedType.OnlyUpdate:
                        case ModifiedType.OnlySave:
                        case ModifiedType.NoUpdateAndSave:
                            dataGridRow.Foreground = Brushes.Black;
                            break;
                        case ModifiedType.WriteOnly:
                            dataGridRow.Foreground = Brushes.Gray;
                            break;
                        default:
                            dataGridRow.Foreground = Brushes.Black;
                            break;
                    }
                }
            }
        }

        private void DataGridScrollAction(object sender, ScrollChangedEventArgs e)
        {
            var offsetValue = e.VerticalOffset;
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                // The casts truncate, so an offset of 12.7 and a viewport height of 20.4 give
                // StartIndex 12 and EndIndex 32.
                var startIndex = (int)offsetValue;
                var endIndex = startIndex + (int)e.ViewportHeight;
                viewModel.StartIndex = startIndex;
                viewModel.EndIndex = endIndex;
            }
        }

        private void ParamListControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ParameterListControlViewModel viewModel)
            {
                // Paired with the Unloaded handler, which sets IsUpdate back to false.
                viewModel.IsUpdate = true;
            }
        }

        /// <summary>
        /// 處理密碼選擇框類型修改時間事件
        /// </summary>
        /// <param name="sender">指派事件處理器的物件，PasswordBox</param>
        /// <param name="e">事件處理器公用參數</param>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox passwordBox)
            {
                // 因為AlterationPassword selection 欄位使用樣版DataTemplate的顯示方式，因此無法直接事件綁定傳遞
                // 要利用與DataGrid進行GetBindingExpression來達成一般事件處理完整功能
                var dataGridRow = UIUtility.FindAncestor<DataGridRow>(passwordBox);
                if (dataGridRow != null)
                {
                    // The password is copied into SettingValueText on every change, so the value
                    // that is written later is the last text typed.
                    var variable = dataGridRow.Item as Variable;
                    if (variable != null)
                    {
                        variable.SettingValueText = passwordBox.Password;
                    }
                }
            }
        }

        // Begining Eidt -> Edit Cell
        // Edit Row -> Commit Setting
        private void ParameterListDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                var variable = e.Row.Item as Variable;
                var beginAction = true;
                // The row is recorded even when the edit is later cancelled below; CellEditEnding
                // clears it again for non-committed edits.
                viewModel.EditRow = variable;

                // 取得 ShowType 欄位的名稱
                var showTypeName = Translator.Translate("ParameterList_ShowType");

                // The column is found by its translated header text, so the ShowType column can
                // always be edited, even on WriteOnly rows.
                if (!e.Column.Header.Equals(showTypeName))
                {
                    // Only WriteOnly blocks editing; any ModifiedType value not listed leaves
                    // beginAction true.
                    switch (variable.Parameter.ModifiedType)
                    {
                        // 不能修改
                        case ModifiedType.WriteOnly:
                            beginAction = false;
                            break;
                        case ModifiedType.UpdateAndSave:
                        case ModifiedType.OnlyUpdate:
                        case ModifiedType.OnlySave:
                        case ModifiedType.NoUpdateAndSave:
                            break;
                    }

                    if (beginAction)
                    {
                        if (!viewModel.IsMultiDownload)
                        {
                            // In single-write mode, the editor starts from the live values, so the
                            // setting fields begin equal to what is currently shown.
                            variable.SettingStringValue = variable.StringValue;
                            variable.SettingValue = variable.Value;
                            variable.SettingValueText = variable.ShowValue;
                        }
                        else
                        {
                            if (!variable.IsChecked)
                            {
                                // In multi-download mode, editing a cell only marks the row as
                                // checked for the batch; the setting fields are left as they are.
                                variable.IsChecked = true;
                            }
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void ParameterListDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                var dataGrid = sender as DataGrid;
                // Removing the handler first and adding it back only on Commit keeps at most one
                // subscription, so one row edit cannot trigger several writes.
                dataGrid.RowEditEnding -= ParameterListDataGrid_RowEditEnding;
                if (e.EditAction.Equals(DataGridEditAction.Commit))
                {
                    dataGrid.RowEditEnding += ParameterListDataGrid_RowEditEnding;
                }
                else
                {
                    // A cancelled cell edit clears EditRow and leaves RowEditEnding unsubscribed,
                    // so no write follows.
                    viewModel.EditRow = null;
                }
            }
        }

        private void ParameterListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            _tryCatch.Invoke(DataGridLoadingRowAction, sender, e);
        }

        // 當結束編輯後會進行修改的動作
        // 邏輯如下：
        //  1.使用者在DataGrid進行參數修改
        //      若ShowType為Selection進行寫入(有操作真實PLC)
        //      則ShowType為Number寫入
        private void ParameterListDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (this.DataContext is ParameterListControlViewModel viewModel)
            {
                // 保存原始的 ShowType 值
                var originalShowType = viewModel.EditRow.Parameter.ShowType;

                if (sender is DataGrid dataGrid)
                {
                    // 先移除事件處理器，避免遞歸調用
                    dataGrid.RowEditEnding -= ParameterListDataGrid_RowEditEnding;

                    // 確保正確提交編輯狀態
                    dataGrid.CommitEdit();

                    // 在無編輯狀態下刷新 DataGrid
                    dataGrid.Items.Refresh();

                    // 執行參數寫入操作; a cancelled row edit writes nothing.
                    if (e.EditAction == DataGridEditAction.Commit)
                        _tryCatch.Invoke(viewModel.WriteVarSetting, originalShowType);
                }
            }
        }

        // 處理事件：Grid 滾動事件
        private void ParameterListDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollEvent's Source
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.DataContext is ParameterListControlViewModel)
            {
                // The check above lets through only events whose ScrollViewer has this view model
                // as its DataContext; ScrollChanged from scroll viewers nested inside rows or
                // cells, which have other DataContexts, is ignored.
                _tryCatch.Invoke(DataGridScrollAction, sender, e);
            }
        }

        private void ParamListControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Settings are saved before updates stop and the flyout is closed.
            _tryCatch.Invoke(SaveSetting);
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                viewModel.IsUpdate = false;
                _tryCatch.Invoke(viewModel.CloseFlyout);
            }
        }

        private static void SaveSetting()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // After saving, appSettings is refreshed so later reads through ConfigurationManager
            // pick up the saved file rather than the cached section.
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// 在TreeView右鍵點擊時讓該Item取得焦點
        /// </summary>
        /// <param name="sender">TreeViewItem物件</param>
        /// <param name="e">事件處理器公用參數</param>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = UIUtility.GetParentObject<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                // Giving focus before any context menu opens makes the right-clicked item the
                // current one; marking the event handled stops the press from being processed
                // further.
                item.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 關閉時觸發事件
        /// </summary>
        public override void OnClosed()
        {
            _tryCatch.Invoke(SaveSetting);
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                // Same save step as Unloaded, followed by the view model's project-close handling.
                _tryCatch.Invoke(viewModel.OnCloseProject);
            }
        }

        /// <summary>
        /// 載入時觸發事件
        /// </summary>
        /// <param name="moduleGuid">模組代碼</param>
        public override void OnLoadPage(string moduleGuid)
        {
            if (DataContext is ParameterListControlViewModel viewModel)
            {
                // 先設定模組代碼，以利後續的API調用
                viewModel.ModuleGuid = moduleGuid;

                // 在應用程式執行緒上的UI綁定操作 (修正 routine 會因為過慢產至閃爍的問題)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke blocks until LoadPage has finished on the application
                    // thread, so IsUpdate and the download mode below are set only after the page
                    // data is loaded.
                    _tryCatch.Invoke(viewModel.LoadPage, Dispatcher);
                });

                viewModel.IsUpdate = true;
                // Default Multiple Data Download
                var multiWriteKey = RegistryManager.GetMultiWriteKey();
                if (!string.IsNullOrEmpty(multiWriteKey))
                {
                    // An empty or missing registry key leaves the view model's current download
                    // mode unchanged.
                    viewModel.SwitchDownloadMode(multiWriteKey);
                }
            }

            // 清除原本顏色換藍色的部分
            _originCellStyle = ParameterListDataGrid.CellStyle;
            // If the background setting is present but has no "NewRowColor" entry, neither the
            // styles nor ChangeBackGround are touched; only a missing setting sets
            // ChangeBackGround to false.
            if (RegistryManager.GetListBackground() != null)
            {
                if (RegistryManager.GetListBackground().Contains("NewRowColor"))
                {
                    ParameterListDataGrid.RowStyle = FindResource("NewRowColor") as Style;
                    ParameterListDataGrid.CellStyle = FindResource("CellColorChange") as Style;
                    if (this.DataContext is ParameterListControlViewModel resourcedata)
                    {
                        resourcedata.ChangeBackGround = true;
                    }
                }
            }
            else
            {
                if (this.DataContext is ParameterListControlViewModel resourcedata)
                {
                    resourcedata.ChangeBackGround = false;
                }
            }
        }
    }
}
