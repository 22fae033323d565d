/*
 * A view model behind a dialog that creates or edits a custom group of parameters. It subscribes
 * to a shared ParamTransferEvent twice: LoadParam messages either fill the list from an existing
 * group or start a new group with given variables, and SelectParam messages append variables
 * chosen in a separate selection window. Commands open that selection window, remove rows, save or
 * close. Saving publishes the old and new group entities with the variable list on the same event,
 * then closes the window. Unload must be called to release both subscriptions.
 */
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using MahApps.Metro.Controls.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Garrovel.ParameterList.ViewModels
{
    public class CustomParameterWindowViewModel : BindableBase, INotifyPropertyChanged
    {
        readonly IContainerExtension _container;
        readonly IEventAggregator _ea;
        private readonly TryCatchHelper _tryCatch;

        string _customGroupName;
        /// <summary>
        /// Null means a new group is being created and non-null means an existing group is being
        /// edited; SaveCustomParameter picks its path on this.
        /// </summary>
        ParameterGroupEntity _oldEntity;
        ParameterListManager _parameterListManager;

        private readonly SubscriptionToken _subscriptionToken_ParameterList;
        private readonly SubscriptionToken _subscriptionToken_SelectParameter;

        /// <summary>
        /// Set by each LoadParam message; cancel and save close it, and the empty-name warning uses
        /// it as the dialog owner.
        /// </summary>
        WindowBase _customWindow;

        public CustomParameterWindowViewModel(IContainerExtension container, IEventAggregator ea)
        {
            DataList = new ObservableCollection<Variable>();
            _ea = ea;
            _container = container;
            _tryCatch = new TryCatchHelper();

            // Both subscriptions pass keepSubscriberReferenceAlive as true, so the aggregator
            // holds these handlers strongly until Unload removes them; this one runs only for
            // LoadParam messages.
            _subscriptionToken_ParameterList = _ea.GetEvent<ParamTransferEvent>().Subscribe((msg) =>
            {
                if (msg.Data is Tuple<ParameterGroupEntity, ParameterListManager, WindowBase> data)  //修改
                {
                    // If any part is null, the state from the previous load is left as it was.
                    if (data.Item1 is null || data.Item2 is null || data.Item3 is null)
                        return;

                    // Reset first, so rows and names from an earlier load never carry over into
                    // this one.
                    DataList.Clear();
                    CustomGroupId = string.Empty;
                    CustomGroupName = string.Empty;
                    _customWindow = data.Item3;
                    _parameterListManager = data.Item2;
                    _oldEntity = data.Item1;

                    CustomGroupId = _oldEntity.Id;
                    CustomGroupName = _oldEntity.Name;

                    // A group with an empty id or name loads no rows.
                    if (!string.IsNullOrEmpty(CustomGroupId) && !string.IsNullOrEmpty(CustomGroupName))
                    {
                        // Rows are added in SysParameterList order, not the group's stored order,
                        // and only when the parameter id is in the group and the current user type
                        // has its privilege.
                        CustomVarGroup customGroup = _parameterListManager.CustomVarGroups.Find(c => c.Id.Equals(CustomGroupId));
                        if (customGroup is not null)
                        {
                            UserType userType = _parameterListManager.GetUserType();
                            _parameterListManager.SysParameterList.ForEach(variable =>
                            {
                                if (customGroup.VarIdCollection.Contains(variable.Parameter.Id) && UtilHelper.HasPrivilege(userType, variable.Parameter.PrivilegeType))
                                {
                                    DataList.Add(variable);
                                }
                            });
                        }
                    }
                }
                else if (msg.Data is Tuple<ParameterListManager, WindowBase, List<Variable>> options) //新增
                {
                    var parameterMgr = options.Item1;
                    var window = options.Item2;
                    var variables = options.Item3;
                    
                    DataList.Clear();
                    CustomGroupId = string.Empty;
                    CustomGroupName = string.Empty;
                    _oldEntity = null;
                    _customWindow = window;
                    _parameterListManager = parameterMgr;

                    if (variables != null && variables.Count > 0)
                    {
                        DataList.AddRange(variables);
                    }
                }
            }, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.LoadParam));

            // Handles SelectParam messages, which carry the variables picked in the selection
            // window.
            _subscriptionToken_SelectParameter = _ea.GetEvent<ParamTransferEvent>().Subscribe((msg) =>
             {
                 // 直接检查数据是否为有效列表
                 if (!(msg.Data is List<Variable> selectedVariables))
                     return;

                 // 如果列表为空或无元素，直接返回
                 if (selectedVariables.Count <= 0)
                     return;

                 foreach (Variable select in selectedVariables)
                 {
                     // Variables already listed are skipped, so picking the same variable twice
                     // still gives one row.
                     if (!DataList.Contains(select))
                     {
                         DataList.Add(select);
                     }
                 }
             }, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.SelectParam));
        }

        public string CustomGroupId { get; set; }
        public string CustomGroupName
        {
            get { return _customGroupName; }
            set
            {
                SetProperty(ref _customGroupName, value);
            }
        }

        public ObservableCollection<Variable> DataList { get; set; }

        public ICommand CustomParameterCommand
        {
            // A new command object is built on every read of this property.
            get => new UIDelegateCommand<object>((p) =>
            {
                if (p is null)
                    return;

                // The parameter is a string key; any other key does nothing.
                switch (p.ToString())
                {
                    case "add":
                        {
                            // SelectOpen is published before ShowDialog because ShowDialog blocks
                            // until the window closes; picks come back through the SelectParam
                            // handler.
                            WindowBase selectedWindow = _container.Resolve<WindowBase>(CommonHelper.SelectParameterWindow);
                            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent { Data = new Tuple<ParameterListManager, WindowBase>(_parameterListManager, selectedWindow), TransferType = TransferType.SelectOpen });
                            selectedWindow.ShowDialog();
                        }
                        break;
                    case "save":
                        {
                            _tryCatch.Invoke(SaveCustomParameter);
                        }
                        break;
                    case "cancel":
                        _customWindow.Close();
                        break;
                }
            });
        }

        public ICommand DeleteParameterCommand
        {
            get => new UIDelegateCommand<object>((p) =>
            {
                if (p is null)
                    return;

                // Each pass removes the first selected item, so the loop only ends if removing a
                // row from DataList also drops it from this list, as a bound selection does; items
                // must be Variable.
                if (p is IList<object> variables)
                {
                    while (variables.Count > 0)
                    {
                        DataList.Remove((Variable)variables[0]);
                    }
                }
            });
        }

        private void SaveCustomParameter()
        {
            // The message call is not awaited, so the method returns at once and nothing is
            // published.
            if (String.IsNullOrEmpty(CustomGroupName))
            {
                DialogManager.ShowMessageAsync(_customWindow, CommonHelper.DialogTitleSaveCustom, CommonHelper.DialogMessageSaveCustom_null);
                return;
            }

            // A new group gets a fresh id; on a name clash "1" is appended once, so "Temp" becomes
            // "Temp1".
            if (_oldEntity is null)
            {
                CustomGroupId = _parameterListManager.CreateCustomGroupId();
                if (_parameterListManager.CheckRepeat(CustomGroupName, ""))
                    CustomGroupName = CustomGroupName + "1";
            }
            else
            {
                // For an edit the group's current name is passed with the new name to the repeat
                // check.
                if (_parameterListManager.CheckRepeat(CustomGroupName, _oldEntity.Name))
                    CustomGroupName = CustomGroupName + "1";
            }

            var newEntity = new ParameterGroupEntity
            {
                Id = CustomGroupId,
                Name = CustomGroupName,
                IsSelected = true
            };

            // Copied so the published list is separate from the bound collection.
            var list = new List<Variable>();
            foreach (Variable variable in DataList)
            {
                list.Add(variable);
            }

            // The first tuple item is null for a new group and the old entity for an edit; the
            // module guid is sent along with the entities and variables.
            _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent { Data = new Tuple<ParameterGroupEntity, ParameterGroupEntity, List<Variable>, string>(_oldEntity, newEntity, list, _parameterListManager.ModuleGuid), TransferType = TransferType.Save });
            _customWindow.Close();
        }

        /// <summary>
        /// Needed because both handlers are held strongly; without it they keep running after the
        /// window closes.
        /// </summary>
        public void Unload()
        {
            if (_subscriptionToken_ParameterList is not null)
                _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken_ParameterList);
            if (_subscriptionToken_SelectParameter is not null)
                _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken_SelectParameter);
        }
    }
}
