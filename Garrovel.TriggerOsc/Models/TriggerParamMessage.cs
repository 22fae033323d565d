/*
 * Serves as both event and payload; new instances default to Require and carry an IsAuto flag.
 */
using Garrovel.UILibrary;

namespace Garrovel.TriggerOsc.Models
{
    public class TriggerParamMessage : ModuleEventBase<TriggerParamMessage>
    {
        public TriggerParamMessage()
        {
            base.Type = EventType.Require;
        }
        public bool IsAuto
        {
            get;
            set;
        }
    }
}
