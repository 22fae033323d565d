/*
 * Drives the trigger-oscilloscope settings panel: it tracks the selected panel and trigger-data
 * panel, shows status and progress, and switches the start/stop button. Status, progress and the
 * two auto flags arrive as Prism events filtered to this module's ModuleGuid. Start, stop and
 * read-finished arrive as ITriggerDataEvent callbacks from the agent it registers with. Commands
 * publish requests rather than setting flags directly, and they hand view work to Control, which
 * must be assigned before panel reloads, clearing or the wave-data flag can reach the view.
 * Incoming events only update properties after OnInitialized has made the subscriptions.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Garrovel.TriggerOsc.Models;
using Garrovel.TriggerOsc.Views;
using Garrovel.UILibrary;
using Prism.Events;
using System.Windows.Input;
using Garrovel.TranslatorLibrary;

namespace Garrovel.TriggerOsc.ViewModels
{
    public class TriggerSettingControlViewModel : ModuleDataContextBase, ITriggerDataEvent
    {
        /// <summary>
        /// The status, progress and IsAutoLoad subscriptions all filter on this ID.
        /// </summary>
        private const int TriggerOscEventId = 1350;
        private const int AutoLoadEventId = 1351;
        /// <summary>
        /// Used both for publishing wave-data requests and for the subscription that reads them, so
        /// this view model receives its own requests.
        /// </summary>
        private const int AutoOpenWaveDataEventId = 1352;

        private int _selectPanelIndex;
        private int _selectTriggerDataPanelIndex;
        private TriggerParamMessage _triggerParamMessage;
        private readonly MessageEvent _messageEvent;
        private readonly ProgressBarEvent _progressBarEvent;
        private readonly ParamTransferEvent _paramTransferEvent;
        private int _progress;
        /// <summary>
        /// Shown until the first matching Notice message replaces it.
        /// </summary>
        private string _status = Translator.Translate("TriggerOsc_NotStarted");
        private bool _isStartUp;
        private bool _isValidation;
        private string _buttonName;
        private bool _isAutoLoad;
        /// <summary>
        /// Starts true, but this class does not push the default to Control until
        /// IsAutoGoToWaveData is set.
        /// </summary>
        private bool _isAutoOpenWaveData = true;

        private object _proxy;

        public TriggerSettingControlViewModel(IEventAggregator eventAggregator)
        {
            // GetEvent returns the aggregator's shared instance, so this one TriggerParamMessage
            // object is used for both publishing and subscribing.
            _triggerParamMessage = eventAggregator.GetEvent<TriggerParamMessage>();
            _messageEvent = eventAggregator.GetEvent<MessageEvent>();
            _progressBarEvent = eventAggregator.GetEvent<ProgressBarEvent>();
            _paramTransferEvent = eventAggregator.GetEvent<ParamTransferEvent>();
            // Registration makes this object receive the ITriggerDataEvent callbacks at the end of
            // the class.
            ProjectEventAgentContainer.TriggerDataEventAgent.Register(this);

            ButtonName = Translator.Translate("TriggerOsc_Start");
        }
        public override void OnInitialized()
        {
            // Passing true keeps a strong reference to each handler, so the subscriptions keep the
            // view model alive. ThreadOption.UIThread lets the handlers set bound properties
            // directly.
            _messageEvent.Subscribe(p =>
            {
                Status = p.Message;
            }, Prism.Events.ThreadOption.UIThread, true, (f) =>
            {
                // The ModuleGuid check keeps messages for other module instances out of this
                // panel's status.
                return (f.EventID == TriggerOscEventId && f.Type == EventType.Notice && f.ModuleGuid == ModuleGuid) ? true : false;
            });

            _progressBarEvent.Subscribe(p =>
            {
                ProgressValue = p.Value;
            }, Prism.Events.ThreadOption.UIThread, true, (f) =>
            {
                return (f.EventID == TriggerOscEventId && f.Type == EventType.Notice && f.ModuleGuid == ModuleGuid) ? true : false;
            });

            _triggerParamMessage.Subscribe(p =>
            {
                IsAutoLoad = p.IsAuto;
            }, Prism.Events.ThreadOption.UIThread, true, (f) =>
            {
                // Request-type messages carry the auto flag; Notice-type messages on the same ID
                // are handled by the two subscriptions above.
                return (f.EventID == TriggerOscEventId && f.Type == EventType.Request && f.ModuleGuid == ModuleGuid) ? true : false;
            });

            _triggerParamMessage.Subscribe(p =>
            {
                IsAutoGoToWaveData = p.IsAuto;
            }, Prism.Events.ThreadOption.UIThread, true, (f) =>
            {
                // This filter matches exactly what the open and close wave-data commands publish,
                // so those commands set IsAutoGoToWaveData through this handler.
                return (f.EventID == AutoOpenWaveDataEventId && f.Type == EventType.Require && f.ModuleGuid == ModuleGuid) ? true : false;
            });
            _paramTransferEvent.Subscribe(p =>
            {
                // Data must hold a boxed bool; any other type makes the cast throw inside the
                // handler.
                IsValidation = (bool)p.Data;
            }, Prism.Events.ThreadOption.UIThread, true, (p) => p.TransferType.Equals(TransferType.ValidationTrigger));
        }
        /// <summary>
        /// Assigned from outside with no change notification. While it is null, panel reloads,
        /// clearing and the wave-data flag are skipped.
        /// </summary>
        public TriggerSettingControl Control { get; set; }

        public int SelectPanelIndex
        {
            get { return _selectPanelIndex; }
            set { SetProperty(ref _selectPanelIndex, value); }
        }

        public int SelectTriggerDataPanelIndex
        {
            get { return _selectTriggerDataPanelIndex; }
            set
            {
                // The guard keeps ReLoadOscChartView from running when the same index is chosen
                // again; for example, choosing panel 1 while on panel 1 does nothing.
                if (_selectTriggerDataPanelIndex == value) return;
                SetProperty(ref _selectTriggerDataPanelIndex, value);
                if (Control != null)
                {
                    // Passes the index after it is stored, so the view reloads the chart for the
                    // panel just selected.
                    Control.ReLoadOscChartView(_selectTriggerDataPanelIndex);
                }
            }
        }

        public int ProgressValue
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value); }
        }

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        public bool IsStartUp
        {
            get { return _isStartUp; }
            set { SetProperty(ref _isStartUp, value); }
        }
        public bool IsAutoLoad
        {
            get { return _isAutoLoad; }
            set { SetProperty(ref _isAutoLoad, value); }
        }

        public bool IsValidation
        {
            get { return _isValidation; }
            set { SetProperty(ref _isValidation, value); }
        }

        public string ButtonName
        {
            get { return _buttonName; }
            set { SetProperty(ref _buttonName, value); }
        }

        /// <summary>
        /// Unlike SelectTriggerDataPanelIndex, there is no equality check here, so every set is
        /// pushed to Control, even one with an unchanged value.
        /// </summary>
        public bool IsAutoGoToWaveData
        {
            get { return _isAutoOpenWaveData; }
            set
            {

                SetProperty(ref _isAutoOpenWaveData, value);
                if (Control != null)
                {
                    Control.SetAutoGoToWaveDataFlag(_isAutoOpenWaveData);
                }
            }
        }


        public ICommand GotoPanelCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new UIDelegateCommand<object>((p) =>
                {
                    // The parameter must be an integer or its text. A CommandParameter of "2"
                    // selects panel 2, a null parameter throws on ToString, and non-numeric text
                    // throws FormatException.
                    SelectPanelIndex = int.Parse(p.ToString());
                });
            }
        }
        public ICommand GotoTriggerDataPanelCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // Goes through the setter, so a changed index also reloads the chart view.
                    SelectTriggerDataPanelIndex = int.Parse(p.ToString());
                });
            }
        }

        public ICommand ClearAllTriggerDataCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    ClearAllTriggerData();
                });
            }
        }
        void ClearAllTriggerData()
        {
            if (Control != null)
            {
                Control.ClearAllTriggerData();

            }
        }
        public ICommand OpenAutoLoadCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // This only requests the change; IsAutoLoad updates when a matching Request
                    // message comes back through the subscription.
                    _triggerParamMessage.Publish(new TriggerParamMessage()
                    {
                        Type = EventType.Require,
                        ModuleGuid = ModuleGuid,
                        EventID = AutoLoadEventId,
                        IsAuto = true
                    });
                });
            }
        }
        public ICommand OpenAutoOpenWaveDataCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // The published request comes back to this view model through the
                    // AutoOpenWaveDataEventId subscription, which sets IsAutoGoToWaveData to true.
                    _triggerParamMessage.Publish(new TriggerParamMessage()
                    {
                        Type = EventType.Require,
                        ModuleGuid = ModuleGuid,
                        EventID = AutoOpenWaveDataEventId,
                        IsAuto = true
                    });
                });
            }
        }

        public ICommand CloseAutoLoadCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // Same request as OpenAutoLoadCommand, but with IsAuto false.
                    _triggerParamMessage.Publish(new TriggerParamMessage()
                    {
                        Type = EventType.Require,
                        ModuleGuid = ModuleGuid,
                        EventID = AutoLoadEventId,
                        IsAuto = false
                    });
                });
            }
        }
        public ICommand CloseAutoOpenWaveDataCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // The returning message sets IsAutoGoToWaveData to false.
                    _triggerParamMessage.Publish(new TriggerParamMessage()
                    {
                        Type = EventType.Require,
                        ModuleGuid = ModuleGuid,
                        EventID = AutoOpenWaveDataEventId,
                        IsAuto = false
                    });
                });
            }
        }
        public ICommand StartUpCommand
        {
            get
            {
                return new UIDelegateCommand<object>((p) =>
                {
                    // Records whether this click stopped a running session; it stays false when
                    // nothing was running.
                    bool onStop = false;
                    if (IsStartUp)
                    {
                        // Invoke is synchronous, so onStop is already updated when the publish
                        // below reads it.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            onStop = true;
                            IsStartUp = false;
                            ButtonName = Translator.Translate("TriggerOsc_Start");
                        });
                    }
                    // Publishes in both cases. After a stop, Data is true; when IsStartUp was
                    // false, Data is false and no local state changes. The button switches to Stop
                    // only when OnStartReadData is called.
                    _paramTransferEvent.Publish(new ParamTransferEvent()
                    {
                        Data = onStop,
                        TransferType = TransferType.Hardware_Trigger_Stop
                    });
                });
            }
        }

        public object Proxy
        {
            get { return _proxy; }
            set { SetProperty(ref _proxy, value); }
        }

        #region ITriggerDataEvent接口实现
        public void OnStart(string moduleGuid)
        {
        }
        /// <summary>
        /// Resets the button for every module's stop, because moduleGuid is not compared here,
        /// unlike OnReadDataFinished.
        /// </summary>
        public void OnStop(string moduleGuid)
        {
            // Dispatcher.Invoke runs the update on the UI thread and blocks the calling thread
            // until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                IsStartUp = false;
                ButtonName = Translator.Translate("TriggerOsc_Start");
            });
        }
        public void OnStateChanged(string moduleGuid, int state, string message)
        {

        }
        /// <summary>
        /// This is the only place that sets the running state; once IsStartUp is true, the next
        /// StartUpCommand acts as a stop.
        /// </summary>
        public void OnStartReadData(string moduleGuid)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ButtonName = Translator.Translate("TriggerOsc_Stop");
                IsStartUp = true;
            });
        }
        public void OnReadDataProgress(string moduleGuid, double progress, double total)
        {
        }
        public void OnReadDataFinished(string moduleGuid, object result)
        {
            // Callbacks for other modules, and results of other types, leave the running state
            // untouched.
            if (moduleGuid != ModuleGuid)
                return;
            if (result is ReadDataModuleResult)
            {
                // With auto load on, the panel stays running after a read completes: for example,
                // IsAutoLoad true keeps IsStartUp true and the button labelled Stop.
                if (!IsAutoLoad)
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsStartUp = false;
                        ButtonName = Translator.Translate("TriggerOsc_Start");
                    });
            }
        }

        public void OnReadData(string moduleGuid, object triggerData)
        {

        }
        #endregion
    }
}
