using Garrovel.ConfigData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The device description: what each drive model, found by its electronic tag, holds.
    /// </summary>
    public interface IDeviceInfoAgent
    {
        DeviceInfo GetDeviceInfo(string electronicTag);
        OscChannel GetOscChannel(string electronicTag, int channelId);
        bool ModifyParameterShowType(string electronicTag, string version, uint address, ShowType showType);
    }
}
