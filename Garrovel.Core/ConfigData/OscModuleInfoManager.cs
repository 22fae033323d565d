namespace Garrovel.ConfigData
{
    /// <summary>
    /// The modules the continuous oscilloscope can capture, as its dialog asks for them.
    /// </summary>
    public class OscModuleInfoManager
    {
    }
}
