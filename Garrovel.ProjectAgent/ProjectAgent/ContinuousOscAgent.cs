/*
 * Acts as the callback of a continuous oscilloscope host that it creates in its constructor, so
 * the host's queries come back here. Module questions go to the module agent by guid, and channel
 * descriptions go to the device-info agent by the module's electronic tag. Directories come from
 * the project, and start and stop go to the drive agent for each online module. Auto-save and the
 * baud rate are plain properties that the host reads through getter methods.
 */
using System.Linq;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.OscContinuousHost;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// The continuous oscilloscope: it creates the host of the native dialog and answers the
    /// dialog's questions from the project's modules, directories, device description and drive.
    /// </summary>
    public class ContinuousOscAgent : IContinuousOscAgent, IOscContinuousCallback
    {
        private readonly Project _project;
        private readonly IModuleAgent _moduleAgent;
        private readonly IDeviceInfoAgent _deviceInfoAgent;
        private readonly IDriveAgent _driveAgent;

        public ContinuousOscAgent(Project project, IModuleAgent moduleAgent, IDeviceInfoAgent deviceInfoAgent, IDriveAgent driveAgent)
        {
            _project = project;
            _moduleAgent = moduleAgent;
            _deviceInfoAgent = deviceInfoAgent;
            _driveAgent = driveAgent;
            // The host gets this object as its callback, so its queries arrive at the methods
            // below.
            Host = new COscContinuousHost(this);
        }

        public COscContinuousHost Host { get; }
        public bool AutoSave { get; set; }
        public int CommunicationBaudRate { get; set; } = 115200;

        public OscModuleInfoManager GetOscModuleInfo() => null;

        /// <summary>
        /// Starts the continuous capture on every online module of the project.
        /// </summary>
        public bool StartOsc(OscModuleParamManager oscModuleParamManager, ref string errorMessage)
        {
            // Where calls start only for online modules, and ToArray tries each of them even after
            // a failure. For example, A online and started, B offline, and C online and failing
            // give failed = [C].
            var failed = _moduleAgent.GetModules().Where(m => m.IsOnline && !_driveAgent.StartContinuousOsc(m.Guid)).Select(m => m.Name).ToArray();
            // errorMessage is left as passed in when every start succeeds.
            if (failed.Length > 0) errorMessage = "The continuous capture did not start on " + string.Join(", ", failed);
            return failed.Length == 0;
        }

        public bool StopOsc()
        {
            // Count calls stop on each online module, and true means none failed; no message says
            // which one did.
            return _moduleAgent.GetModules().Where(m => m.IsOnline).Count(m => !_driveAgent.StopContinuousOsc(m.Guid)) == 0;
        }

        public string GetOscDir() => _project.GetOscConfigDir();

        public string GetWaveDataDir() => _project.GetContinuousDataDir();

        /// <summary>
        /// Returns the slave id as text, or null for an unknown guid.
        /// </summary>
        public string GetModuleAddress(string moduleGuid) => _moduleAgent.GetModule(moduleGuid)?.SlaveId.ToString();

        public string GetElectronicTag(string moduleGuid) => _moduleAgent.GetModule(moduleGuid)?.ElectronicTag;

        public string GetModuleName(string moduleGuid) => _moduleAgent.GetModule(moduleGuid)?.Name;

        /// <summary>
        /// Comparing with true turns an unknown module into false.
        /// </summary>
        public bool IsModuleOnline(string moduleGuid) => _moduleAgent.GetModule(moduleGuid)?.IsOnline == true;

        public string GetModuleGuid(string electronicTag, int slaveId) => _moduleAgent.FindModuleGuid(electronicTag, slaveId);

        public string GetParameterId(string moduleGuid, string parameterKey) => null;

        /// <summary>
        /// An unknown module gives a null tag, which the device-info agent answers with null.
        /// </summary>
        public OscChannel GetOscChannel(string moduleGuid, int channelId) => _deviceInfoAgent.GetOscChannel(GetElectronicTag(moduleGuid), channelId);

        public bool IsAutoSave() => AutoSave;

        /// <summary>
        /// Six channels, as the host assumes when no callback answers.
        /// </summary>
        public int GetMaxChannelCount(string moduleGuid) => 6;

        public string[] GetOscChannelBitNameCollection(string moduleGuid, int type) => [];

        /// <summary>
        /// Because the name collection is empty, this count is always zero.
        /// </summary>
        public int GetOscChannelBitCount(string moduleGuid, int type) => GetOscChannelBitNameCollection(moduleGuid, type).Length;

        public int GetCommunicationBaudRate() => CommunicationBaudRate;

        public bool HasPrivilege(string moduleGuid, PrivilegeType privilegeType)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            // An unknown module has no privileges.
            return module != null && UtilHelper.HasPrivilege(module.UserType, privilegeType);
        }
    }
}
