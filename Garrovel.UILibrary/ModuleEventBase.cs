using Prism.Events;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// An event that is also its own payload, addressed by module, kind and id; subscribers filter
    /// on these.
    /// </summary>
    public class ModuleEventBase<T> : PubSubEvent<T>
    {
        public EventType Type { get; set; }
        public string ModuleGuid { get; set; }
        public int EventID { get; set; }
    }
}
