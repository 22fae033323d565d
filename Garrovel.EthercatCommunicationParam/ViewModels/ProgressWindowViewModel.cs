using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garrovel.ProjectAgent;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Mvvm;

namespace Garrovel.EthercatCommunicationParam.ViewModels
{
    /// <summary>
    /// The progress window of the compare: uploads the parameters the compare asks for, then
    /// closes the window, and the compare completes once its dialog returns.
    /// </summary>
    public class ProgressWindowViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly SubscriptionToken _subscriptionToken;
        private string _message;

        public ProgressWindowViewModel(IEventAggregator eventAggregator)
        {
            _ea = eventAggregator;
            _subscriptionToken = _ea.GetEvent<ParamTransferEvent>().Subscribe(OnProgressWindowShow, ThreadOption.UIThread, true,
                p => p.TransferType.Equals(TransferType.ProgressWindowShow));
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Reads the parameters at the addresses from the drive.
        /// </summary>
        public bool Upload(string moduleGuid, IList<uint> addresses)
        {
            this.Message = "参数上传中...";
            var ok = ProjectAgentContainer.ProjectAgent.VarManagerAgent.Upload(moduleGuid, addresses.ToArray());
            this.Message = ok ? "上传成功！" : "上传失败！";
            return ok;
        }

        public void UnRegister()
        {
            _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken);
        }

        /// <summary>
        /// The upload runs on a worker thread; the window is closed on the thread that published
        /// (the UI thread), once its dialog is shown.
        /// </summary>
        private void OnProgressWindowShow(ParamTransferEvent msg)
        {
            if (!(msg.Data is Tuple<string, ParameterCompareWindowViewModel, string, IList<uint>, WindowBase> source) || source.Item1 != "upload")
                return;

            var context = SynchronizationContext.Current;
            _ = Task.Run(() => Upload(source.Item3, source.Item4)).ContinueWith(t => context.Post(_ =>
            {
                source.Item5.Close();
            }, null));
        }
    }
}
