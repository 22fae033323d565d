/*
 * Gets a drive's product line, model, series and version by its electronic tag from the
 * device-info agent. An unknown or null tag yields a tuple whose four parts are all null rather
 * than a null result.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectInterface;

namespace Garrovel.BootInfoAgent
{
    /// <summary>
    /// Answers from the device description.
    /// </summary>
    public class BootInfoAgentImpl : IBootInfoAgent
    {
        private readonly IDeviceInfoAgent _deviceInfoAgent;

        public BootInfoAgentImpl(IDeviceInfoAgent deviceInfoAgent)
        {
            _deviceInfoAgent = deviceInfoAgent;
        }

        public (ProductInfo Line, ProductInfo Model, ProductInfo Series, string Version) GetBootInfo(string electronicTag)
        {
            var deviceInfo = _deviceInfoAgent.GetDeviceInfo(electronicTag);
            return (deviceInfo?.ProductLine, deviceInfo?.ProductModel, deviceInfo?.ProductSeries, deviceInfo?.Version);
        }
    }
}
