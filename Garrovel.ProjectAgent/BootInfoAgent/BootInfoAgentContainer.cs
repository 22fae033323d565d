/*
 * Static holders for the device-info and boot-info agents, set only within this assembly.
 */
using Garrovel.ProjectInterface;

namespace Garrovel.BootInfoAgent
{
    public static class BootInfoAgentContainer
    {
        public static IDeviceInfoAgent DeviceInfoAgent { get; internal set; }
        public static IBootInfoAgent BootInfoAgent { get; internal set; }
    }
}
