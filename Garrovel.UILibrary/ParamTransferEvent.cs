using Prism.Events;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// The one message the pages and their dialogs exchange: what it is for and what it carries.
    /// </summary>
    public class ParamTransferEvent : PubSubEvent<ParamTransferEvent>
    {
        public object Data { get; set; }
        public TransferType TransferType { get; set; }
    }

    public enum TransferType
    {
        LoadParam,
        SelectOpen,
        SelectParam,
        Save,
        ParameterCompareOpenWindow,
        DeviceUpload,
        CompareWindow,
        ProgressWindowShow,
        ValidationTrigger,
        Hardware_Trigger_Stop,
    }
}
