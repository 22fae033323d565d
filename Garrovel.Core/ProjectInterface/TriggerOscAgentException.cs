using System;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The trigger oscilloscope could not work on the module, e.g. its drive is offline.
    /// </summary>
    public class TriggerOscAgentException : Exception
    {
        public TriggerOscAgentException(string message)
            : base(message)
        {
        }
    }
}
