using System.Collections.Generic;

namespace Garrovel.ConfigData
{
    /// <summary>
    /// The oscilloscope channels a module's drive model offers, loose and in named groups.
    /// </summary>
    public class OscInfo
    {
        public List<OscChannel> OscChannels { get; set; } = new List<OscChannel>();
        public List<OscChannelGroup> OscChannelGroups { get; set; } = new List<OscChannelGroup>();
    }

    public class OscChannelGroup
    {
        public string Name { get; set; }
        public List<OscChannel> OscChannels { get; set; } = new List<OscChannel>();
    }
}
