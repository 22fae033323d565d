namespace Garrovel.ConfigData
{
    /// <summary>
    /// The capture settings the continuous oscilloscope's dialog starts a capture with.
    /// </summary>
    public class OscModuleParamManager
    {
    }
}
