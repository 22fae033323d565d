namespace Garrovel.ProjectData
{
    /// <summary>
    /// Data the drive's recorder recorded continuously on channels of one drive model.
    /// </summary>
    public class ContinuousData
    {
        public string ElectronicTag { get; set; }
        public int[] ChannelIds { get; set; }
    }
}
