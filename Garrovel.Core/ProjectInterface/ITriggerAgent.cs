using Garrovel.ConfigData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The trigger oscilloscope of the project's modules.
    /// </summary>
    public interface ITriggerAgent
    {
        OscInfo GetOscInfo(string moduleGuid);
    }
}
