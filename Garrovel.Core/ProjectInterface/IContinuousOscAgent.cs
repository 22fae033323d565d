namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The continuous oscilloscope of the project's modules.
    /// </summary>
    public interface IContinuousOscAgent
    {
        string[] GetOscChannelBitNameCollection(string moduleGuid, int type);
    }
}
