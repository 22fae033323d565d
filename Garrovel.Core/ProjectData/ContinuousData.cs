namespace Garrovel.ProjectData
{
    /// <summary>
    /// Data the drive's recorder recorded continuously on channels of one drive model.
    /// </summary>
    public class ContinuousData
    {
        public string ElectronicTag { get; set; }
        public int[] ChannelIds { get; set; }
        public int SamplingInterval { get; set; }

        /// <summary>
        /// The recorded values, sample by sample, one for each channel in ChannelIds order.
        /// </summary>
        public double[] Values { get; set; }
    }
}
