/*
 * Lists parameters for picking. A SelectOpen message brings the parameter manager and the hosting
 * window. Open builds a group tree with one "all" root and the manager's groups beneath it.
 * BindData then fills the list from the manager's search for the current group and search key.
 * Choosing items publishes them as a SelectParam message and closes the window, and the
 * subscription lasts until Unload removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garrovel.ParameterList.Model;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Mvvm;

namespace Garrovel.ParameterList.ViewModels
{
    /// <summary>
    /// The select parameters window: lists all parameters or a group's, searches them, and hands
    /// the chosen ones back (SelectParam) to the custom group window that opened it.
    /// </summary>
    public class SelectParameterWindowViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly SubscriptionToken _subscriptionToken;
        private ParameterListManager _parameterListManager;
        private WindowBase _window;
        private string _searchKey;

        public SelectParameterWindowViewModel(IEventAggregator ea)
        {
            _ea = ea;
            // Prism's third argument keeps a strong reference to this handler, so the view model
            // stays subscribed until Unload. Messages of other types, or whose data is not this
            // tuple, are ignored.
            _subscriptionToken = _ea.GetEvent<ParamTransferEvent>().Subscribe(msg =>
            {
                if (msg.Data is Tuple<ParameterListManager, WindowBase> data)
                {
                    // The window is stored before Open so the select command can close it later.
                    _window = data.Item2;
                    Open(data.Item1);
                }
            }, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.SelectOpen));
        }

        public ObservableCollection<ParameterGroupEntity> GroupList { get; } = new ObservableCollection<ParameterGroupEntity>();
        public ObservableCollection<Variable> DataList { get; } = new ObservableCollection<Variable>();
        /// <summary>
        /// Setting this does not rebind the list; BindData has to run afterwards.
        /// </summary>
        public string CurrentGroupId { get; set; }

        public string SearchKey
        {
            get => _searchKey;
            set
            {
                // Rebinds only when the key actually changes, so setting the same text again does
                // not search again.
                if (SetProperty(ref _searchKey, value)) BindData();
            }
        }

        public ICommand SelectCommand => new UIDelegateCommand<object>(p =>
        {
            Select(p as IList);
            _window.Close();
        });

        /// <summary>
        /// Lists all parameters of the manager's module, with its groups in the tree.
        /// </summary>
        public void Open(ParameterListManager parameterListManager)
        {
            _parameterListManager = parameterListManager;
            GroupList.Clear();
            // The "all" root starts selected and every manager group becomes its child, so the
            // tree has a single top node.
            GroupList.Add(new ParameterGroupEntity { Id = CommonHelper.AllSelectId, Name = CommonHelper.AllSelectName, IsSelected = true });
            _parameterListManager.SysVarGroups.ForEach(g => GroupList[0].Children.Add(new ParameterGroupEntity { Id = g.Id, Name = g.Name }));
            CurrentGroupId = CommonHelper.AllSelectId;
            BindData();
        }

        public void BindData()
        {
            if (_parameterListManager == null) return;
            DataList.Clear();
            // The "all" node's id is swapped for the ALL enum value as text, which is what the
            // manager's search takes; any other id is passed on unchanged.
            var groupId = CurrentGroupId == CommonHelper.AllSelectId ? ((int)ParameterListEnum.ALL).ToString() : CurrentGroupId;
            DataList.AddRange(_parameterListManager.SearchDataList(groupId, SearchKey, false));
        }

        public void Select(IList selected)
        {
            // A null selection and items that are not Variable drop out, and an empty list is
            // still published.
            var variables = selected?.OfType<Variable>().ToList() ?? new List<Variable>();
            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent { Data = variables, TransferType = TransferType.SelectParam });
        }

        public void Unload()
        {
            _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken);
        }
    }
}
