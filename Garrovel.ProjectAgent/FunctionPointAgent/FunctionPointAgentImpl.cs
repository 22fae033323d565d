/*
 * Tells whether a module's drive model lists a page among its function points. The module guid is
 * resolved to a module, the module's electronic tag to a device description, and the page id is
 * looked up there.
 */
using Garrovel.ProjectInterface;

namespace Garrovel.FunctionPointAgent
{
    /// <summary>
    /// Answers from the device description's function points of the module's drive model.
    /// </summary>
    public class FunctionPointAgentImpl : IFunctionPointAgent
    {
        private readonly IModuleAgent _moduleAgent;
        private readonly IDeviceInfoAgent _deviceInfoAgent;

        public FunctionPointAgentImpl(IModuleAgent moduleAgent, IDeviceInfoAgent deviceInfoAgent)
        {
            _moduleAgent = moduleAgent;
            _deviceInfoAgent = deviceInfoAgent;
        }

        public bool HasFunctionPoint(string moduleGuid, string pageId)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            var deviceInfo = module == null ? null : _deviceInfoAgent.GetDeviceInfo(module.ElectronicTag);
            // An unknown module, or a tag with no description, gives false rather than throwing.
            return deviceInfo != null && deviceInfo.FunctionPoints.Contains(pageId);
        }
    }
}
