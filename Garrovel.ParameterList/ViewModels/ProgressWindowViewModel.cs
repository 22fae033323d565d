using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Mvvm;

namespace Garrovel.ParameterList.ViewModels
{
    /// <summary>
    /// The progress window of an upload: it reads the addresses it is sent from the drive and
    /// closes, and the compare that asked for it completes; closing it early cancels the upload.
    /// </summary>
    public class ProgressWindowViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly SubscriptionToken _subscriptionToken;
        private readonly TryCatchHelper _tryCatch = new TryCatchHelper();
        private ParameterListManager _uploadingManager;
        private string _message;

        public ProgressWindowViewModel(IEventAggregator ea)
        {
            _ea = ea;
            _subscriptionToken = _ea.GetEvent<ParamTransferEvent>().Subscribe(OnDeviceUpload, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.DeviceUpload));
        }

        public string Message { get => _message; set => SetProperty(ref _message, value); }
        public bool Result { get; private set; }

        private void OnDeviceUpload(ParamTransferEvent msg)
        {
            if (!(msg.Data is Tuple<string, ParameterListManager, ParameterCompareWindowViewModel, IList<uint>, WindowBase> data)) return;
            data.Item5.Title = data.Item1;
            Message = CommonHelper.UploadProgress;
            Task.Run(() =>
            {
                Upload(data.Item2, data.Item4);
                data.Item5.Dispatcher.Invoke(() =>
                {
                    _tryCatch.Invoke(data.Item5.Close);
                });
            });
        }

        /// <summary>
        /// Reads the addresses from the drive.
        /// </summary>
        public bool Upload(ParameterListManager manager, IList<uint> addresses)
        {
            _uploadingManager = manager;
            Result = manager.Upload(addresses);
            _uploadingManager = null;
            return Result;
        }

        public void UnRegister()
        {
            _uploadingManager?.CancelUpload();
            _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken);
        }
    }
}
