/*
 * Lists the kinds of recorded data file by numeric code, with zero for unknown.
 */
namespace Garrovel.DataRecorder
{
    internal enum FileType
    {
        Unknown = 0,
        TriggerData = 0x40,
        FaultData = 0x60,
        ContinuousData = 0x80,
    }
}
