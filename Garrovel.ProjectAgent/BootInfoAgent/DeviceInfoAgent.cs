/*
 * Loads the device description embedded in this assembly once, at construction, and indexes its
 * devices by electronic tag. Lookups by tag, channel lookups and show-type changes all work on
 * that in-memory index.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Garrovel.ConfigData;
using Garrovel.ProjectInterface;

namespace Garrovel.BootInfoAgent
{
    /// <summary>
    /// Reads the device description that ships in this assembly (DeviceDescription.json).
    /// </summary>
    public class DeviceInfoAgent : IDeviceInfoAgent
    {
        private class DeviceDescription
        {
            public List<DeviceInfo> Devices { get; set; } = new List<DeviceInfo>();
        }

        private readonly IDictionary<string, DeviceInfo> _devices;

        public DeviceInfoAgent()
        {
            using var stream = typeof(DeviceInfoAgent).Assembly.GetManifestResourceStream("DeviceDescription.json");
            // Enums in the JSON are read from their names rather than from numbers.
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            var description = JsonSerializer.Deserialize<DeviceDescription>(stream, options);
            // A duplicate or null electronic tag makes ToDictionary throw, so construction fails.
            _devices = description.Devices.ToDictionary(d => d.ElectronicTag);
        }

        public DeviceInfo GetDeviceInfo(string electronicTag)
        {
            // A null tag is answered with null instead of being passed to the dictionary, which
            // would throw.
            return electronicTag != null && _devices.TryGetValue(electronicTag, out var device) ? device : null;
        }

        public OscChannel GetOscChannel(string electronicTag, int channelId)
        {
            return GetDeviceInfo(electronicTag)?.OscChannels.FirstOrDefault(c => c.Id == channelId);
        }

        /// <summary>
        /// Keeps the new display type of the drive model's parameters at the address.
        /// </summary>
        public bool ModifyParameterShowType(string electronicTag, string version, uint address, ShowType showType)
        {
            var device = GetDeviceInfo(electronicTag);
            // The version must match the description's exactly; otherwise nothing changes and
            // false is returned.
            if (device == null || device.Version != version) return false;
            var parameters = device.Parameters.Where(p => p.Address == address).ToList();
            // Every parameter at the address changes, e.g. two entries at one address both change
            // and true is returned. These are the same objects later GetDeviceInfo calls return,
            // so all callers see the new type, and nothing is written back to the resource.
            parameters.ForEach(p => p.ShowType = showType);
            return parameters.Any();
        }
    }
}
