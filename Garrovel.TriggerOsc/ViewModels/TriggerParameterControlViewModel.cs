/*
 * Backs a trigger-oscilloscope parameter panel for one module. It keeps the capture channels the
 * user picks, two trigger conditions and the relation between them, and GetTriggerInfo turns these
 * into a TriggerInfo. Each trigger-parameter setter writes that TriggerInfo onto the module, and
 * closing the panel saves it to TriggerInfo.dat under the project's trigger directory, from where
 * Initialize reloads it. Start, Stop and ReadTriggerDataCommand drive the agent, while its
 * callbacks update IsStartUp, IsReading, IsFinish, Status and ProgressValue. Status, progress and
 * the auto-read flag are republished through Prism events, and with auto-read on, capture and read
 * repeat until it is switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Garrovel.BootInfoAgent;
using Garrovel.ConfigData;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Garrovel.ProjectInterface;
using Garrovel.TriggerOsc.Models;
using Garrovel.TranslatorLibrary;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Ioc;

namespace Garrovel.TriggerOsc.ViewModels
{
    /// <summary>
    /// Listens to user-type events from construction, and to connection and trigger-data events
    /// from Initialize onwards; OnClosed undoes all three registrations. Each callback that acts
    /// first checks that the module GUID is this panel's.
    /// </summary>
    public class TriggerParameterControlViewModel : ModuleDataContextBase, ITriggerDataEvent, IConnectionEvent, IUserTypeEvent
    {
        /// <summary>
        /// EventID stamped on the Status, progress and auto-read messages this panel publishes;
        /// incoming auto-read requests are matched on 1351 instead.
        /// </summary>
        private const int TriggerOscEventId = 1350;

        private readonly IContainerExtension _container;
        private readonly TriggerParamMessage _triggerParamMessage;
        private readonly MessageEvent _messageEvent;
        private readonly ProgressBarEvent _progressBarEvent;
        private readonly ParamTransferEvent _paramTransferEvent;
        private readonly SubscriptionToken _triggerParamToken;
        private readonly SubscriptionToken _paramTransferToken;
        /// <summary>
        /// Set in Initialize and null before it, which OnUserTypeChanged checks for.
        /// </summary>
        private ITriggerAgent _triggerOscAgent;

        private bool _isAutoRead;
        private bool _isFinish;
        private bool _isReading;
        private bool _isStartUp;
        private double _preTriggerPercentage;
        private int _samplingCoeff;
        private int _progress;
        private RelationTypeInfo _relation;
        private OscChannel _leftTriggerObject;
        private OscChannel _rightTriggerObject;
        private ConditionTypeInfo _leftConditionType;
        private ConditionTypeInfo _rightConditionType;
        private double _leftThresholdValue;
        private double _rightThresholdValue;
        /// <summary>
        /// Defaults used until ReadClockInterval gets values from an online module.
        /// </summary>
        private int _maxSupportChannelCount = 16;
        private double _minInterval = 62.5;
        private string _status = Translator.Translate("TriggerOsc_NotStarted");
        private Cursor targetCursor = Cursors.Arrow;

        public ObservableCollection<OscItemBase> OscItemBases { get; set; } = new ObservableCollection<OscItemBase>();

        public ObservableCollection<RelationTypeInfo> RelationTypes { get; set; } = new ObservableCollection<RelationTypeInfo>();

        public ObservableCollection<ConditionTypeInfo> LeftConditionTypes { get; set; } = new ObservableCollection<ConditionTypeInfo>();

        public ObservableCollection<ConditionTypeInfo> RightConditionTypes { get; set; } = new ObservableCollection<ConditionTypeInfo>();

        public ObservableCollection<OscChannel> SelectedOscChannels { get; set; } = new ObservableCollection<OscChannel>();

        /// <summary>
        /// Clears the list and refills it with the agent's condition types; used when the chosen
        /// trigger channel is not DIGITAL or is missing. Needs _triggerOscAgent, so only valid
        /// after Initialize has set it.
        /// </summary>
        private void AddValueType(ObservableCollection<ConditionTypeInfo> conditionTypes)
        {
            conditionTypes.Clear();
            conditionTypes.AddRange(_triggerOscAgent.GetConditionTypes());
        }

        /// <summary>
        /// Clears the list and refills it with the agent's condition types; used when the chosen
        /// trigger channel has DataType.DIGITAL.
        /// </summary>
        private void AddBoolType(ObservableCollection<ConditionTypeInfo> conditionTypes)
        {
            conditionTypes.Clear();
            conditionTypes.AddRange(_triggerOscAgent.GetConditionTypes());
        }

        /// <summary>
        /// Returns default(UserType) when the module agent finds no module for ModuleGuid.
        /// </summary>
        private UserType GetModuleUserType()
        {
            UserType userType = default(UserType);
            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);
            if (null != module)
            {
                userType = module.UserType;
            }
            return userType;
        }

        /// <summary>
        /// 获取用户类型对应选项触发通道
        /// </summary>
        /// <param name="userType"></param>
        public void OnUserTypeChanged(string moduleGuid, UserType userType)
        {
            // Only this panel's module counts, and only once Initialize has set the agent.
            if (moduleGuid != ModuleGuid || _triggerOscAgent == null) return;
            OscInfo oscInfo = _triggerOscAgent.GetOscInfo(ModuleGuid);

            if (null == oscInfo)
            {
                return;
            }

            // Items and condition channels are cleared and refilled for the new user type; when
            // the agent returns null or nothing, the lists stay empty.
            IList<OscItemBase> oscItems = oscInfo.GetOscItems(userType);


            OscItemBases.Clear();

            if (oscItems != null && oscItems.Count > 0)
            {
                OscItemBases.AddRange(oscItems);
            }

            OscConditionChannel.Clear();
            OscChannel[] conditionChannels = _triggerOscAgent.GetConditionChannel(ModuleGuid, userType);

            if (conditionChannels != null)
            {
                OscConditionChannel.AddRange(conditionChannels);
            }

        }


        /// <summary>
        /// Registers for user-type events and subscribes both Prism events before Initialize runs.
        /// The third Subscribe argument keeps the subscriber strongly referenced, so OnClosed has
        /// to unsubscribe with the stored tokens.
        /// </summary>
        public TriggerParameterControlViewModel(IContainerExtension container, IEventAggregator eventAggregator)
        {
            ProjectEventAgentContainer.UserTypeEventAgent.Register(this);
            _container = container;

            _triggerParamMessage = eventAggregator.GetEvent<TriggerParamMessage>();
            _messageEvent = eventAggregator.GetEvent<MessageEvent>();
            _progressBarEvent = eventAggregator.GetEvent<ProgressBarEvent>();

            // 照应主框架发出的更改自动读取事件
            _triggerParamToken = _triggerParamMessage.Subscribe(
                (p) =>
                {
                    // Only Require messages with EventID 1351 for this module reach here.
                    // Assigning through the IsAutoRead setter republishes the flag and may start
                    // capture.
                    IsAutoRead = p.IsAuto;
                }, ThreadOption.UIThread, true,
                f => (f.EventID == 1351 && f.Type == EventType.Require && f.ModuleGuid == ModuleGuid));





            // 订阅主框架发出的启动事件
            _paramTransferEvent = eventAggregator.GetEvent<ParamTransferEvent>();
            // Hardware_Trigger_Stop messages carry a bool: true stops a running capture, false
            // starts one if none is running. A repeat in the same state does nothing.
            _paramTransferToken = _paramTransferEvent.Subscribe((p) =>
            {
                if ((bool)p.Data)
                {
                    if (IsStartUp)
                    {
                        this.Stop();
                    }
                }
                else
                {
                    if (!IsStartUp)
                    {
                        this.Start();
                    }
                }
            }
            , ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.Hardware_Trigger_Stop));
        }

        /// <summary>
        /// Builds &lt;trigger dir&gt;/&lt;module GUID&gt;/TriggerInfo.dat, the same path OnClosed
        /// saves to, and lets the agent load it. A null result makes Initialize fall back to
        /// defaults.
        /// </summary>
        private TriggerInfo GetModuleTriggerInfo(Module module)
        {
            string triggerRootDir = ProjectAgentContainer.ProjectAgent.Project.GetTriggerDir();
            string moduleGuid = module.Guid;
            string triggerDir = Path.Combine(triggerRootDir, moduleGuid);
            string fileName = Path.Combine(triggerDir, "TriggerInfo.dat");

            return ProjectAgentContainer.ProjectAgent.TriggerOscAgent.LoadTriggerInfoFile(fileName);
        }

        /// <summary>
        /// Order matters. The CollectionChanged handler is hooked before any channel is selected,
        /// so selections made by LoadTrigger refresh the condition channels and push TriggerInfo to
        /// the module. The channel lists are filled before LoadTrigger, which only selects channels
        /// already present in OscChannels.
        /// </summary>
        private void Initialize()
        {

            SelectedOscChannels.CollectionChanged += SelectedOscChannels_CollectionChanged;

            // Connection and trigger-data callbacks can only reach this instance from here on.
            ProjectEventAgentContainer.ConnectionEventAgent.Register(this);

            ProjectEventAgentContainer.TriggerDataEventAgent.Register(this);

            _triggerOscAgent = ProjectAgentContainer.ProjectAgent.TriggerOscAgent;

            UserType userType = GetModuleUserType();

            //通道初始化
            //OscChannels
            OscChannel[] triggerChannels = _triggerOscAgent.GetTriggerChannel(ModuleGuid, userType);

            //OscConditionChannel
            OscChannel[] conditionChannels = _triggerOscAgent.GetConditionChannel(ModuleGuid, userType);

            // Items and channels are appended rather than replaced, so these lists are expected to
            // be empty on entry.
            IList<OscItemBase> oscItems = _triggerOscAgent.GetOscInfo(ModuleGuid).GetOscItems(userType);

            if (oscItems != null && oscItems.Any())
            {
                OscItemBases.AddRange(oscItems);
            }

            if (triggerChannels != null)
            {
                OscChannels.AddRange(triggerChannels);
            }

            if (conditionChannels != null)
            {
                OscConditionChannel.AddRange(conditionChannels);
            }

            //条件触发逻辑关系
            RelationTypeInfo[] relationTypeInfos = _triggerOscAgent.GetRelationTypes();


            if (relationTypeInfos != null)
                RelationTypes.AddRange(relationTypeInfos);

            // Validation runs before any saved trigger is loaded, so with no selected channels it
            // first publishes false; LoadTrigger publishes again at its end.
            ResetSubmitButton();
            SendValidation();
            // Reads interval and channel limit before defaults or saved values are applied, so the
            // device's limit is already in force when LoadTrigger adds channels.
            ReadClockInterval();

            #region 默认条件参数

            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);
            if (null == module)
            {
                return;
            }

            // A saved trigger replaces all of the defaults below.
            TriggerInfo triggerInfo = this.GetModuleTriggerInfo(module);
            if (triggerInfo != null)
            {
                this.LoadTrigger(triggerInfo);
                return;
            }

            // Each of these setters goes through OscParamSetProperty, so the module gets a fresh
            // TriggerInfo and is marked modified after every assignment.
            SamplingCoeff = 1;
            PreTriggerPercentage = 0;


            Relation = RelationTypes.FirstOrDefault();


            // Both sides default to the first condition channel, or null when there is none; the
            // condition type list is then chosen to match that channel's data type.
            LeftTriggerObject = OscConditionChannel.FirstOrDefault();
            GetLeftRangeAndPrecision(LeftTriggerObject);

            RightTriggerObject = OscConditionChannel.FirstOrDefault();
            GetRightRangeAndPrecision(RightTriggerObject);

            if (LeftTriggerObject != null && LeftTriggerObject.DataType == DataType.DIGITAL)
            {
                AddBoolType(LeftConditionTypes);
            }
            else
            {
                AddValueType(LeftConditionTypes);
            }
            LeftConditionType = LeftConditionTypes.FirstOrDefault();
            LeftThresholdValue = 0;


            if (RightTriggerObject != null && RightTriggerObject.DataType == DataType.DIGITAL)
            {
                AddBoolType(RightConditionTypes);
            }
            else
            {
                AddValueType(RightConditionTypes);
            }
            RightConditionType = RightConditionTypes.FirstOrDefault();
            RightThresholdValue = 0;

            #endregion

        }

        /// <summary>
        /// Skips the device only when the module is known and offline; an unknown module still
        /// queries the agent. The agent reports an interval of -1 on failure, and any failure
        /// leaves MinInterval and MaxSupportChannelCount unchanged.
        /// </summary>
        private void ReadClockInterval()
        {
            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);
            if (null != module && !module.IsOnline)
            {
                return;
            }

            try
            {
                double interval = ProjectAgentContainer.ProjectAgent.TriggerOscAgent.GetTimeMinInterval(ModuleGuid);
                if (-1 == interval)
                {
                    Status = Translator.Translate("TriggerOsc_ReadSamplingTimeFail");
                    return;
                }
                // MinInterval goes through OscParamSetProperty, so a successful read also writes
                // TriggerInfo and marks the module modified.
                this.MinInterval = interval;
                this.Status = Translator.Translate("TriggerOsc_ReadSamplingTimeSuccess");

                // A count of 0 or less keeps the current limit.
                int maxSupportChannelCount = ProjectAgentContainer.ProjectAgent.TriggerOscAgent.GetMaxChannelCount(ModuleGuid);
                if (0 < maxSupportChannelCount){
                    MaxSupportChannelCount = maxSupportChannelCount;
                }
            }
            catch (TriggerOscAgentException ex)
            {
                this.Status = ex.Message;
            }
        }

        /// <summary>
        /// Runs on every add, remove or replace in SelectedOscChannels, including the swaps done by
        /// the move commands and each add made during LoadTrigger.
        /// </summary>
        private void SelectedOscChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetSubmitButton();
            SendValidation();

            // TriggerInfo is built before the condition list is cleared, so it still holds the
            // current left and right channels. They are then looked up again by Id in the
            // refreshed list, falling back to its first entry, or to null if it is empty. The
            // module gets the TriggerInfo without IsModified being set.
            TriggerInfo triggerInfo = GetTriggerInfo();

            UserType userType = GetModuleUserType();
            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);

            if (null != module)
            {
                module.TriggerInfo = triggerInfo;
            }

            OscChannel[] conditionChannels = ProjectAgentContainer.ProjectAgent.TriggerOscAgent.GetConditionChannel(ModuleGuid, userType);

            OscConditionChannel.Clear();
            if (conditionChannels != null)
            {
                OscConditionChannel.AddRange(conditionChannels);
            }

            if (triggerInfo.ConditionCollection.ConditionA.Channel != null)
                LeftTriggerObject =
                OscConditionChannel.Where((m) => m.Id == triggerInfo.ConditionCollection.ConditionA.Channel.Id).SingleOrDefault();
            if (LeftTriggerObject == null)
                LeftTriggerObject = OscConditionChannel.FirstOrDefault();

            if (triggerInfo.ConditionCollection.ConditionB.Channel != null)
                RightTriggerObject =
                OscConditionChannel.Where((channel) => channel.Id == triggerInfo.ConditionCollection.ConditionB.Channel.Id).SingleOrDefault();
            if (RightTriggerObject == null)
                RightTriggerObject = OscConditionChannel.FirstOrDefault();
        }

        /// <summary>
        /// Unhooks all events first, then stops a running capture, then assigns the current
        /// TriggerInfo to the module and saves it to the file Initialize loads from.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            ProjectEventAgentContainer.ConnectionEventAgent.UnRegister(this);
            ProjectEventAgentContainer.UserTypeEventAgent.UnRegister(this);
            ProjectEventAgentContainer.TriggerDataEventAgent.UnRegister(this);
            _triggerParamMessage.Unsubscribe(_triggerParamToken);
            _paramTransferEvent.Unsubscribe(_paramTransferToken);
            // A closed panel restarts no capture after a finished read.
            _isAutoRead = false;

            // StopItCommand runs Stop directly; if the stop fails it shows a message, and saving
            // below still happens.
            if (IsStartUp)
            {
                this.StopItCommand.Execute(this);
            }

            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);


            if (null != module)
            {
                TriggerInfo triggerInfo = GetTriggerInfo();
                module.TriggerInfo = triggerInfo;

                string triggerRootDir = ProjectAgentContainer.ProjectAgent.Project.GetTriggerDir();
                string moduleGuid = module.Guid;
                string triggerDir = Path.Combine(triggerRootDir, moduleGuid);
                string fileName = Path.Combine(triggerDir, "TriggerInfo.dat");

                ProjectAgentContainer.ProjectAgent.TriggerOscAgent.SaveTriggerInfo(fileName, module.Guid, triggerInfo);
            }
        }

        public override void OnInitialized()
        {
            Initialize();
        }

        /// <summary>
        /// 可选采集通道
        /// </summary>
        public ObservableCollection<OscChannel> OscChannels
        {
            get { return _oscChannels; }
            set { _oscChannels = value; }
        }


        /// <summary>
        /// 触发条件通道
        /// </summary>
        public ObservableCollection<OscChannel> OscConditionChannel
        {
            get { return _oscConditionChannel; }
            set { _oscConditionChannel = value; }
        }


        private ObservableCollection<OscChannel> _oscConditionChannel = new ObservableCollection<OscChannel>();


        private ObservableCollection<OscChannel> _oscChannels = new ObservableCollection<OscChannel>();

        /// <summary>
        /// Moves the passed channels one at a time until MaxSupportChannelCount is reached. Example
        /// with a limit of 16 and 15 selected: of three passed channels the first is added, then
        /// the message appears and the other two stay available. The items are copied first so the
        /// loop does not iterate the passed list while the collections change.
        /// </summary>
        public ICommand AddSelectItemsCommand
        {
            get
            {
                return new UIDelegateCommand<IList>(p =>
                {
                    if (p != null)
                    {
                        List<OscChannel> channels = new List<OscChannel>();
                        foreach (OscChannel channel in p)
                        {
                            channels.Add(channel);
                        }
                        foreach (OscChannel channel in channels)
                        {
                            if (SelectedOscChannels.Count >= MaxSupportChannelCount)
                            {
                                string tip = Translator.Translate("TriggerOsc_MaximumChannelCount");
                                string title = Translator.Translate("TriggerOsc_Prompt");
                                MessageBox.Show(tip, title);
                                return;
                            }
                            SelectedOscChannels.Add(channel);
                            OscChannels.Remove(channel);
                        }
                    }
                });
            }
        }

        private OscChannelItem _selectedChannelItem;

        /// <summary>
        /// 对多个通道选择
        /// </summary>
        public OscChannelItem SelectedChannelItem
        {
            get
            {
                return _selectedChannelItem;
            }
            set
            {
                // Changing the item is what makes the view re-read CanBeAdd.
                if (_selectedChannelItem == value)
                {
                    return;
                }

                _selectedChannelItem = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CanBeAdd"));
            }
        }

        /// <summary>
        /// False when the limit is reached, no item is chosen, or the item's channel is already
        /// selected.
        /// </summary>
        public bool CanBeAdd
        {
            get
            {
                if (SelectedOscChannels.Count >= MaxSupportChannelCount)
                {
                    return false;
                }
                if (null == SelectedChannelItem)
                {
                    return false;
                }
                if (SelectedOscChannels.Contains(SelectedChannelItem.Channel))
                {
                    return false;
                }
                return true;
            }
        }

        public void OnStart(string moduleGuid)
        {

        }

        /// <summary>
        /// Only clears IsStartUp; Status and IsFinish keep their values.
        /// </summary>
        public void OnStop(string moduleGuid)
        {
            if (moduleGuid == ModuleGuid)
            {
                IsStartUp = false;
            }
        }

        /// <summary>
        /// Reacts only to OscState.CONFIGED. It marks capture finished and, after a 300 ms delay,
        /// starts the data read through ReadTriggerDataCommand from the delay's continuation rather
        /// than inside this callback.
        /// </summary>
        public void OnStateChanged(string moduleGuid, int state, string message)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }

            if (state == (int)OscState.CONFIGED)
            {
                this.Status = Translator.Translate("TriggerOsc_FinishedSampling");
                IsFinish = true;

                Task.Delay(300).ContinueWith((p) =>
                {
                    //在这触发取读点数据的命令
                    ReadTriggerDataCommand.Execute(this);
                });
            }
        }

        /// <summary>
        /// Adds a channel picked in a tree, skips one already selected, removes it from OscChannels
        /// and hides the tree item. The limit check comes first, so at the limit even a duplicate
        /// shows the message.
        /// </summary>
        public ICommand AddTreeSelectItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannelItem>(p =>
                {
                    if (SelectedOscChannels.Count >= MaxSupportChannelCount)
                    {
                        string tip = Translator.Translate("TriggerOsc_MaximumChannelCount");
                        string title = Translator.Translate("TriggerOsc_Prompt");
                        MessageBox.Show(tip, title);
                        return;
                    }
                    if (SelectedOscChannels.Contains(p.Channel))
                    {
                        return;
                    }
                    SelectedOscChannels.Add(p.Channel);
                    OscChannels.Remove(p.Channel);
                    p.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// LoadTrigger calls this for each saved channel, so once the limit is reached each
        /// remaining saved channel shows the message.
        /// </summary>
        public ICommand AddSelectItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    if (SelectedOscChannels.Count >= MaxSupportChannelCount)
                    {
                        string tip = Translator.Translate("TriggerOsc_MaximumChannelCount");
                        string title = Translator.Translate("TriggerOsc_Prompt");
                        MessageBox.Show(tip, title);
                        return;
                    }
                    SelectedOscChannels.Add(p);
                    OscChannels.Remove(p);
                });
            }
        }

        /// <summary>
        /// Returns the passed channels to OscChannels; no limit applies here. They are copied first
        /// for the same reason as in AddSelectItemsCommand.
        /// </summary>
        public ICommand RemoveSelectItemsCommand
        {
            get
            {
                return new UIDelegateCommand<IList>(p =>
                {
                    if (p != null)
                    {
                        List<OscChannel> channels = new List<OscChannel>();
                        foreach (OscChannel channel in p)
                        {
                            channels.Add(channel);
                        }
                        foreach (OscChannel channel in channels)
                        {
                            this.OscChannels.Add(channel);
                            SelectedOscChannels.Remove(channel);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Swaps the channel with its upper neighbour. After the swap it sits at i-1, so later
        /// iterations find no match. The first item stays where it is.
        /// </summary>
        public ICommand UpMoveItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    for (int i = 0; i < SelectedOscChannels.Count; i++)
                    {
                        if (SelectedOscChannels[i] == p)
                        {
                            if (i == 0)
                            {
                                return;
                            }
                            SelectedOscChannels[i] = SelectedOscChannels[i - 1];
                            SelectedOscChannels[i - 1] = p;
                        }
                    }
                });
            }
        }

        public ICommand DownMoveItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    // The loop ends after the swap, so the item moves one step down; the last
                    // item stays where it is.
                    for (int i = 0; i < SelectedOscChannels.Count; i++)
                    {
                        if (SelectedOscChannels[i] == p)
                        {
                            if (i == SelectedOscChannels.Count - 1)
                            {
                                return;
                            }
                            SelectedOscChannels[i] = SelectedOscChannels[i + 1];
                            SelectedOscChannels[i + 1] = p;
                            return;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Swaps rather than shifts. With [a, b, c], moving c to the top gives [c, b, a]. A single
        /// item, or the item already on top, stays where it is.
        /// </summary>
        public ICommand TopMoveItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    if (SelectedOscChannels.Count == 1)
                    {
                        return;
                    }
                    for (int i = 0; i < SelectedOscChannels.Count; i++)
                    {
                        if (SelectedOscChannels[i] == p)
                        {
                            SelectedOscChannels[i] = SelectedOscChannels[0];
                            SelectedOscChannels[0] = p;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Appends the channel to the end of OscChannels.
        /// </summary>
        public ICommand DeleteItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    SelectedOscChannels.Remove(p);
                    OscChannels.Add(p);
                });
            }
        }

        /// <summary>
        /// Channel picked by StartMoveItemCommand for a drag onto the selected list.
        /// MoveAddItemCommand adds it and RemoveMoveItemCommand drops it.
        /// </summary>
        private OscChannel _moveOscChannel;

        public ICommand StartMoveItemCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    _moveOscChannel = p;
                    TargetCursor = Cursors.Hand;
                });
            }
        }

        public ICommand RemoveMoveItemCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    if (_moveOscChannel != null)
                    {
                        _moveOscChannel = null;
                    }
                    TargetCursor = Cursors.Arrow;
                });
            }
        }

        /// <summary>
        /// Does nothing unless a channel was picked. The cursor resets before the limit check, so
        /// it also resets when the add is refused.
        /// </summary>
        public ICommand MoveAddItemCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    if (null != _moveOscChannel)
                    {
                        TargetCursor = Cursors.Arrow;
                        if (SelectedOscChannels.Count >= MaxSupportChannelCount)
                        {
                            string tip = Translator.Translate("TriggerOsc_MaximumChannelCount");
                            string title = Translator.Translate("TriggerOsc_Prompt");
                            MessageBox.Show(tip, title);
                            return;
                        }
                        SelectedOscChannels.Add(_moveOscChannel);
                        OscChannels.Remove(_moveOscChannel);
                    }
                });
            }
        }

        /// <summary>
        /// Updates only the left range text for the channel passed in.
        /// </summary>
        public ICommand LeftTriggerCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    this.GetLeftRangeAndPrecision(p);
                });
            }
        }

        /// <summary>
        /// Example: Minimum -10 and Maximum 10 give "-10~10". When both are zero, no range is shown
        /// and the text is cleared. A null channel leaves the previous text.
        /// </summary>
        private void GetLeftRangeAndPrecision(OscChannel channel)
        {
            if (channel == null)
            {
                return;
            }

            if (channel.Minimum != 0 || channel.Maximum != 0)
            {
                this.LeftValueRange = string.Format("{0}~{1}", channel.Minimum, channel.Maximum);
            }
            else
            {
                this.LeftValueRange = string.Empty;
            }
        }

        /// <summary>
        /// Example: 0 gives "1", 1 gives "0.1", and 3 pads "1" to "001" and gives "0.001".
        /// </summary>
        private string ConvertToPrecisionString(int precision)
        {
            if (precision == 0)
            {
                return "1";
            }
            else
            {
                return "0." + "1".PadLeft(precision, '0');
            }
        }


        public ICommand RightTriggerCommand
        {
            get
            {
                return new UIDelegateCommand<OscChannel>(p =>
                {
                    this.GetRightRangeAndPrecision(p);
                });
            }
        }

        /// <summary>
        /// Same rule as the left side, written to RightValueRange.
        /// </summary>
        private void GetRightRangeAndPrecision(OscChannel channel)
        {
            if (null == channel)
            {
                return;
            }

            if (channel.Minimum != 0 || channel.Maximum != 0)
            {
                this.RightValueRange = string.Format("{0}~{1}", channel.Minimum, channel.Maximum);
            }
            else
            {
                this.RightValueRange = string.Empty;
            }
        }

        private string _leftRange = string.Empty;

        public string LeftValueRange
        {
            get { return _leftRange; }
            set { SetProperty(ref _leftRange, value); }
        }

        private string _leftPrecision = string.Empty;

        public string LeftPrecision
        {
            get { return _leftPrecision; }
            set { SetProperty(ref _leftPrecision, value); }
        }

        private string _rightValueRange = string.Empty;

        public string RightValueRange
        {
            get { return _rightValueRange; }
            set { SetProperty(ref _rightValueRange, value); }
        }

        private string _rightPrecision = string.Empty;

        public string RightPrecision
        {
            get { return _rightPrecision; }
            set { SetProperty(ref _rightPrecision, value); }
        }

        /// <summary>
        /// 启动命令
        /// </summary>
        public ICommand StartUpCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    Start();
                });
            }
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        private void Start()
        {
            // The TriggerInfo sent to the agent is built from the current panel state. A false
            // return shows a message and leaves IsStartUp unchanged. The state update goes through
            // the dispatcher because Start is also reached from the background task started in
            // OnReadDataFinished.
            TriggerInfo triggerInfo = GetTriggerInfo();
            try
            {
                if (!ProjectAgentContainer.ProjectAgent.TriggerOscAgent.Start(ModuleGuid, triggerInfo))
                {
                    MessageBox.Show(Translator.Translate("TriggerOsc_StartFail"));
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.IsStartUp = true;
                    IsFinish = false;
                    this.Status = Translator.Translate("TriggerOsc_ReadyForData");
                });
            }
            catch (TriggerOscAgentException e)
            {
                MessageBox.Show(e.Message ?? "");
            }
        }

        /// <summary>
        /// 停止采集命令
        /// </summary>
        public ICommand StopItCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    Stop();
                });
            }
        }

        /// <summary>
        /// IsStartUp, IsFinish, progress and reading state are reset only when the agent reports
        /// success. On false or an agent exception they keep their values.
        /// </summary>
        private void Stop()
        {
            try
            {
                if (ProjectAgentContainer.ProjectAgent.TriggerOscAgent.Stop(ModuleGuid))
                {
                    this.IsStartUp = false;
                    IsFinish = false;
                    this.Status = Translator.Translate("TriggerOsc_StopTriggerData");

                    ProgressValue = 0;

                    IsReading = false;
                }
                else
                {
                    MessageBox.Show(Translator.Translate("TriggerOsc_OperateFail"));
                }
            }
            catch (TriggerOscAgentException e)
            {
                MessageBox.Show(Translator.Translate("TriggerOsc_Error") + e.Message);
            }
        }

        /// <summary>
        /// 取消读取命令
        /// </summary>
        public ICommand CancelReadTriggerCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    // Cancels on the agent without checking a result and clears IsReading;
                    // IsStartUp is left as it is.
                    ProjectAgentContainer.ProjectAgent.TriggerOscAgent.CancelReadTriggerData(ModuleGuid);
                    IsReading = false;
                    this.Status = Translator.Translate("TriggerOsc_CancelRead");
                });
            }
        }

        /// <summary>
        /// Starts the agent's read and resets progress. Progress and completion are handled by
        /// OnReadDataProgress and OnReadDataFinished.
        /// </summary>
        public ICommand ReadTriggerDataCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    ProjectAgentContainer.ProjectAgent.TriggerOscAgent.ReadData(ModuleGuid);
                    IsReading = true;
                    this.Status = Translator.Translate("TriggerOsc_ReadingData");

                    ProgressValue = 0;
                });
            }
        }

        #region 配置参数

        /// <summary>
        /// 触发百分比
        /// </summary>
        public double PreTriggerPercentage
        {
            get { return _preTriggerPercentage; }
            set { OscParamSetProperty(ref _preTriggerPercentage, value); }
        }

        /// <summary>
        /// 降采样系数
        /// </summary>
        public int SamplingCoeff
        {
            get { return _samplingCoeff; }
            set { OscParamSetProperty(ref _samplingCoeff, value); }
        }

        /// <summary>
        /// 逻辑关系
        /// </summary>
        public RelationTypeInfo Relation
        {
            get { return _relation; }
            set { OscParamSetProperty(ref _relation, value); }
        }

        /// <summary>
        /// 左触发对象
        /// </summary>
        public OscChannel LeftTriggerObject
        {
            get { return _leftTriggerObject; }
            set { OscParamSetProperty(ref _leftTriggerObject, value); }
        }

        /// <summary>
        /// 右触发对象
        /// </summary>
        public OscChannel RightTriggerObject
        {
            get { return _rightTriggerObject; }
            set { OscParamSetProperty(ref _rightTriggerObject, value); }
        }

        /// <summary>
        /// 左参照
        /// </summary>
        public ConditionTypeInfo LeftConditionType
        {
            get { return _leftConditionType; }
            set { OscParamSetProperty(ref _leftConditionType, value); }
        }

        /// <summary>
        /// 右参照
        /// </summary>
        public ConditionTypeInfo RightConditionType
        {
            get { return _rightConditionType; }
            set { OscParamSetProperty(ref _rightConditionType, value); }
        }

        /// <summary>
        /// 左阈     
        /// </summary>
        public double LeftThresholdValue
        {
            get { return _leftThresholdValue; }
            set { OscParamSetProperty(ref _leftThresholdValue, value); }
        }

        /// <summary>
        /// 右阈     
        /// </summary>
        public double RightThresholdValue
        {
            get { return _rightThresholdValue; }
            set { OscParamSetProperty(ref _rightThresholdValue, value); }
        }

        /// <summary>
        /// 最小间隔时间
        /// </summary>
        public double MinInterval
        {
            get { return _minInterval; }
            set { OscParamSetProperty(ref _minInterval, value); }
        }

        /// <summary>
        /// 最大支持通道数
        /// </summary>
        public int MaxSupportChannelCount
        {
            get { return _maxSupportChannelCount; }
            set { SetProperty(ref _maxSupportChannelCount, value); }
        }

        #endregion

        #region 动态参数

        /// <summary>
        /// 是否已经启动
        /// </summary>
        public bool IsStartUp
        {
            get { return _isStartUp; }
            set { SetProperty(ref _isStartUp, value); }
        }

        /// <summary>
        /// 是否已经采集完毕
        /// </summary>
        public bool IsFinish
        {
            get { return _isFinish; }
            set { SetProperty(ref _isFinish, value); }
        }


        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                // Publishes a MessageEvent on every assignment, even when the text is unchanged,
                // so repeated status messages reach subscribers each time.
                SetProperty(ref _status, value);
                MessageEvent eventArg = new MessageEvent { Message = _status, Type = EventType.Notice, ModuleGuid = ModuleGuid, EventID = TriggerOscEventId };
                _messageEvent.Publish(eventArg);
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public int ProgressValue
        {
            get { return _progress; }
            set
            {
                // Publishes on every assignment with a fixed maximum of 100, so values are
                // percentages.
                SetProperty(ref _progress, value);

                ProgressBarEvent arg = new ProgressBarEvent { Value = _progress, MaxValue = 100, Type = EventType.Notice, ModuleGuid = ModuleGuid, EventID = TriggerOscEventId };
                _progressBarEvent.Publish(arg);
            }
        }

        /// <summary>
        /// 自动读取
        /// </summary>
        public bool IsAutoRead
        {
            get { return _isAutoRead; }
            set
            {
                SetProperty(ref _isAutoRead, value);

                //发出事件
                TriggerParamMessage eventArg = new TriggerParamMessage { Type = EventType.Request, EventID = TriggerOscEventId, ModuleGuid = ModuleGuid, IsAuto = value };
                // The outgoing message is a Request with EventID 1350, which the constructor's
                // filter (Require, 1351) does not accept, so setting the flag does not come back
                // into this setter.
                _triggerParamMessage.Publish(eventArg);

                // Turning auto-read on while no read and no capture is in progress starts capture
                // at once. Turning it off does not stop a running capture.
                if (!IsReading && !IsStartUp && _isAutoRead)
                {
                    StartUpCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 正在上载中
        /// </summary>
        public bool IsReading
        {
            get { return _isReading; }
            set { SetProperty(ref _isReading, value); }
        }

        #endregion

        /// <summary>
        /// Shared setter for every trigger parameter. After storing the value it rebuilds the whole
        /// TriggerInfo and assigns it to the module with IsModified set, even when SetProperty
        /// reports no change. It returns the SetProperty result.
        /// </summary>
        protected bool OscParamSetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            bool ret = base.SetProperty(ref storage, value, propertyName);

            TriggerInfo triggerInfo = GetTriggerInfo();
            Module module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(ModuleGuid);
            if (null != module)
            {
                module.TriggerInfo = triggerInfo;
                module.IsModified = true;
            }

            return ret;
        }

        /// <summary>
        /// Builds a new TriggerInfo on each call; ChannelCollection is a separate list holding the
        /// selected channels in their current order. A missing relation gives RelationType 0. A
        /// missing condition type falls back to a new ConditionTypeInfo's Value. A null trigger
        /// object leaves that condition as ConditionCollection creates it.
        /// </summary>
        public TriggerInfo GetTriggerInfo()
        {
            TriggerInfo triggerInfo = new TriggerInfo
            {
                PreTriggerPercentage = this.PreTriggerPercentage,
                SamplingCoeff = this.SamplingCoeff,
                ConditionCollection = new ConditionCollection
                {
                    RelationType = Relation == null ? 0 : Relation.Type
                },
                ChannelCollection = SelectedOscChannels.ToList()
            };

            if (null != LeftTriggerObject)
            {
                triggerInfo.ConditionCollection.ConditionA = new ConditionObject
                {
                    Channel = LeftTriggerObject,
                    ThresholdValue = LeftThresholdValue,
                    Type = (LeftConditionType ?? new ConditionTypeInfo()).Value
                };
            }

            if (null != RightTriggerObject)
            {
                triggerInfo.ConditionCollection.ConditionB = new ConditionObject
                {
                    Channel = RightTriggerObject,
                    ThresholdValue = RightThresholdValue,
                    Type = (RightConditionType ?? new ConditionTypeInfo()).Value

                };
            }

            return triggerInfo;
        }

        /// <summary>
        /// Applies settings in order: relation, then selected channels, then left and right trigger
        /// channels by Id, then condition types by Value. Only channels whose Id is in OscChannels
        /// are selected, each through AddSelectItemCommand and so under the channel limit. Each add
        /// fires SelectedOscChannels_CollectionChanged, which may already choose trigger channels;
        /// the Id lookups below then set them from the saved data.
        /// </summary>
        private void LoadTrigger(TriggerInfo triggerInfo)
        {
            if (null == triggerInfo)
            {
                return;
            }

            SamplingCoeff = triggerInfo.SamplingCoeff;
            PreTriggerPercentage = triggerInfo.PreTriggerPercentage;
            // SingleOrDefault gives null when no relation has the saved type, and throws if more
            // than one does.
            Relation = RelationTypes.Where((m) => m.Type == triggerInfo.ConditionCollection.RelationType).SingleOrDefault();

            SelectedOscChannels.Clear();
            if (triggerInfo.ChannelCollection != null)
            {
                foreach (OscChannel channel in triggerInfo.ChannelCollection)
                {
                    if (_oscChannels.Where((m) => m.Id == channel.Id).FirstOrDefault() != null)
                    {
                        AddSelectItemCommand.Execute(channel);
                    }
                }
            }

            // A saved Id missing from the condition list leaves that side null, and AddValueType
            // then supplies its condition types.
            if (triggerInfo.ConditionCollection.ConditionA.Channel != null)
            {
                LeftTriggerObject =
                OscConditionChannel.Where((m) => m.Id == triggerInfo.ConditionCollection.ConditionA.Channel.Id).SingleOrDefault();
                GetLeftRangeAndPrecision(LeftTriggerObject);
            }

            if (triggerInfo.ConditionCollection.ConditionB.Channel != null)
            {
                RightTriggerObject =
                OscConditionChannel.Where((m) => m.Id == triggerInfo.ConditionCollection.ConditionB.Channel.Id).SingleOrDefault();
                GetRightRangeAndPrecision(RightTriggerObject);
            }

            if (LeftTriggerObject != null && LeftTriggerObject.DataType == DataType.DIGITAL)
            {
                AddBoolType(LeftConditionTypes);
            }
            else
            {
                AddValueType(LeftConditionTypes);
            }
            // The condition type is matched by Value. No match leaves it null, which
            // ResetSubmitButton below counts as invalid unless the relation type is 0.
            LeftConditionType = LeftConditionTypes.Where((m) => m.Value == triggerInfo.ConditionCollection.ConditionA.Type).FirstOrDefault();
            LeftThresholdValue = triggerInfo.ConditionCollection.ConditionA.ThresholdValue;

            if (RightTriggerObject != null && RightTriggerObject.DataType == DataType.DIGITAL)
            {
                AddBoolType(RightConditionTypes);
            }
            else
            {
                AddValueType(RightConditionTypes);
            }
            RightConditionType = RightConditionTypes.Where((m) => m.Value == triggerInfo.ConditionCollection.ConditionB.Type).FirstOrDefault();
            RightThresholdValue = triggerInfo.ConditionCollection.ConditionB.ThresholdValue;

            ResetSubmitButton();
            SendValidation();
        }

        private bool _isValidation;
        public bool IsValidation
        {
            get
            {
                return _isValidation;
            }
            set
            {
                SetProperty(ref _isValidation, value);
            }
        }

        /// <summary>
        /// Starts as valid and clears that on the first missing piece. Every relation needs a
        /// selected channel and a relation. Types other than 0 also need a left channel and
        /// condition type. Types 2 and 3 need a right channel and condition type as well. Example:
        /// relation type 1 with a left condition and no right one stays valid. Each invalid outcome
        /// also clears IsFinish.
        /// </summary>
        private void ResetSubmitButton()
        {
            IsValidation = true;

            if (SelectedOscChannels.Count == 0 || Relation == null)
            {
                IsValidation = false;
                IsFinish = false;
                return;
            }

            if (Relation.Type == 0)
            {
                return;
            }

            if (LeftTriggerObject == null || LeftConditionType == null)
            {
                IsValidation = false;
                IsFinish = false;
                return;
            }

            if (Relation.Type == 3 || Relation.Type == 2)
            {
                if (RightTriggerObject == null || RightConditionType == null)
                {
                    IsValidation = false;
                    IsFinish = false;
                    return;
                }
            }
        }
        public void OnReadData(string moduleGuid, object triggerData)
        {

        }

        /// <summary>
        /// Publishes the current IsValidation as a ValidationTrigger transfer. Callers run
        /// ResetSubmitButton first, so the value is up to date.
        /// </summary>
        private void SendValidation()
        {
            ParamTransferEvent eventArg = new ParamTransferEvent { Data = IsValidation, TransferType = TransferType.ValidationTrigger };
            _paramTransferEvent.Publish(eventArg);
        }

        public Cursor TargetCursor
        {
            get { return targetCursor; }
            set { SetProperty(ref targetCursor, value); }
        }

        /// <summary>
        /// 开始读取触发数据
        /// </summary>
        /// <param name="moduleGuid"></param>
        public void OnStartReadData(string moduleGuid)
        {

        }

        /// <summary>
        /// 进度
        /// </summary>
        /// <param name="moduleGuid"></param>
        /// <param name="progress"></param>
        /// <param name="total"></param>
        public void OnReadDataProgress(string moduleGuid, double progress, double total)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }

            // Runs on the UI thread through the dispatcher. Example: progress 37 of total 50 gives
            // (int)74.0 = 74, and fractions are truncated. The finished text replaces the
            // percentage when progress equals total, because only then is the value exactly 100.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressValue = (int)(progress / total * 100);
                this.Status = string.Format("{0}%", ProgressValue);
                if (ProgressValue == 100)
                {
                    this.Status = Translator.Translate("TriggerOsc_FinishedRead");
                    IsReading = false;
                }
            });
        }

        /// <summary>
        /// 读取成功
        /// </summary>
        /// <param name="moduleGuid"></param>
        public void OnReadDataFinished(string moduleGuid, object result)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }

            // Both branches end capture and reading and set IsFinish; only the status text
            // differs. A result of any other type changes no state here.
            ReadDataModuleResult readResult = result as ReadDataModuleResult;

            if (null != readResult)
            {
                if (readResult.State)
                {
                    IsStartUp = false;
                    IsFinish = true;
                    this.Status = Translator.Translate("TriggerOsc_FinishedRead");
                    IsReading = false;

                    ProgressValue = 0;
                }
                else
                {
                    IsStartUp = false;
                    IsFinish = true;
                    this.Status = Translator.Translate("TriggerOsc_ReadDataFail");

                    ProgressValue = 0;
                    IsReading = false;
                }
            }

            // Auto-read restarts capture five seconds after every finished callback, whether the
            // read succeeded or failed and even if the result was not a ReadDataModuleResult,
            // unless auto-read was turned off or the panel closed during the wait.
            if (IsAutoRead)
            {
                //读取数据完成  此时往自己的线程池里添加一个重新启动的任务
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(5000);
                    if (IsAutoRead) StartUpCommand.Execute(this);
                });
            }
        }

        /// <summary>
        /// Re-reads the interval and channel limit each time this module connects.
        /// </summary>
        public void OnConnected(string moduleGuid)
        {
            if (ModuleGuid == moduleGuid)
            {
                ReadClockInterval();
            }
        }

        public void OnDisconnected(string moduleGuid, EventArgs eventArgs)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }

            Status = Translator.Translate("TriggerOsc_Offline");
        }

        public void OnConnecting(string moduleGuid, EventArgs eventArgs)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }

            Status = Translator.Translate("TriggerOsc_Connecting");
        }

        /// <summary>
        /// Lets the view rerun validation and republish it on demand.
        /// </summary>
        public ICommand ValidationCommand
        {
            get
            {
                return new UIDelegateCommand<object>(p =>
                {
                    ResetSubmitButton();
                    SendValidation();
                });
            }
        }
    }
}
