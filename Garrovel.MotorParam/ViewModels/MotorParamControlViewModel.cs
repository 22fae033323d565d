using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garrovel.BootInfoAgent;
using Garrovel.ConfigData;
using Garrovel.MotorParam.Views;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.UILibrary;

namespace Garrovel.MotorParam.ViewModels
{
    /// <summary>
    /// The motor parameter group of one module: edited rows are written at once, and the upload
    /// and download go through the ProgressWindow and the motor encoder.
    /// </summary>
    public class MotorParamControlViewModel : ModuleDataContextBase
    {
        private const string MotorGroupId = "Motor";
        private ProgressWindow _progressWindow;
        private string _message;

        public MotorParamControlViewModel()
        {
            this.UploadCommand = new UIDelegateCommand<object>(p => Upload());
            this.DownloadCommand = new UIDelegateCommand<object>(p => Download());
        }

        public ObservableCollection<Variable> MotorParams { get; } = new ObservableCollection<Variable>();
        public Variable EditRow { get; set; }
        public ICommand UploadCommand { get; }
        public ICommand DownloadCommand { get; }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Lists the motor group with the drive's values; each setting starts at its value.
        /// </summary>
        public void LoadPage()
        {
            var varManagerAgent = ProjectAgentContainer.ProjectAgent.VarManagerAgent;
            var group = varManagerAgent.GetVarManager(this.ModuleGuid)?.GetVariableGroup(MotorGroupId);
            this.MotorParams.Clear();
            if (group == null) return;
            foreach (var variable in group.CollectionById.Values)
            {
                _ = varManagerAgent.ReadVar(this.ModuleGuid, variable.Address, false);
                variable.SettingValue = variable.Value;
                variable.SettingStringValue = variable.StringValue;
                variable.SettingValueText = variable.ShowValue;
                this.MotorParams.Add(variable);
            }
        }

        /// <summary>
        /// A changed display type is kept for the drive model; otherwise the edited setting is
        /// written to the drive (a text that is no value of the parameter is not written).
        /// </summary>
        public void WriteVarSetting(ShowType oldShowType)
        {
            var variable = this.EditRow;
            var projectAgent = ProjectAgentContainer.ProjectAgent;
            if (variable.Parameter.ShowType != oldShowType)
            {
                var module = projectAgent.ModuleAgent.GetModule(this.ModuleGuid);
                _ = BootInfoAgentContainer.DeviceInfoAgent.ModifyParameterShowType(module.ElectronicTag, module.Version, variable.Address, variable.Parameter.ShowType);
                variable.ShowValue = variable.ShowValueConvert();
                variable.SettingValueText = variable.ShowValueConvert(true);
                return;
            }
            if (!variable.TakeSettingText()) return;
            _ = variable.IsString
                ? projectAgent.VarManagerAgent.WriteVar(this.ModuleGuid, variable.Address, variable.SettingStringValue, true)
                : projectAgent.VarManagerAgent.WriteVar(this.ModuleGuid, variable.Address, variable.SettingValue, true);
        }

        public void SetMotorEncoderStatus(MotorEncoderStatus status)
        {
            _ = ProjectAgentContainer.ProjectAgent.VarManagerAgent.WriteFunctionVar(this.ModuleGuid, Constant.MotorEncoderStatus, (double)status, false);
        }

        public void ShowMessage(string message)
        {
            this.Message = message;
        }

        public void CloseProgressWin()
        {
            _progressWindow?.Close();
            _progressWindow = null;
        }

        /// <summary>
        /// Asks the encoder to read the motor parameters into the drive, then reads them all.
        /// </summary>
        private void Upload()
        {
            var addresses = this.MotorParams.Select(v => v.Address).ToList();
            if (!addresses.Any()) return;
            SetMotorEncoderStatus(MotorEncoderStatus.Read);
            _progressWindow = new ProgressWindow();
            _progressWindow.Upload(this.ModuleGuid, addresses, this);
            _ = _progressWindow.ShowDialog();
        }

        /// <summary>
        /// Writes the checked settings; the window then asks the encoder to store them.
        /// </summary>
        private void Download()
        {
            var variables = this.MotorParams.Where(v => v.IsChecked).ToList();
            if (!variables.Any()) return;
            _progressWindow = new ProgressWindow();
            _progressWindow.Download(this.ModuleGuid, variables, this);
            _ = _progressWindow.ShowDialog();
        }
    }
}
