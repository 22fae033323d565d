/*
 * Drives the parameter list page of one module. Load builds a ParameterListManager for ModuleGuid,
 * lists the group tree and starts a ReadParamTask with this view model as its data. Selecting a
 * tree node refills DataList through SearchData. StartIndex, EndIndex and IsUpdate, set from
 * outside, limit which rows OnExecuteReadParam reads. Tool commands are dispatched by name in
 * RunTool, and jobs that need another window pass their data through ParamTransferEvent before
 * that window's dialog is shown. OnCloseProject stops the task and drops the Save subscription
 * taken in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.Views;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;
using Garrovel.UILibrary;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace Garrovel.ParameterList.ViewModels
{
    /// <summary>
    /// The parameter list page of one module: the group tree, the rows of the chosen group, their
    /// edit and write, the refresh of the visible rows, the file and drive jobs and the custom
    /// groups. Methods that show a window or a dialog are kept apart from the work they start.
    /// </summary>
    public class ParameterListControlViewModel : BindableBase
    {
        /// <summary>
        /// SwitchDownloadMode compares the tool name with this text, so any other tool name that
        /// RunTool does not match turns multi-download off.
        /// </summary>
        public const string MultiDownloadMode = "multi";

        private readonly IContainerExtension _container;
        private readonly IEventAggregator _ea;
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();
        /// <summary>
        /// The subscription is made with keepSubscriberReferenceAlive set to true, so this view
        /// model stays subscribed, and reachable, until OnCloseProject unsubscribes.
        /// </summary>
        private readonly SubscriptionToken _saveToken;
        private IProjectAgent _projectAgent;
        private ReadParamTask _readParamTask;
        private Variable _editRow;
        /// <summary>
        /// The display type of the row when EditRow was last set to a non-null value;
        /// WriteVarSetting compares against it.
        /// </summary>
        private ShowType _editShowType;
        private string _searchKey;
        private bool _isMultiDownload;
        private bool _changeBackGround;

        public ParameterListControlViewModel(IContainerExtension container, IEventAggregator ea)
        {
            _container = container;
            _ea = ea;
            _saveToken = _ea.GetEvent<ParamTransferEvent>().Subscribe(OnSave, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.Save));
        }

        public string ModuleGuid { get; set; }
        public ParameterListManager ParameterListManager { get; private set; }
        public ObservableCollection<ParameterGroupEntity> GroupList { get; } = new ObservableCollection<ParameterGroupEntity>();
        public ObservableCollection<Variable> DataList { get; } = new ObservableCollection<Variable>();
        public ColumnVisibleModel ColumnVisibleModel { get; } = new ColumnVisibleModel();
        public List<DictionaryEntity> OtherModules { get; private set; }
        public ParameterGroupEntity SelectedGroup { get; private set; }
        /// <summary>
        /// The id string that SearchData passes to the manager. Root entries carry their enum value
        /// as text; for example, the all-parameters root is "-7".
        /// </summary>
        public string CurrentGroupId { get; set; }
        public bool IsUpdate { get; set; }
        /// <summary>
        /// StartIndex and EndIndex are inclusive indices into DataList of the rows to read from the
        /// drive.
        /// </summary>
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }

        public string SearchKey
        {
            get => _searchKey;
            set
            {
                // SearchData runs only when the key really changes, because SetProperty returns
                // false for an equal value.
                if (SetProperty(ref _searchKey, value)) SearchData();
            }
        }

        public bool IsMultiDownload { get => _isMultiDownload; private set => SetProperty(ref _isMultiDownload, value); }
        public bool ChangeBackGround { get => _changeBackGround; set => SetProperty(ref _changeBackGround, value); }

        /// <summary>
        /// The row being edited; its display type at the start of the edit is kept.
        /// </summary>
        public Variable EditRow
        {
            get => _editRow;
            set
            {
                _editRow = value;
                // Setting null keeps the last display type.
                if (value != null) _editShowType = value.Parameter.ShowType;
            }
        }

        public ICommand ToolCommand => new UIDelegateCommand<string>(p => _tryCatch.Invoke(RunTool, p));
        /// <summary>
        /// The parameter is taken as the grid's selected items. Only the Variable rows among them
        /// become the new group's members, and a parameter that is not a list gives null.
        /// </summary>
        public ICommand AddCustomGroupCommand => new UIDelegateCommand<object>(p => _tryCatch.Invoke<ParameterGroupEntity, List<Variable>>(OpenCustomWindow, null, (p as IList)?.OfType<Variable>().ToList()));
        public ICommand CopyCustomGroupsCommand => new UIDelegateCommand<string>(p => _tryCatch.Invoke(CopyCustomGroups, p));
        /// <summary>
        /// A parameter that is not a Variable becomes null, which ExpandVariable ignores.
        /// </summary>
        public ICommand ExpandCommand => new UIDelegateCommand<object>(p => _tryCatch.Invoke<Variable, bool>(ExpandVariable, p as Variable, true));
        public ICommand CollapseCommand => new UIDelegateCommand<object>(p => _tryCatch.Invoke<Variable, bool>(ExpandVariable, p as Variable, false));

        public void LoadPage(Dispatcher dispatcher)
        {
            Load();
        }

        /// <summary>
        /// Opens the module's parameters with every group listed and starts the refresh.
        /// </summary>
        public void Load()
        {
            _projectAgent = ProjectAgentContainer.ProjectAgent;
            ParameterListManager = new ParameterListManager(ModuleGuid);
            // The modules other than this one are the targets offered for copying custom groups.
            OtherModules = _projectAgent.ModuleAgent.GetModules().Where(m => m.Guid != ModuleGuid)
                .Select(m => new DictionaryEntity { Id = m.Guid, Name = m.Name }).ToList();
            LoadGroups(null);
            // A task left from an earlier Load is stopped before it is replaced.
            _readParamTask?.Stop(false, 0);
            _readParamTask = new ReadParamTask();
            _readParamTask.SetData(this);
            _readParamTask.SetTimeInterval(500);
            _readParamTask.SetPriority(ThreadPriority.BelowNormal);
            _readParamTask.Start(true);
        }

        /// <summary>
        /// Builds the tree (all parameters by group, custom groups, differing from factory,
        /// modified) and selects the group with the id, or all parameters.
        /// </summary>
        private void LoadGroups(string selectedId)
        {
            GroupList.Clear();
            // The all-parameters root uses the ALL id with the System name, and each system group
            // becomes a child by its own id and name.
            var system = CreateGroup(ParameterListEnum.ALL, ParameterListEnum.System);
            ParameterListManager.SysVarGroups.ForEach(g => system.Children.Add(CreateGroup(g.Id, g.Name)));
            var custom = CreateGroup(ParameterListEnum.Custom, ParameterListEnum.Custom);
            ParameterListManager.CustomVarGroups.ForEach(g => custom.Children.Add(CreateGroup(g.Id, g.Name)));
            // The roots are added in this order: all parameters, custom, differing from factory
            // (DIF id), modified. Setting IsSelected afterwards fires the node handler from
            // CreateGroup, which fills DataList; an unknown or null id falls back to the
            // all-parameters root.
            GroupList.AddRange(new[] { system, custom, CreateGroup(ParameterListEnum.DIF, ParameterListEnum.DifFactory), CreateGroup(ParameterListEnum.Modify, ParameterListEnum.Modify) });
            (GroupList.Concat(GroupList.SelectMany(g => g.Children)).FirstOrDefault(g => g.Id == selectedId) ?? system).IsSelected = true;
        }

        private ParameterGroupEntity CreateGroup(ParameterListEnum id, ParameterListEnum name)
        {
            // The id is the enum's integer as text and the name is its description; for example,
            // DIF gives "-6".
            return CreateGroup(((int)id).ToString(), name.GetDescription(ParameterListEnumDescriptionHelper.GetParameterListEnumDescription));
        }

        private ParameterGroupEntity CreateGroup(string id, string name)
        {
            var group = new ParameterGroupEntity { Id = id, Name = name };
            // The handler reacts to any property change but acts only while IsSelected is true.
            // Deselecting a node leaves SelectedGroup and CurrentGroupId as they were.
            group.PropertyChanged += (s, e) =>
            {
                if (!group.IsSelected) return;
                SelectedGroup = group;
                CurrentGroupId = group.Id;
                SearchData();
            };
            return group;
        }

        public void SearchData()
        {
            // Nothing happens before Load or before any group has been selected.
            if (ParameterListManager == null || CurrentGroupId == null) return;
            DataList.Clear();
            DataList.AddRange(ParameterListManager.SearchDataList(CurrentGroupId, SearchKey, ColumnVisibleModel.IsCheckedAddress == true));
        }

        /// <summary>
        /// Run by ReadParamTask: while the page is shown, reads the visible rows from the drive.
        /// </summary>
        public void OnExecuteReadParam()
        {
            // Reads stop while IsUpdate is false, as during the compare and after OnCloseProject,
            // and before Load.
            if (!IsUpdate || _projectAgent == null) return;
            _tryCatch.Invoke(() =>
            {
                // A snapshot of the rows, so the loop works on a fixed array even if DataList
                // changes meanwhile.
                var rows = DataList.ToArray();
                // The range is clamped to the array: with StartIndex -3, EndIndex 12 and 10 rows,
                // rows 0 to 9 are read. An EndIndex below StartIndex reads nothing.
                for (var i = Math.Max(StartIndex, 0); i <= EndIndex && i < rows.Length; i++)
                {
                    _projectAgent.VarManagerAgent.ReadVar(ModuleGuid, rows[i].Address, false);
                }
            });
        }

        /// <summary>
        /// Ends the edit of EditRow: a new display type is stored without a drive write; otherwise
        /// the edited text is written (in multi-download mode the row is only checked).
        /// </summary>
        public void WriteVarSetting(ShowType oldShowType)
        {
            var variable = EditRow;
            // EditRow is cleared first, so a repeated call for the same edit returns at once.
            EditRow = null;
            if (variable == null) return;
            // The grid may commit the display type before the row ends, so the type at the start
            // of the edit counts too.
            if (variable.Parameter.ShowType != oldShowType || variable.Parameter.ShowType != _editShowType)
            {
                // A display-type change ends the edit here: the manager stores the type and the
                // row's shown text is rebuilt, with no write to the drive.
                ParameterListManager.UpdateShowType(variable);
                variable.ShowValue = variable.ShowValueConvert(false);
                return;
            }
            // The mode is checked first, so in multi-download mode TakeSettingText is not called
            // at all. A text it refuses is not written either.
            if (IsMultiDownload || !variable.TakeSettingText()) return;
            ParameterListManager.WriteParameter(variable);
        }

        public void SwitchDownloadMode(string mode)
        {
            IsMultiDownload = MultiDownloadMode.Equals(mode);
        }

        public List<Variable> GetCheckedVariables()
        {
            // Only rows in the current DataList count, so checked rows of another group, or rows
            // the search hides, are left out.
            return DataList.Where(v => v.IsChecked).ToList();
        }

        /// <summary>
        /// In multi-download mode, asks for one value for all checked rows.
        /// </summary>
        public void MultiWriteMenuItemCommand()
        {
            var variables = GetCheckedVariables();
            if (!IsMultiDownload || !variables.Any()) return;
            // The window is resolved by name and then cast, so that name must be registered as a
            // MultiWriteWindow.
            var window = (MultiWriteWindow)_container.Resolve<WindowBase>(CommonHelper.MultiWriteWindow);
            window.Init(this, variables);
            window.ShowDialog();
            // The check marks are cleared after the dialog closes, whatever was done in it.
            variables.ForEach(v => v.IsChecked = false);
        }

        /// <summary>
        /// Shows or hides the members of an array or struct row right below it.
        /// </summary>
        public void ExpandVariable(Variable variable, bool expand)
        {
            // Null members mean the row has no members, and nothing changes.
            var members = variable == null ? null : ParameterListManager.GetArrayVariables(variable.Parameter.Id);
            if (members == null) return;
            // The members are removed first, so collapsing hides them and expanding twice does not
            // add them twice.
            members.ForEach(m => DataList.Remove(m));
            var index = DataList.IndexOf(variable);
            // If the row is not in DataList, its index is -1 and the members are only removed. For
            // a row at index 4 with three members, the members go to 5, 6 and 7.
            for (var i = 0; expand && index >= 0 && i < members.Count; i++)
            {
                DataList.Insert(index + 1 + i, members[i]);
            }
        }

        private void RunTool(string tool)
        {
            switch (tool)
            {
                case "upload":
                    UploadFromDrive();
                    break;
                case "download":
                    DownloadToDrive();
                    break;
                case "export":
                    ExportToFile();
                    break;
                case "restore":
                    RestoreFactoryDefaults();
                    break;
                case "compare":
                    OpenCompareWindow();
                    break;
                case "viewsetting":
                    OpenViewSettingWindow();
                    break;
                case CommonHelper.AddCommandParameter:
                    OpenCustomWindow(null, null);
                    break;
                case CommonHelper.ModifyCommandParameter:
                    // Modify and delete act only when a custom group is selected, and delete asks
                    // for confirmation first.
                    if (SelectedGroup != null && ParameterListManager.IsCustomGroup(SelectedGroup.Id)) OpenCustomWindow(SelectedGroup, null);
                    break;
                case CommonHelper.DeleteCommandParameter:
                    if (SelectedGroup != null && ParameterListManager.IsCustomGroup(SelectedGroup.Id) && Confirm(CommonHelper.DialogTitleDelete, CommonHelper.DialogMessageDelete)) DeleteCustomGroup();
                    break;
                case "clear":
                    if (Confirm(CommonHelper.ClearCustomGroup_title, CommonHelper.ClearCustomGroup_msg)) ClearCustomGroups();
                    break;
                default:
                    // Tool names that are not matched above are taken as download modes.
                    SwitchDownloadMode(tool);
                    break;
            }
        }

        private static bool Confirm(string title, string message)
        {
            // Only OK counts; Cancel or closing the box counts as a refusal.
            return MessageBox.Show(message, title, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
        }

        /// <summary>
        /// The message that stops an upload of these rows (offline, none offered, none chosen),
        /// or null.
        /// </summary>
        public string CheckUpload(ICollection<Variable> variables, bool isChosen)
        {
            // Offline is checked before the row count, so an empty list on an offline drive
            // reports offline.
            if (!ParameterListManager.IsOnline()) return CommonHelper.DialogMessageUpload_offline;
            if (!variables.Any()) return isChosen ? CommonHelper.DialogMessageUpload_noParams_check : CommonHelper.DialogMessageUpload_noParams;
            return null;
        }

        private void UploadFromDrive()
        {
            // The first check runs on all shown rows, before the select window opens with this
            // view model as its data.
            var message = CheckUpload(DataList, false);
            if (message == null)
            {
                var select = (UploadSelectWindow)_container.Resolve<WindowBase>(CommonHelper.UploadSelectWindow);
                select.DataContext = this;
                // Cancelling the select window returns without any message box.
                if (select.ShowDialog() != true) return;
                message = CheckUpload(select.ChosenVariables, true);
                if (message == null)
                {
                    var window = _container.Resolve<WindowBase>(CommonHelper.ProgressWindow);
                    // Published before ShowDialog, because the dialog blocks. The progress
                    // window's view model receives the chosen addresses and the window it must
                    // close.
                    _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent
                    {
                        Data = new Tuple<string, ParameterListManager, ParameterCompareWindowViewModel, IList<uint>, WindowBase>(CommonHelper.UploadString, ParameterListManager, null, select.ChosenVariables.Select(v => v.Address).ToList(), window),
                        TransferType = TransferType.DeviceUpload
                    });
                    window.ShowDialog();
                    // Once the dialog has closed, the result is read from the window's view model.
                    message = ((ProgressWindowViewModel)window.DataContext).Result ? CommonHelper.Success : CommonHelper.FailureRecordTitle;
                }
            }
            MessageBox.Show(message, CommonHelper.DialogTitleUpload);
        }

        /// <summary>
        /// Writes a parameter file's values to the drive; a file of another drive model is refused.
        /// </summary>
        public string Download(string fileName)
        {
            if (!ParameterListManager.IsOnline()) return CommonHelper.DialogMessageDownload_offline;
            // The file's electronic tag must match the module's, as judged by
            // UtilHelper.IsMatchedDevice, before anything is written.
            if (!UtilHelper.IsMatchedDevice(ParameterListManager.ReadParamFromFile(fileName).ElectronicTag, ParameterListManager.GetElectronicTag())) return CommonHelper.DialogMessageDownload_fileIsNotMatched;
            return ParameterListManager.Download(fileName) ? CommonHelper.Success : CommonHelper.FailureRecordTitle;
        }

        private void DownloadToDrive()
        {
            var dialog = new OpenFileDialog { Filter = CommonHelper.Filter };
            // Cancelling the file dialog shows nothing.
            if (dialog.ShowDialog() != true) return;
            MessageBox.Show(Download(dialog.FileName), CommonHelper.DialogTitleDownload);
        }

        /// <summary>
        /// Writes the shown rows to a parameter file (.xlsx, .json or binary by its extension).
        /// </summary>
        public string Export(string fileName)
        {
            if (!DataList.Any()) return CommonHelper.DialogMessageExport_noParams;
            // The file takes the ids of the shown rows, so it follows the current group and search
            // key.
            ParameterListManager.Export(fileName, DataList.Select(v => v.Parameter.Id).ToList());
            return CommonHelper.DialogMessageExport_success;
        }

        private void ExportToFile()
        {
            var dialog = new SaveFileDialog { Filter = CommonHelper.Filter };
            // A cancelled save dialog still shows a message, the no-file one.
            MessageBox.Show(dialog.ShowDialog() == true ? Export(dialog.FileName) : CommonHelper.DialogMessageExport_noFile, CommonHelper.DialogTitleExport);
        }

        /// <summary>
        /// Writes the restore function variable and reads the restored values back.
        /// </summary>
        public string RestoreFactory()
        {
            if (!ParameterListManager.IsOnline()) return CommonHelper.DialogMessageReset_offline;
            // A failed restore skips the read-back.
            if (!ParameterListManager.RestoreFactory()) return CommonHelper.DialogMessageReset_failed;
            // Reads back every system parameter, not only the shown rows.
            ParameterListManager.Upload(ParameterListManager.SysParameterList.Select(v => v.Address).ToList());
            return CommonHelper.DialogMessageReset_success;
        }

        private void RestoreFactoryDefaults()
        {
            if (Confirm(CommonHelper.DialogTitleReset, CommonHelper.DialogMessageReset_tips)) MessageBox.Show(RestoreFactory(), CommonHelper.DialogTitleReset);
        }

        private void OpenCompareWindow()
        {
            // Drive reads are turned off before the compare window opens and are not turned back
            // on here.
            IsUpdate = false;
            var window = _container.Resolve<WindowBase>(CommonHelper.ParameterCompareWindow);
            // Published before ShowDialog, so that the compare window's view model has the
            // manager, its window and this page before the window appears.
            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent
            {
                Data = new Tuple<ParameterListManager, WindowBase, ParameterListControlViewModel>(ParameterListManager, window, this),
                TransferType = TransferType.ParameterCompareOpenWindow
            });
            window.ShowDialog();
        }

        private void OpenViewSettingWindow()
        {
            var window = (ViewSettingWindow)_container.Resolve<WindowBase>(CommonHelper.ViewSettingWindow);
            window.InitUI(this);
            window.ShowDialog();
        }

        /// <summary>
        /// Opens the custom group window: to edit the group, or for a new group with the rows.
        /// </summary>
        private void OpenCustomWindow(ParameterGroupEntity group, List<Variable> variables)
        {
            var window = _container.Resolve<WindowBase>(CommonHelper.CustomParameterWindow);
            // The tuple shape tells the two cases apart: an edit puts the group first, while a new
            // group puts the manager first and passes the rows last.
            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent
            {
                Data = group != null ? (object)new Tuple<ParameterGroupEntity, ParameterListManager, WindowBase>(group, ParameterListManager, window)
                    : new Tuple<ParameterListManager, WindowBase, List<Variable>>(ParameterListManager, window, variables),
                TransferType = TransferType.LoadParam
            });
            window.ShowDialog();
        }

        /// <summary>
        /// A group saved in the custom group window of this module: added, or put in place of the
        /// old one, then listed and selected.
        /// </summary>
        private void OnSave(ParamTransferEvent msg)
        {
            // The tuple carries the old group, the new group, the members and the module guid.
            // Saves for another module, and saves that arrive before Load, are ignored.
            if (!(msg.Data is Tuple<ParameterGroupEntity, ParameterGroupEntity, List<Variable>, string> data) || ParameterListManager == null || !ParameterListManager.IsModuleGuid(data.Item4)) return;
            // A null old group means the saved group is new.
            if (data.Item1 == null)
            {
                ParameterListManager.AddCustomVarGroup(data.Item2, data.Item3);
            }
            else
            {
                ParameterListManager.UpdateCustomVarGroup(data.Item1, data.Item2, data.Item3);
            }
            // The tree is rebuilt and the saved group is selected by its new id, which refills
            // DataList.
            LoadGroups(data.Item2.Id);
        }

        public void DeleteCustomGroup()
        {
            // RunTool calls this only after it has checked that the selection is a custom group.
            // Rebuilding with null then selects all parameters.
            ParameterListManager.RemoveCustomVarGroup(SelectedGroup.Id, SelectedGroup.Name);
            LoadGroups(null);
        }

        public void ClearCustomGroups()
        {
            ParameterListManager.ClearCustomGroup();
            LoadGroups(null);
        }

        public void CopyCustomGroups(string moduleGuid)
        {
            // Copies this module's custom groups to the module with the given guid; OtherModules
            // lists the candidates.
            ParameterListManager.CopyInverters(ParameterListManager.CustomVarGroups, moduleGuid);
        }

        public void CloseFlyout()
        {
            // Does nothing unless the main window is a MetroWindow holding a Flyout of that name.
            if (Application.Current?.MainWindow is MetroWindow window && window.FindName(CommonHelper.Flyout_GarrovelSettingsFlyout) is Flyout flyout)
            {
                flyout.IsOpen = false;
            }
        }

        public void OnCloseProject()
        {
            IsUpdate = false;
            // The task is stopped and the Save subscription dropped, so no reads or saves reach
            // this view model afterwards.
            _readParamTask?.Stop(false, 0);
            _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_saveToken);
        }
    }
}
