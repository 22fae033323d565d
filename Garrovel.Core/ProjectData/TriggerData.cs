using System;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// One trigger capture of the oscilloscope on channels of one drive model.
    /// </summary>
    public class TriggerData
    {
        public DateTime TriggerTime { get; set; }
        public double SamplingFrequency { get; set; }
        public string ElectronicTag { get; set; }
        public int[] ChannelIds { get; set; }
        public ConditionCollection ConditionCollection { get; set; }
        public double[] Values { get; set; }
    }
}
