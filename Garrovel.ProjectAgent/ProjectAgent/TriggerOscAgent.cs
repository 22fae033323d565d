using Garrovel.ConfigData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// The trigger oscilloscope: answers from the device description of the module's drive model.
    /// </summary>
    public class TriggerOscAgent : ITriggerAgent
    {
        private readonly IModuleAgent _moduleAgent;
        private readonly IDeviceInfoAgent _deviceInfoAgent;

        public TriggerOscAgent(IModuleAgent moduleAgent, IDeviceInfoAgent deviceInfoAgent)
        {
            _moduleAgent = moduleAgent;
            _deviceInfoAgent = deviceInfoAgent;
        }

        /// <summary>
        /// Null for an unknown module or drive model.
        /// </summary>
        public OscInfo GetOscInfo(string moduleGuid)
        {
            var deviceInfo = _deviceInfoAgent.GetDeviceInfo(_moduleAgent.GetModule(moduleGuid)?.ElectronicTag);
            return deviceInfo == null ? null : new OscInfo { OscChannels = deviceInfo.OscChannels };
        }
    }
}
