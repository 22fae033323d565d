using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garrovel.BootInfoAgent;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;

namespace Garrovel.EthercatCommunicationParam.ViewModels
{
    /// <summary>
    /// The EtherCAT communication parameters of one module: the rows in view are read again while
    /// IsUpdate is set; an edited row is written at once, or in multi-download mode checked and
    /// written by Download.
    /// </summary>
    public class EthercatCommunicationParamControlViewModel : ModuleDataContextBase
    {
        private const string EtherCatGroupId = "EtherCAT";
        private readonly IContainerExtension _container;
        private readonly IEventAggregator _ea;
        private readonly ReadParamTask _readParamTask;
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();
        private List<Variable> _allParams = new List<Variable>();
        private Variable _editRow;
        private DataType _editDataType;
        private ObservableCollection<Variable> _etherCatParams = new ObservableCollection<Variable>();
        private volatile bool _isUpdate;
        private bool _isReading;
        private bool _isMultiDownload;
        private string _searchText;
        private string _message;

        public EthercatCommunicationParamControlViewModel(IContainerExtension container, IEventAggregator eventAggregator)
        {
            _container = container;
            _ea = eventAggregator;
            _readParamTask = new ReadParamTask(this);
            _readParamTask.SetTimeInterval(500);
            this.UploadCommand = new UIDelegateCommand<object>(p => Upload());
            this.DownloadCommand = new UIDelegateCommand<object>(p => DownloadSelected());
            this.CompareCommand = new UIDelegateCommand<object>(p => OpenCompareWindow());
        }

        /// <summary>
        /// The rows shown (those matching SearchText); a new collection replaces it on every change.
        /// </summary>
        public ObservableCollection<Variable> EtherCatParams
        {
            get { return _etherCatParams; }
            private set { SetProperty(ref _etherCatParams, value); }
        }

        /// <summary>
        /// The row being edited; its data type at the start of the edit tells a data type change,
        /// which writes nothing, from an edit of the setting.
        /// </summary>
        public Variable EditRow
        {
            get { return _editRow; }
            set
            {
                _editRow = value;
                _editDataType = value?.Parameter.DataType ?? default;
            }
        }

        /// <summary>
        /// Set while the page is shown and no dialog of it is open.
        /// </summary>
        public bool IsUpdate
        {
            get { return _isUpdate; }
            set { _isUpdate = value; }
        }

        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public ICommand UploadCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand CompareCommand { get; }

        public bool IsMultiDownload
        {
            get { return _isMultiDownload; }
            set { SetProperty(ref _isMultiDownload, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value);
                Search();
            }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Lists the module's EtherCAT group with the drive's values; each setting starts at its
        /// value. The rows are filled on the calling (UI) thread, so the page's dispatcher is not
        /// needed here.
        /// </summary>
        public void LoadPage(object dispatcher)
        {
            var varManagerAgent = ProjectAgentContainer.ProjectAgent.VarManagerAgent;
            var group = varManagerAgent.GetVarManager(this.ModuleGuid)?.GetVariableGroup(EtherCatGroupId);
            _allParams = group?.CollectionById.Values.ToList() ?? new List<Variable>();
            foreach (var variable in _allParams)
            {
                _ = varManagerAgent.ReadVar(this.ModuleGuid, variable.Address, false);
                variable.SettingValue = variable.Value;
                variable.SettingStringValue = variable.StringValue;
                variable.SettingValueText = variable.ShowValue;
            }
            Search();
            if (!_isReading)
            {
                _readParamTask.Start(true);
                _isReading = true;
            }
        }

        public void OnCloseProject()
        {
            _readParamTask.Stop(false, 0);
            _isReading = false;
            this.IsUpdate = false;
            _allParams = new List<Variable>();
            this.EtherCatParams = new ObservableCollection<Variable>();
        }

        /// <summary>
        /// A changed display type is kept for the drive model and the row is shown in it; otherwise,
        /// unless in multi-download mode or the data type was changed, the edited setting is
        /// written to the drive.
        /// </summary>
        public void WriteVarSetting(ShowType oldShowType)
        {
            var variable = this.EditRow;
            if (variable.Parameter.ShowType != oldShowType)
            {
                var module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(this.ModuleGuid);
                _ = BootInfoAgentContainer.DeviceInfoAgent.ModifyParameterShowType(module.ElectronicTag, module.Version, variable.Address, variable.Parameter.ShowType);
                variable.ShowValue = variable.ShowValueConvert();
                variable.SettingValueText = variable.ShowValueConvert(true);
                return;
            }
            if (!this.IsMultiDownload && variable.Parameter.DataType == _editDataType)
            {
                _ = WriteSetting(variable);
            }
        }

        /// <summary>
        /// Reads every listed parameter from the drive.
        /// </summary>
        public bool Upload()
        {
            var ok = ProjectAgentContainer.ProjectAgent.VarManagerAgent.Upload(this.ModuleGuid, this.EtherCatParams.Select(v => v.Address).ToArray());
            this.Message = ok ? "上传成功！" : "上传失败！";
            return ok;
        }

        /// <summary>
        /// Writes the parameter file's values of this page's parameters to the drive; a file that
        /// is no parameter file is refused.
        /// </summary>
        public bool Download(string fileName)
        {
            var ok = _tryCatch.Invoke(() => ProjectAgentContainer.ProjectAgent.VarManagerAgent.Download(fileName, _allParams.Select(v => v.Address).ToArray(), this.ModuleGuid));
            this.Message = ok ? "下载成功！" : "下载失败！";
            return ok;
        }

        /// <summary>
        /// Writes the settings of the checked rows; a row written is unchecked.
        /// </summary>
        public bool DownloadChecked()
        {
            var ok = true;
            foreach (var variable in _allParams.Where(v => v.IsChecked))
            {
                if (WriteSetting(variable))
                {
                    variable.IsChecked = false;
                }
                else
                {
                    ok = false;
                }
            }
            this.Message = ok ? "下载成功！" : "下载失败！";
            return ok;
        }

        /// <summary>
        /// Reads the rows in view (StartIndex to EndIndex) while IsUpdate is set.
        /// </summary>
        public void OnExecuteReadParam()
        {
            var rows = this.EtherCatParams;
            for (var i = Math.Max(0, this.StartIndex); this.IsUpdate && i <= this.EndIndex && i < rows.Count; i++)
            {
                _ = ProjectAgentContainer.ProjectAgent.VarManagerAgent.ReadVar(this.ModuleGuid, rows[i].Address, false);
            }
        }

        private void Search()
        {
            var text = this.SearchText?.Trim();
            this.EtherCatParams = new ObservableCollection<Variable>(string.IsNullOrEmpty(text) ? _allParams : _allParams.Where(v =>
                v.Parameter.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || v.Parameter.ParameterId.Contains(text, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Writes the row's setting text (a text that is no value of the parameter is not written)
        /// and reads it back.
        /// </summary>
        private bool WriteSetting(Variable variable)
        {
            var varManagerAgent = ProjectAgentContainer.ProjectAgent.VarManagerAgent;
            if (!variable.TakeSettingText())
            {
                return false;
            }
            return variable.IsString
                ? varManagerAgent.WriteVar(this.ModuleGuid, variable.Address, variable.SettingStringValue, true)
                : varManagerAgent.WriteVar(this.ModuleGuid, variable.Address, variable.SettingValue, true);
        }

        private void DownloadSelected()
        {
            if (this.IsMultiDownload)
            {
                _ = DownloadChecked();
                return;
            }
            var openFile = new OpenFileDialog { Filter = "Json文件(*.json)|*.json|二进制文件(*.dat)|*.dat|所有文件(*.*)|*.*" };
            if (openFile.ShowDialog() == true)
            {
                _ = Download(openFile.FileName);
            }
        }

        /// <summary>
        /// Opens the compare dialog for this module; its view model waits for this message.
        /// </summary>
        private void OpenCompareWindow()
        {
            var window = _container.Resolve<WindowBase>("ParameterCompareWindow_Ethercat");
            this.IsUpdate = false;
            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent
            {
                Data = new Tuple<string, WindowBase, EthercatCommunicationParamControlViewModel>(this.ModuleGuid, window, this),
                TransferType = TransferType.CompareWindow
            });
            _ = window.ShowDialog();
        }

        private class ReadParamTask : ThreadPoolTask
        {
            private readonly EthercatCommunicationParamControlViewModel _viewModel;

            public ReadParamTask(EthercatCommunicationParamControlViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            protected override void OnExecute()
            {
                _viewModel.OnExecuteReadParam();
            }
        }
    }
}
