/*
 * Describes one drive model as loaded data. VariableManager builds its variables from Parameters,
 * matched to ParameterGroups by group id, and FunctionVariableManager keys FunctionVariables by
 * Id. Every list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Garrovel.ConfigData
{
    /// <summary>
    /// One drive model of the device description, found by its electronic tag.
    /// </summary>
    public class DeviceInfo
    {
        public string ElectronicTag { get; set; }
        public string Version { get; set; }
        public ProductInfo ProductLine { get; set; }
        public ProductInfo ProductModel { get; set; }
        public ProductInfo ProductSeries { get; set; }
        public List<FunctionParam> FunctionVariables { get; set; } = new List<FunctionParam>();
        public List<string> FunctionPoints { get; set; } = new List<string>();
        public List<OscChannel> OscChannels { get; set; } = new List<OscChannel>();
        public List<ParameterGroup> ParameterGroups { get; set; } = new List<ParameterGroup>();
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }
}
