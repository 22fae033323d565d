using System.Collections.Generic;
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// The settings of a module's trigger capture: the channels, the sampling, and the condition.
    /// </summary>
    public class TriggerInfo
    {
        public double PreTriggerPercentage { get; set; }
        public int SamplingCoeff { get; set; }
        public ConditionCollection ConditionCollection { get; set; } = new ConditionCollection();
        public List<OscChannel> ChannelCollection { get; set; }
    }

    /// <summary>
    /// One side of the condition: the channel's value compared with the threshold by Type.
    /// </summary>
    public class ConditionObject
    {
        public OscChannel Channel { get; set; }
        public double ThresholdValue { get; set; }
        public int Type { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", this.Channel?.Name, ConditionTypeInfo.Names[this.Type], this.ThresholdValue);
        }
    }

    /// <summary>
    /// A comparison of a condition: 0 greater, 1 less, 2 equal.
    /// </summary>
    public class ConditionTypeInfo
    {
        public static readonly string[] Names = { ">", "<", "=" };

        public int Value { get; set; }
        public string Name { get; set; }
    }

    public class RelationTypeInfo
    {
        public int Type { get; set; }
        public string Name { get; set; }
    }
}
