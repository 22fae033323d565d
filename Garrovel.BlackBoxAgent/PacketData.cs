/*
 * One frame reply kept during a read: its module, frame number, a validity flag and the raw bytes
 * that are later merged and parsed.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.BlackBoxAgent
{
    class PacketData
    {
        public string ModuleGuid { get; set; } = null;
        public int FrameIndex { get; set; }= 0;
        public bool Validity { get; set; }= false;
        public byte[] Data { get; set; } = null;
    }
}
