/*
 * Module events that carry their own payload: a message text, a progress value against its
 * maximum, and an oscilloscope chart notice of kind Trigger.
 */
namespace Garrovel.UILibrary
{
    public class MessageEvent : ModuleEventBase<MessageEvent>
    {
        public string Message { get; set; }
    }

    public class ProgressBarEvent : ModuleEventBase<ProgressBarEvent>
    {
        public int Value { get; set; }
        public int MaxValue { get; set; }
    }

    public enum OscChartType
    {
        Trigger
    }

    public class OscChartEvent : ModuleEventBase<OscChartEvent>
    {
        public OscChartType OscType { get; set; }
    }
}
