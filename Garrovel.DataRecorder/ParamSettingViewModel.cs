/*
 * Edits the data recorder settings of every module that offers this page's function point.
 * AllChannelItems holds one ModuleGroupItem per such module, with its channels as leaves.
 * SelectedChannelItems holds copies of the chosen leaves under matching groups, at most
 * Constant.MaxChannelCount per module and each channel once. Commands named by string move items
 * between the two trees, clear them, or read and write each listed module's sampling interval,
 * sample count and channel ids through VarManagerAgent. User-type changes rebuild a module's
 * source channels.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectAgent;
using Garrovel.ProjectEventAgent;
using Garrovel.UILibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Garrovel.DataRecorder
{
    class ParamSettingViewModel : ModuleDataContextBase, IConnectionEvent, IUserTypeEvent
    {
        #region Variable declaration
        private ICommand _command;

        /// <summary>
        /// These two defaults are also the values OnClear restores.
        /// </summary>
        private int _samplingInterval = 2;
        private int _samplingCount = 60000;
        public ObservableCollection<ChannelItem> AllChannelItems { get; set; } = new ObservableCollection<ChannelItem>();

        /// <summary>
        /// A parallel tree to AllChannelItems. Groups here are new objects matched to source groups
        /// by ModuleGuid, and leaves are matched by channel id within them.
        /// </summary>
        public ObservableCollection<ChannelItem> SelectedChannelItems { get; set; } = new ObservableCollection<ChannelItem>();


        #endregion

        #region Constructor
        public ParamSettingViewModel()
        {
            Init();
        }
        #endregion

        #region Properties
        internal ParamSettingControl Control { get; set; }

        public int SamplingInterval
        {
            get => _samplingInterval;
            set
            {
                SetProperty(ref _samplingInterval, value);
            }
        }

        public int SamplingCount
        {
            get => _samplingCount;
            set
            {
                SetProperty(ref _samplingCount, value);
            }
        }
        #endregion

        #region User type event
        public void OnUserTypeChanged(string moduleGuid, UserType userType)
        {
            // Only modules that are already listed react. The channels are rebuilt with the user
            // type read back from the module agent, not with the userType argument.
            var moduleItem = GetChannelItem(moduleGuid) as ModuleGroupItem;
            if (moduleItem != null)
            {
                var module = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModule(moduleGuid);

                var oscInfo = ProjectAgentContainer.ProjectAgent.TriggerOscAgent.GetOscInfo(moduleGuid);

                var channelItems = Utility.GetChannelItems(oscInfo, moduleItem, module.UserType);
                if (channelItems != null && channelItems.Any())
                {
                    moduleItem.Items = channelItems;
                }
                else
                {
                    // A module left with no channels is dropped from the source tree; its entries
                    // in SelectedChannelItems are not touched here.
                    AllChannelItems.Remove(moduleItem);
                }
            }
        }
        #endregion

        /// <summary>
        /// The Add and Remove commands act on these two items from the source and destination
        /// trees.
        /// </summary>
        public ChannelItem SourceSelectedChannelItem { get; set; }

        public ChannelItem DestSelectedChannelItem { get; set; }

        #region Initialize
        private void Init()
        {
            AllChannelItems.Clear();
            var modules = ProjectAgentContainer.ProjectAgent.ModuleAgent.GetModules();
            foreach (var module in modules)
            {
                // This GUID is the same page id as DataRecorderControl's PageProperty. Modules
                // without it, or with no channels, are not listed.
                if (Utility.HasFunctionPoint(module.Guid, "8B348B9D-9030-499F-9F0C-F14EE4F6DA5E"))
                {
                    var channelItem = new ModuleGroupItem { ModuleGuid = module.Guid, Name = module.Name, IsExpanded = true };

                    var oscInfo = ProjectAgentContainer.ProjectAgent.TriggerOscAgent.GetOscInfo(module.Guid);

                    var channelItems = Utility.GetChannelItems(oscInfo, channelItem, module.UserType);
                    if (channelItems != null && channelItems.Any())
                    {
                        channelItem.Items = channelItems;
                        AllChannelItems.Add(channelItem);
                    }
                }
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// One command serves all buttons and is created once. The string parameter chooses the
        /// action, and CanExecuteCommand gates Add and Remove.
        /// </summary>
        public ICommand Command => _command ?? (_command = new RelayCommand<string>(ExecuteCommand, CanExecuteCommand));

        private void ExecuteCommand(string parameter)
        {
            switch (parameter)
            {
                case "Add":
                    OnAddChannelItem();
                    break;
                case "Remove":
                    OnRemoveChannelItem();
                    break;
                case "Read":
                    OnRead();
                    break;
                case "Write":
                    OnWrite();
                    break;
                case "Clear":
                    OnClear();
                    break;
            }
        }

        /// <summary>
        /// Reads the recorder settings of each listed module from its drive. The interval and count
        /// shown are the first module's; each module's selection is rebuilt from its channel ids.
        /// </summary>
        private void OnRead()
        {
            var varManagerAgent = ProjectAgentContainer.ProjectAgent.VarManagerAgent;
            var hasSamplingValues = false;
            foreach (var moduleItem in AllChannelItems.OfType<ModuleGroupItem>())
            {
                var guid = moduleItem.ModuleGuid;
                // Prepend puts these first, so reads run in the order interval, count, then each
                // channel id. All stops at the first failed read, and such a module is skipped
                // entirely.
                if (!Constant.Channels.Prepend(Constant.SamplingCount).Prepend(Constant.SamplingInterval).All(id => varManagerAgent.ReadFunctionVar(guid, id, false)))
                {
                    continue;
                }

                // Only the first module whose reads all succeed sets the shown interval and count;
                // later modules' values are read but not shown.
                if (!hasSamplingValues)
                {
                    SamplingInterval = (int)varManagerAgent.GetFunctionVariable(guid, Constant.SamplingInterval).Value;
                    SamplingCount = (int)varManagerAgent.GetFunctionVariable(guid, Constant.SamplingCount).Value;
                    hasSamplingValues = true;
                }

                // The module's previous selection is dropped before it is rebuilt;
                // RemoveChannelItem ignores null when the module had none.
                RemoveChannelItem(GetSelectedChannelItem(moduleItem));
                foreach (var id in Constant.Channels)
                {
                    var channelId = (int)varManagerAgent.GetFunctionVariable(guid, id).Value;
                    // An id with no matching leaf gives null, which CanAddChannelItem rejects; a 0
                    // written for an unused slot is an example when no channel has id 0. Repeated
                    // ids are also rejected, as is anything past the per-module limit.
                    var leafItem = moduleItem.Items.OfType<LeafChannelItem>().FirstOrDefault(item => item.ChannelId == channelId);
                    if (CanAddChannelItem(leafItem))
                    {
                        AddChannelItem(leafItem);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the interval, the count and the module's selected channel ids (0 for the unused
        /// ones) to the drive of each listed module.
        /// </summary>
        private void OnWrite()
        {
            var varManagerAgent = ProjectAgentContainer.ProjectAgent.VarManagerAgent;
            foreach (var moduleItem in AllChannelItems.OfType<ModuleGroupItem>())
            {
                var guid = moduleItem.ModuleGuid;
                var selectedItem = GetSelectedChannelItem(moduleItem) as ModuleGroupItem;
                // A module with no selection gets an empty array and so writes 0 to every channel
                // slot. Every listed module is written, selected or not.
                var channelIds = selectedItem?.Items.OfType<LeafChannelItem>().Select(item => item.ChannelId).ToArray() ?? [];
                varManagerAgent.WriteFunctionVar(guid, Constant.SamplingInterval, SamplingInterval, false);
                varManagerAgent.WriteFunctionVar(guid, Constant.SamplingCount, SamplingCount, false);
                // Ids fill the slots in selection order and the rest get 0. With a limit of 4 and
                // ids 5 and 9, the slots get 5, 9, 0, 0.
                for (var i = 0; i < Constant.MaxChannelCount; i++)
                {
                    varManagerAgent.WriteFunctionVar(guid, Constant.Channels[i], i < channelIds.Length ? channelIds[i] : 0, false);
                }
            }
        }

        /// <summary>
        /// Resets the values and the whole selection on screen only; nothing is written to any
        /// drive.
        /// </summary>
        private void OnClear()
        {
            SamplingInterval = 2;
            SamplingCount = 60000;
            SelectedChannelItems.Clear();
        }

        /// <summary>
        /// Returns the first source group with this GUID, or null.
        /// </summary>
        private ChannelItem GetChannelItem(string moduleGuid)
        {
            foreach (var item in AllChannelItems)
            {
                if (item is ModuleGroupItem moduleItem && moduleItem.ModuleGuid == moduleGuid)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the counterpart of a source item in the selected tree: a group by ModuleGuid, a
        /// leaf by its parent's ModuleGuid and then its ChannelId. Returns null when there is no
        /// counterpart or the item is neither kind.
        /// </summary>
        private ChannelItem GetSelectedChannelItem(ChannelItem item)
        {
            if (item is ModuleGroupItem sourceModuleItem)
            {
                foreach (var channelItem in SelectedChannelItems)
                {
                    if (channelItem is ModuleGroupItem destModuleItem)
                    {
                        if (sourceModuleItem.ModuleGuid == destModuleItem.ModuleGuid)
                        {
                            return channelItem;
                        }
                    }
                }
            }
            else if (item is LeafChannelItem sourceLeafItem)
            {
                var parentModuleItem = item.Parent as ModuleGroupItem;
                foreach (var channelItem in SelectedChannelItems)
                {
                    if (channelItem is ModuleGroupItem destModuleItem)
                    {
                        if (parentModuleItem.ModuleGuid == destModuleItem.ModuleGuid)
                        {
                            foreach (var leafChannelItem in destModuleItem.Items)
                            {
                                if (leafChannelItem is LeafChannelItem destLeafItem)
                                {
                                    if (destLeafItem.ChannelId == sourceLeafItem.ChannelId)
                                    {
                                        return leafChannelItem;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each read of this property returns a new command. It checks CanAddChannelItem itself
        /// before adding, unlike OnAddChannelItem.
        /// </summary>
        public ICommand AddSelectItemCommand
        {
            get
            {
                return new UIDelegateCommand<ChannelItem>(channelItem =>
                {
                    if (!CanAddChannelItem(channelItem))
                    {
                        return;
                    }

                    AddChannelItem(channelItem);
                });
            }
        }

        public ICommand RemoveSelectItemCommand
        {
            get
            {
                return new UIDelegateCommand<ChannelItem>(channelItem =>
                {
                    if (!CanRemoveChannelItem(channelItem))
                    {
                        return;
                    }

                    RemoveChannelItem(channelItem);
                });
            }
        }

        private void OnAddChannelItem()
        {
            AddChannelItem(SourceSelectedChannelItem);
        }

        /// <summary>
        /// Only leaves whose parent is a ModuleGroupItem are added. Each is added as a copy whose
        /// Parent is the selected group, so RemoveChannelItem can find that group, and the group is
        /// created with the module's first leaf. Limits and duplicates are not checked here, so
        /// callers must check CanAddChannelItem first.
        /// </summary>
        private void AddChannelItem(ChannelItem channelItem)
        {
            if (channelItem is LeafChannelItem leafItem)
            {
                if (leafItem.Parent is ModuleGroupItem moduleItem)
                {
                    var moduleGroupItem = GetSelectedChannelItem(moduleItem) as ModuleGroupItem;
                    if (moduleGroupItem == null)
                    {
                        moduleGroupItem = new ModuleGroupItem { ModuleGuid = moduleItem.ModuleGuid, Name = moduleItem.Name, IsExpanded = true, Items = new ObservableCollection<ChannelItem>() };
                        moduleGroupItem.Items = new ObservableCollection<ChannelItem>();
                        SelectedChannelItems.Add(moduleGroupItem);
                    }
                    var channelItemCopy = new LeafChannelItem { Name = leafItem.Name ?? "", ChannelId = leafItem.ChannelId, Parent = moduleGroupItem };
                    moduleGroupItem.Items.Add(channelItemCopy);
                }
            }
        }

        private void OnRemoveChannelItem()
        {
            RemoveChannelItem(DestSelectedChannelItem);
        }

        /// <summary>
        /// Removing a module's last leaf also removes its group, so no empty group stays behind.
        /// Passing a group removes the module's whole selection.
        /// </summary>
        private void RemoveChannelItem(ChannelItem channelItem)
        {
            if (channelItem is LeafChannelItem leafItem)
            {
                if (leafItem.Parent is ModuleGroupItem moduleItem)
                {
                    moduleItem.Items.Remove(channelItem);
                    if (moduleItem.Items.Count == 0)
                    {
                        SelectedChannelItems.Remove(moduleItem);
                    }
                }
            }
            else if (channelItem is ModuleGroupItem moduleItem)
            {
                SelectedChannelItems.Remove(moduleItem);
            }
        }

        /// <summary>
        /// Only Add and Remove are gated; Read, Write, Clear and unknown parameters are always
        /// allowed.
        /// </summary>
        private bool CanExecuteCommand(string parameter)
        {
            bool result = true;
            switch (parameter)
            {
                case "Add":
                    result = CanAddChannelItem();
                    break;
                case "Remove":
                    result = CanRemoveChannelItem();
                    break;
            }

            return result;
        }

        private bool CanAddChannelItem()
        {
            return CanAddChannelItem(SourceSelectedChannelItem);
        }

        /// <summary>
        /// Rejects null, a full module (with a limit of 4 and 4 already selected, a fifth is
        /// blocked) and any item already selected. A group item can pass these checks, but
        /// AddChannelItem ignores groups.
        /// </summary>
        private bool CanAddChannelItem(ChannelItem channelItem)
        {
            if (channelItem == null)
            {
                return false;
            }

            if (channelItem.Parent is ModuleGroupItem moduleItem)
            {
                var moduleGroupItem = GetSelectedChannelItem(moduleItem) as ModuleGroupItem;
                if (moduleGroupItem != null)
                {
                    if (moduleGroupItem.Items.Count >= Constant.MaxChannelCount)
                    {
                        return false;
                    }
                }
            }

            var selectedItem = GetSelectedChannelItem(channelItem);
            if (selectedItem != null)
            {
                return false;
            }

            return true;
        }

        private bool CanRemoveChannelItem()
        {
            return CanRemoveChannelItem(DestSelectedChannelItem);
        }

        /// <summary>
        /// Any non-null item may be removed; RemoveChannelItem decides what removing it means.
        /// </summary>
        private bool CanRemoveChannelItem(ChannelItem channelItem)
        {
            return channelItem != null;
        }
        #endregion

        #region Overrides
        public override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// Both event sources are registered on load and unregistered on unload or close, so
        /// user-type changes are handled only while the page is loaded.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            ProjectEventAgentContainer.ConnectionEventAgent.Register(this);
            ProjectEventAgentContainer.UserTypeEventAgent.Register(this);
        }

        public override void OnUnloaded()
        {
            ProjectEventAgentContainer.ConnectionEventAgent.UnRegister(this);
            ProjectEventAgentContainer.UserTypeEventAgent.UnRegister(this);

            base.OnUnloaded();
        }

        public void OnConnected(string moduleGuid)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }
        }

        public void OnDisconnected(string moduleGuid, EventArgs eventArgs)
        { }

        /// <summary>
        /// Unregisters the same two events as OnUnloaded, without the base class call.
        /// </summary>
        internal void OnClose()
        {
            ProjectEventAgentContainer.ConnectionEventAgent.UnRegister(this);
            ProjectEventAgentContainer.UserTypeEventAgent.UnRegister(this);
        }
        #endregion
    }
}
