/*
 * Registers the recorder page with the Prism container and holds the names of the drive function
 * variables that store the recorder settings.
 */
using Prism.Ioc;
using Prism.Modularity;
using System.Linq;

namespace Garrovel.DataRecorder
{
    public class DataRecorderModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<DataRecorderControl>();
        }
    }

    /// <summary>
    /// The drive's function variables that hold the recorder settings.
    /// </summary>
    internal class Constant
    {
        public const int MaxChannelCount = 16;
        public const string SamplingInterval = "BlackBoxAgent_SamplingInterval";
        public const string SamplingCount = "BlackBoxAgent_SamplingCount";
        /// <summary>
        /// Range(1, 16) gives the names BlackBoxAgent_Channel1 through BlackBoxAgent_Channel16, one
        /// per channel slot.
        /// </summary>
        public static readonly string[] Channels = Enumerable.Range(1, MaxChannelCount).Select(i => "BlackBoxAgent_Channel" + i).ToArray();
    }
}
