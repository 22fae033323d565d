/*
 * Gives callers an IBlackBoxAgent backed by a new BlackBoxAgentImpl instance on every call.
 */
using Garrovel.ProjectInterface;

namespace Garrovel.BlackBoxAgent
{
    #region BlackBoxAgentFactory
    public static class BlackBoxAgentFactory
    {
        public static IBlackBoxAgent CreateBlackBoxAgent()
        {
            return new BlackBoxAgentImpl();
        }
    }
    #endregion
}
