/*
 * Keeps one module's parameters and its user-defined parameter groups in memory and serves the
 * parameter-list view from them. The constructor fills the system variable list and system groups
 * from the project's variable manager, then the custom groups from the custom group agent. Search
 * and filtering run on those cached lists, while edits to variables or custom groups go to the
 * project agent first and then rebuild the caches with InitVariable or InitCustomVarGroup. Custom
 * group edits are also written to the module directory through SaveCustomParam before the reload.
 * Device actions such as writes, upload, download and export pass this module's guid to the
 * variable manager agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Garrovel.ParameterList.Model;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using Garrovel.CommonLibrary;
using Garrovel.ProjectInterface;
using Garrovel.ProjectAgent;
using Garrovel.FunctionPointAgent;
using Garrovel.BootInfoAgent;
using Garrovel.TranslatorLibrary;

namespace Garrovel.ParameterList.ViewModels
{
    /// <summary>
    /// Every lookup is scoped to the single module guid given at construction; other module guids
    /// are only used by IsModuleGuid, InsertVariables and CopyInverters.
    /// </summary>
    public class ParameterListManager
    {
        readonly string _moduleGuid;
        /// <summary>
        /// Not readonly because InitVariable replaces it on each rebuild; it stays null if the
        /// constructor returns early or the agent has no manager for this module.
        /// </summary>
        VariableManager _varManager;
        readonly IProjectAgent _projectAgent;
        readonly IFunctionPointAgent _functionPointAgent;

        /// <summary>
        /// Prefix checked in SearchDifferentVariable: a variable whose Id equals this prefix plus
        /// its ParameterId is left out of the difference results.
        /// </summary>
        private const string _preGlobalVariable = "000_";

        /// <summary>
        /// Flat list of every variable in every group, including those in groups dropped from
        /// _sysVarGroups because all their parameters are hidden.
        /// </summary>
        readonly List<Variable> _sysParameterList;
        /// <summary>
        /// Only groups with at least one visible parameter remain here after InitVariable.
        /// </summary>
        readonly List<ParameterGroup> _sysVarGroups;
        /// <summary>
        /// Cached copy of the agent's custom groups for this module, refreshed by
        /// InitCustomVarGroup after each custom group change.
        /// </summary>
        readonly List<CustomVarGroup> _customVarGroups;

        /// <summary>
        /// Upper bound for custom group ids; its four digits set the padded width, so ids run from
        /// "0000" to "9999".
        /// </summary>
        private const int _max_custom_groupId = 9999;
        private const Char _prefix = '0';

        public List<ParameterGroup> SysVarGroups { get { return _sysVarGroups; } }
        public List<CustomVarGroup> CustomVarGroups { get { return _customVarGroups; } }
        public List<Variable> SysParameterList { get { return _sysParameterList; } }

        /// <summary>
        /// The three lists are created before any early return, so callers always get non-null
        /// lists even when no project agent is available.
        /// </summary>
        public ParameterListManager(string moduleId)
        {
            _moduleGuid = moduleId;
            _sysParameterList = new List<Variable>();
            _customVarGroups = new List<CustomVarGroup>();
            _sysVarGroups = new List<ParameterGroup>();
            _projectAgent = ProjectAgentContainer.ProjectAgent;
            // When either agent container is empty the manager is left with empty lists, no
            // variable manager and no custom groups.
            if (_projectAgent == null)
            {
                return;
            }
            _functionPointAgent = FunctionPointAgentContainer.FunctionPointAgent;
            if (_functionPointAgent == null)
            {
                return;
            }
            InitVariable();
            InitCustomVarGroup();
        }

        /// <summary>
        /// Falls back to UserType.NORMAL when the module is not found, which SearchDataList then
        /// uses for its privilege filter.
        /// </summary>
        internal UserType GetUserType()
        {
            var module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            return module != null ? module.UserType : UserType.NORMAL;
        }

        internal void SetUserType(UserType userType)
        {
            Module module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            if (module != null)
            {
                module.UserType = userType;
            }
        }

        internal bool IsOnline()
        {
            var module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            if (module == null)
            {
                return false;
            }
            return module.IsOnline;
        }

        internal string ModuleGuid
        {
            get { return _moduleGuid; }
        }

        internal string GetElectronicTag()
        {
            var module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            if (module != null)
            {
                return module.ElectronicTag;
            }
            return null;
        }

        /// <summary>
        /// Rejects null or empty ids before comparing, so an empty guid never matches.
        /// </summary>
        internal bool IsModuleGuid(string moduleGuid)
        {
            return !string.IsNullOrEmpty(moduleGuid) && _moduleGuid.Equals(moduleGuid);
        }

        /// <summary>
        /// Rebuilds the flat variable list and the visible group list from the variable manager,
        /// keeping the variable manager's iteration order.
        /// </summary>
        void InitVariable()
        {
            _varManager = _projectAgent.VarManagerAgent.GetVarManager(_moduleGuid);

            // Returning here leaves the previous contents of both lists in place rather than
            // clearing them.
            if (_varManager == null || _varManager.VariableCount <= 0)
            {
                return;
            }

            // Both lists are cleared before refilling so repeated calls after inserts or removals
            // do not add duplicates.
            _sysVarGroups.Clear();
            _sysParameterList.Clear();

            foreach (var kp in _varManager.Collection)
            {
                if (kp.Value != null)
                {
                    // The group is added first and may be removed again below once its parameters
                    // are checked.
                    _sysVarGroups.Add(kp.Value.ParameterGroup);

                    var variableDictionary = kp.Value.CollectionById;
                    if(variableDictionary != null)
                    {
                        if(variableDictionary.Values != null && variableDictionary.Values.Any())
                        {
                            variableDictionary.Values.ToList().ForEach(v =>
                            {
                                _sysParameterList.Add(v);
                            });

                            // 组内所有参数都隐藏时，隐藏组名
                            if (!variableDictionary.Values.Any(v => v.Parameter.IsHide==false))
                            {
                                // Only the group entry is dropped; its variables were already
                                // added to _sysParameterList and stay searchable through the
                                // special lists.
                                _sysVarGroups.Remove(kp.Value.ParameterGroup);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both branches clear the cache, so an agent with no groups for this module leaves the
        /// list empty instead of stale.
        /// </summary>
        public void InitCustomVarGroup()
        {
            IDictionary<string, CustomVarGroup> collection = _projectAgent.CustomVarGroupManagerAgent.GetCollection(_moduleGuid);
            if(collection == null || collection.Count <= 0) 
            {
                _customVarGroups.Clear();
                return;
            }

            _customVarGroups.Clear();

            foreach (string key in collection.Keys)
            {
                _customVarGroups.Add(collection[key]);
            }
        }

        /// <summary>
        /// Item4 is the target module guid, Item1 supplies the group and the anchor parameter id,
        /// and Item3 holds the variables inserted at that anchor.
        /// </summary>
        public bool InsertVariables(Tuple<Variable, bool, List<Variable>, string> tuple)
        {
            // Requests for another module are refused with false and nothing changes.
            if (!tuple.Item4.Equals(_moduleGuid))
            {
                return false;
            }
            _varManager.GetVariableGroup(tuple.Item1.Parameter.ParameterGroupId).InsertVariables(tuple.Item1.Parameter.Id, tuple.Item3);
            // The cached lists are rebuilt so the inserted variables appear in searches straight
            // away.
            InitVariable();
            return true;
        }

        /// <summary>
        /// Does nothing when there is no reference variable or the removal list is empty; the
        /// reference variable only picks the group.
        /// </summary>
        public void RemoveVariable(Variable variable, List<Variable> removeVariables)
        {
            if (variable == null || removeVariables == null || removeVariables.Count <= 0)
            {
                return;
            }
            _varManager.GetVariableGroup(variable.Parameter.ParameterGroupId).RemoveVariable(removeVariables);
            InitVariable();
        }

        /// <summary>
        /// Searches only the cached list, so a variable added after the last InitVariable is not
        /// found.
        /// </summary>
        public Variable SearchInsertVar(string varId)
        {
            if (string.IsNullOrEmpty(varId))
            {
                return null;
            }

            return _sysParameterList.Find(x => x.Parameter.Id.Equals(varId));
        }

        /// <summary>
        /// Returns the children whose ParentParameterId equals varId, sorted by Parameter.OrderBy,
        /// or null rather than an empty list when there are none.
        /// </summary>
        public List<Variable> GetArrayVariables(string varId)
        {
            if (string.IsNullOrEmpty(varId))
            {
                return null;
            }
            var arrayVariables = _sysParameterList.Where(x => !string.IsNullOrEmpty(x.Parameter.ParentParameterId) &&
            x.Parameter.ParentParameterId.Equals(varId));

            if (arrayVariables == null || !arrayVariables.Any())
            {
                return null;
            }

            return arrayVariables.OrderBy(x => x.Parameter.OrderBy).ToList();
        }

        /// <summary>
        /// Collects variables whose display value differs from the factory value, with extra
        /// exclusions that depend on groupId.
        /// </summary>
        private void SearchDifferentVariable(List<Variable> resultData, string groupId)
        {
            _sysParameterList.ForEach(variable => {
                // ShowValue is recomputed on every variable as a side effect, even on those that
                // are then skipped.
                variable.ShowValue = variable.ShowValueConvert(false);
                // Example: with ParameterId "A1" and Id "000_A1" the variable is skipped; with Id
                // "A1" it goes on to the factory check.
                if (variable.Parameter.Id.Equals(_preGlobalVariable + variable.Parameter.ParameterId))
                {
                    return;
                }
                // Compares the freshly converted show value with the factory value converted by
                // UIUtility; equal values mean the parameter is unchanged and it is skipped.
                if (variable.ShowValue.Equals(UIUtility.ConvertFactoryValue(variable.Parameter)))
                {
                    return;
                }
                // Group "21" excludes password and operation-action parameters, "22" also excludes
                // Data and BitValue types, and "23" also excludes Faults; any other id, such as
                // the DIF value, adds every remaining difference.
                switch (groupId)
                {
                    case "21":
                        {
                            if (variable.Parameter.ModifiedType == ModifiedType.PassWord ||
                                variable.Parameter.ModifiedType == ModifiedType.OperationAction)
                            {
                                return;
                            }
                            break;
                        }
                    case "22":
                        {
                            if (variable.Parameter.ModifiedType == ModifiedType.PassWord ||
                                variable.Parameter.ModifiedType == ModifiedType.OperationAction ||
                                variable.Parameter.ParameterType == ParameterType.Data ||
                                variable.Parameter.ParameterType == ParameterType.BitValue)
                            {
                                return;
                            }
                            break;
                        }
                    case "23":
                        {
                            if (variable.Parameter.ModifiedType == ModifiedType.PassWord ||
                                variable.Parameter.ModifiedType == ModifiedType.OperationAction ||
                                variable.Parameter.ParameterType == ParameterType.Data ||
                                variable.Parameter.ParameterType == ParameterType.BitValue ||
                                variable.Parameter.ParameterType == ParameterType.Faults)
                            {
                                return;
                            }
                            break;
                        }
                }
                resultData.Add(variable);
            });
        }

        /// <summary>
        /// Builds the top-level rows for one list: it picks the source set by groupId, removes rows
        /// the current user may not see, applies the keyword, adds parents of matched children, and
        /// finally keeps only visible top-level parameters.
        /// </summary>
        public List<Variable> SearchDataList(string groupId, string searchKey, bool isCheckedAddress)
        {
            List<Variable> resultData = new List<Variable>();
            // The FIGURE list has no parameter rows, so it returns an empty list before any
            // filtering.
            if (groupId.Equals(((int)ParameterListEnum.FIGURE).ToString()))
            {
                return resultData;
            }

            if (groupId == "21" || groupId == "22" || groupId == "23" || groupId.Equals(((int)ParameterListEnum.DIF).ToString()))
            {
                SearchDifferentVariable(resultData, groupId);
            }
            else if (groupId.Equals(((int)ParameterListEnum.Modify).ToString()))
            {
                resultData.AddRange(_sysParameterList.Where(p => p.IsModified));
            }
            else if (groupId.Equals(((int)ParameterListEnum.ALL).ToString()))
            {
                resultData.AddRange(_sysParameterList);
            }
            else
            {
                // Any other id is matched against both system and custom group ids, so a system
                // group and a custom group sharing an id would both contribute.
                _sysVarGroups.ForEach(varGroup =>
                {
                    if(varGroup.Id.Equals(groupId))
                    {
                        var groupVariables = FindFromSysGroup(varGroup.Id);
                        if(groupVariables != null)
                        {
                            resultData.AddRange(groupVariables);
                        }
                    }
                });
                _customVarGroups.ForEach(customVarGroup =>
                {
                    if (customVarGroup.Id.Equals(groupId))
                    {
                        var groupVariables = FindFromCustomGroup(customVarGroup.Id);
                        if (groupVariables != null)
                        {
                            resultData.AddRange(groupVariables);
                        }
                    }
                });
            }
            //删除无权限参数
            UserType userType = GetUserType();
            // The privilege check uses the module's current user type, which is NORMAL when the
            // module is missing.
            resultData = resultData.Where(p => UtilHelper.HasPrivilege(userType, p.Parameter.PrivilegeType)).ToList();

            //查找关键字
            if (!string.IsNullOrEmpty(searchKey))
            {
                // Lowercasing both sides makes the match case-insensitive; with isCheckedAddress
                // the hexadecimal address is also matched, so "1a" can find a parameter whose
                // address converts to "1A".
                searchKey = searchKey.ToLower();
                if (isCheckedAddress)
                {
                    resultData = resultData.Where(s => s.Parameter.GroupOrderNum.ToLower().Contains(searchKey) ||
                        s.Parameter.Name.ToLower().Contains(searchKey) ||
                        UIUtility.ConvertToHexadecimal(s.Address).ToLower().Contains(searchKey)).ToList();
                }
                else
                {
                    resultData = resultData.Where(s => s.Parameter.GroupOrderNum.ToLower().Contains(searchKey) ||
                        s.Parameter.Name.ToLower().Contains(searchKey)).ToList();
                }
            }
            //1 过滤出只有父ID的参数
            var children = resultData.Where(p => !string.IsNullOrEmpty(p.Parameter.ParentParameterId)).ToList();
            if (children != null && children.Any())
            {
                //2 过滤出只有父ID的参数中父ID
                var parentIds = children.Select(s => s.Parameter.ParentParameterId).Distinct();

                //3 在总的参数集合中查询父ID的参数
                var parents = _sysParameterList.Where(p => parentIds.Contains(p.Parameter.Id));

                //4 顶级展示的结果添加父亲参数信息
                if (parents != null && parents.Any())
                {
                    // Parents come from the full list and are added without the privilege or
                    // keyword filters, so a keyword that hits only child "P1.2" still brings
                    // parent "P1" into the results.
                    parents.ToList().ForEach(p =>
                    {
                        if (!resultData.Contains(p))
                        {
                            resultData.Add(p);
                        }
                    });
                }
            }

            //最后过滤掉子参数
            resultData = resultData.Where(d => string.IsNullOrEmpty(d.Parameter.ParentParameterId) && !d.Parameter.IsHide).ToList();

            // Matched children themselves are gone by now; they are reached by expanding their
            // parent row.
            return resultData;
        }

        /// <summary>
        /// Returns every variable of the group, hidden ones included; SearchDataList removes hidden
        /// rows afterwards, and a missing group yields an empty list.
        /// </summary>
        IList<Variable> FindFromSysGroup(string groupId)
        {
            List<Variable> retVariables = new List<Variable>();

            VariableGroup variableGroup = _varManager.GetVariableGroup(groupId);
            if(variableGroup != null)
            {
                foreach(Variable variable in variableGroup.CollectionById.Values)
                {
                    retVariables.Add(variable);
                }
            }

            return retVariables;
        }

        /// <summary>
        /// Reads the agent's current collection rather than the cached list, so it reflects changes
        /// not yet reloaded.
        /// </summary>
        public bool IsCustomGroup(string groupId)
        {
            IDictionary<string, CustomVarGroup> collection = _projectAgent.CustomVarGroupManagerAgent.GetCollection(_moduleGuid);

            if (collection == null || collection.Count <= 0)
            {
                return false;
            }

            return collection.ContainsKey(groupId);
        }

        //过滤组中参数
        IList<Variable> FindFromCustomGroup(string groupId)
        {
            // Resolves a custom group's stored ids to cached variables, pruning ids that no longer
            // match any variable.
            List<Variable> retVariables = new List<Variable>();
            
            IDictionary<string, CustomVarGroup> collection = _projectAgent.CustomVarGroupManagerAgent.GetCollection(_moduleGuid);

            if (collection == null || collection.Count <= 0)
            {
                return null;
            }

            // The id was taken from the cached custom groups, so it is expected to be a key of
            // this collection.
            CustomVarGroup group = collection[groupId];

            if (group == null || group.VarIdCollection == null || group.VarIdCollection.Count <= 0)
            {
                return null;
            }

            // The index advances only when the id resolves; otherwise the loop relies on
            // RemoveCustomVar shrinking VarIdCollection so that the same index holds the next id.
            for (int i = 0; i < group.VarIdCollection.Count;)
            {
                string varId = group.VarIdCollection[i];
                if (_sysParameterList.Any(s => s.Parameter.Id.Equals(varId)))
                {
                    retVariables.Add(_sysParameterList.Find(s=>s.Parameter.Id.Equals(varId)));
                    i += 1;
                }
                else
                {
                    // This prunes the group held by the agent in memory; the pruned state is
                    // written to disk only by a later SaveCustomParam.
                    group.RemoveCustomVar(varId);
                }
                
            }

            return retVariables;
        }

        #region 自定义参数组
        /// <summary>
        /// The order matters: remove the group from the project, delete its file under the module
        /// directory by name, save the remaining groups, then refresh the cache.
        /// </summary>
        public void RemoveCustomVarGroup(string id, string name)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            //移除项目内保存
            _projectAgent.CustomVarGroupManagerAgent.RemoveCustomVarGroup(_moduleGuid, id);
            //删除本地文件中保存
            _projectAgent.CustomVarGroupManagerAgent.DeleteCustomVarGroupProjectFile(_projectAgent.Project.GetModuleDir(), _moduleGuid, name);
            SaveCustomParam();
            InitCustomVarGroup();
        }

        /// <summary>
        /// Returns false for an empty group id, an empty id list or an unknown group; ids not
        /// present in the group are passed to RemoveCustomVar as well.
        /// </summary>
        public bool RemoveFromCustomGroup(string groupId, List<string> varIds)
        {
            if (string.IsNullOrEmpty(groupId) || varIds == null || varIds.Count <= 0)
            {
                return false;
            }

            CustomVarGroup group = _projectAgent.CustomVarGroupManagerAgent.GetCustomVarGroup(_moduleGuid, groupId);
            if (group == null)
            {
                return false;
            }
            varIds.ForEach(x => group.RemoveCustomVar(x));
            SaveCustomParam();
            InitCustomVarGroup();
            return true;
        }

        /// <summary>
        /// 编辑自定义参数组中参数管理
        /// </summary>
        public void UpdateCustomVarGroup(ParameterGroupEntity oldGroupEntity, ParameterGroupEntity newGroupEntity, List<Variable> variableList)
        {
            // Without a valid old id and name nothing happens, and the new group is not added
            // either.
            if (oldGroupEntity == null || string.IsNullOrEmpty(oldGroupEntity.Id) || string.IsNullOrEmpty(oldGroupEntity.Name))
            {
                return;
            }

            CustomVarGroup oldCustomGroup = _projectAgent.CustomVarGroupManagerAgent.GetCustomVarGroup(_moduleGuid, oldGroupEntity.Id);
            if (oldCustomGroup != null && !string.IsNullOrEmpty(oldCustomGroup.Id))
            {
                // Editing is a delete followed by a fresh add, so if newGroupEntity fails the
                // checks in AddCustomVarGroup the old group is removed and no new one appears.
                RemoveCustomVarGroup(oldCustomGroup.Id, oldCustomGroup.Name);
            }
            AddCustomVarGroup(newGroupEntity, variableList);
        }

        /// <summary>
        /// 差异参数->插入，选中参数->插入，参数列表->插入
        /// </summary>
        public void AddCustomVarGroupList(string custGroupId, List<Variable> variableList)
        {
            // Adds the ids of the given variables to an existing custom group.
            if (string.IsNullOrEmpty(custGroupId) || variableList.Count <= 0)
            {
                return;
            }

            CustomVarGroup customGroup = _projectAgent.CustomVarGroupManagerAgent.GetCustomVarGroup(_moduleGuid, custGroupId);

            // When the group is not found no ids are added, but the groups are still saved and
            // reloaded.
            if(customGroup != null)
            {
                variableList.ForEach(x => customGroup.AddCustomVar(x.Parameter.Id));
            }

            SaveCustomParam();
            InitCustomVarGroup();
        }

        //参数管理插入 参数列表选中参数右键添加单个参数
        public void AddCustomVarGroup(ParameterGroupEntity groupEntity, List<Variable> variableList)
        {
            // A group needs both an id and a name; the id is normally made by CreateCustomGroupId
            // before this call.
            if (groupEntity == null || string.IsNullOrEmpty(groupEntity.Id) || string.IsNullOrEmpty(groupEntity.Name))
            {
                return;
            }

            CustomVarGroup newCustomGroup = new CustomVarGroup
            {
                Id = groupEntity.Id,
                Name = groupEntity.Name
            };

            // Only parameter ids are stored, in list order; the ids are added directly to
            // VarIdCollection, not through AddCustomVar.
            if (variableList != null && variableList.Count > 0)
            {
                variableList.ForEach(v =>
                {
                    newCustomGroup.VarIdCollection.Add(v.Parameter.Id);
                });
            }

            _projectAgent.CustomVarGroupManagerAgent.AddCustomVarGroup(_moduleGuid, newCustomGroup);
            SaveCustomParam();
            InitCustomVarGroup();
        }

        /// <summary>
        /// Returns true when groupName would clash with a built-in list name, a visible system
        /// group name or an existing custom group name.
        /// </summary>
        internal bool CheckRepeat(string groupName, string oldGroupName = "")
        {
            // The cache is refreshed first so the name check sees groups added since the last
            // reload.
            InitCustomVarGroup();
            // 名称不变化，不验证
            if(!string.IsNullOrEmpty(oldGroupName) && groupName.Equals(oldGroupName))
            {
                return false;
            }

            // Built-in names are checked through the description helper for the Custom,
            // DifFactory, Modify and System values, and system group names only among groups still
            // shown.
            if (ParameterListEnumDescriptionHelper.GetParameterListEnumByDescription(ParameterListEnum.Custom, groupName) || ParameterListEnumDescriptionHelper.GetParameterListEnumByDescription(ParameterListEnum.DifFactory, groupName) ||
                ParameterListEnumDescriptionHelper.GetParameterListEnumByDescription(ParameterListEnum.Modify, groupName) || ParameterListEnumDescriptionHelper.GetParameterListEnumByDescription(ParameterListEnum.System, groupName) || _sysVarGroups.Any(s => s.Name.Equals(groupName)))
            {
                return true;
            }

            // Comparisons are exact and case-sensitive, so "Group" and "group" do not clash.
            return _customVarGroups.Any(c => c.Name.Equals(groupName));
        }

        #endregion

        /// <summary>
        /// Restoring factory values is done by writing 1 to the module's restore function variable;
        /// it returns false when the module or that function variable is missing.
        /// </summary>
        public bool RestoreFactory()
        {
            Module module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);

            if(module == null)
            {
                return false;
            }
            if(module.FunctionVariableManager.GetFunctionVariableById(Constant.RestoreDefaultValue) == null)
            {
                return false;
            }
            return _projectAgent.VarManagerAgent.WriteFunctionVar(_moduleGuid, Constant.RestoreDefaultValue, 1d, false);
        }

        /// <summary>
        /// True when any cached variable names varId as its parent, which marks varId as an
        /// expandable array row.
        /// </summary>
        public bool IsExpanded(string varId)
        {
            return _sysParameterList.Any(x => !string.IsNullOrWhiteSpace(x.Parameter.ParentParameterId) && x.Parameter.ParentParameterId.Equals(varId));
        }

        /// <summary>
        /// Saves the listed variable ids of this module to the given file through the variable
        /// manager agent.
        /// </summary>
        public void Export(string filename, IList<string> varIdList)
        {
            _projectAgent.VarManagerAgent.SaveVariableFile(filename, _moduleGuid, varIdList.ToArray());
        }

        /// <summary>
        /// Turns addresses into variable ids before saving; one address can map to several
        /// variables, and each match adds its id.
        /// </summary>
        public void Export(string fileName, IList<uint> addressList)
        {
            List<string> varIdList = new List<string>();

            foreach (var address in addressList)
            {
                if (_sysParameterList.Any(x => x.Address.Equals(address)))
                {
                    // Addresses with no variable are skipped, and an address listed twice adds its
                    // ids twice.
                    _sysParameterList.FindAll(x => x.Address.Equals(address)).ForEach(x => varIdList.Add(x.Parameter.Id));
                }
            }

            _projectAgent.VarManagerAgent.SaveVariableFile(fileName, _moduleGuid, varIdList.ToArray());
        }
        
        /// <summary>
        /// Hands the addresses as an array to the agent's upload for this module and returns its
        /// result.
        /// </summary>
        internal bool Upload(IList<uint> addressList)
        {
            return _projectAgent.VarManagerAgent.Upload(_moduleGuid,addressList.ToArray());
        }

        internal bool Download(string fileName)
        {
            return _projectAgent.VarManagerAgent.Download(fileName, _moduleGuid);
        }

        internal bool Download(IList<uint> addressList, string fileName)
        {
            return _projectAgent.VarManagerAgent.Download(fileName, addressList.ToArray(), _moduleGuid);
        }

        /// <summary>
        /// Returns false without writing when the module is offline or missing.
        /// </summary>
        public bool WriteParameter(Variable variable)
        {
            if (!IsOnline())
            {
                return false;
            }
            // LString parameters send the string setting; every other data type sends the numeric
            // SettingValue.
            if (variable.Parameter.DataType.Equals(DataType.LString))
            {
                return _projectAgent.VarManagerAgent.WriteVar(_moduleGuid, variable.Address, variable.SettingStringValue,true);
            }
            else
            {
                return _projectAgent.VarManagerAgent.WriteVar(_moduleGuid, variable.Address, variable.SettingValue,true);
            }
        }

        /// <summary>
        /// Sends several parameter values in one call to WriteVarInPatch; unlike the single write
        /// it does not check IsOnline first, and null or empty input returns false.
        /// </summary>
        public bool WriteParameter(ParamData[] paramDatas)
        {
            if(paramDatas == null || !paramDatas.Any())
            {
                return false;
            }

            return _projectAgent.VarManagerAgent.WriteVarInPatch(_moduleGuid, paramDatas, false);
        }


        /// <summary>
        /// Both cancel methods are no-ops while the module is offline.
        /// </summary>
        internal void CancelUpload()
        {
            if(!IsOnline())
            {
                return;
            }
            _projectAgent.VarManagerAgent.CancelUpload(_moduleGuid);
        }

        internal void CancelDownload()
        {
            if (!IsOnline())
            {
                return;
            }
            _projectAgent.VarManagerAgent.CancelDownload(_moduleGuid);
        }

        /// <summary>
        /// Loads a variable file into a separate view manager without changing this module's cached
        /// lists.
        /// </summary>
        internal ViewVariableManager ReadParamFromFile(string path)
        {
            return _projectAgent.VarManagerAgent.LoadViewVariableFile(path);
        }

        /// <summary>
        /// Stores a changed ShowType in the device information, keyed by the module's electronic
        /// tag, version and the variable's address; false if the module or device agent is missing.
        /// </summary>
        internal bool UpdateShowType(Variable variable)
        {
            Module module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            if (module == null)
            {
                return false;
            }
            IDeviceInfoAgent deviceInfoAgent = BootInfoAgentContainer.DeviceInfoAgent;
            if (deviceInfoAgent == null)
            {
                return false;
            }
            return deviceInfoAgent.ModifyParameterShowType(module.ElectronicTag, module.Version, variable.Address,
                variable.Parameter.ShowType);
        }

        /// <summary>
        /// Saves all custom groups held by the agent into the module directory; callers reload the
        /// cache afterwards with InitCustomVarGroup.
        /// </summary>
        internal void SaveCustomParam()
        {
            string projectDirectory = _projectAgent.Project.GetModuleDir();
            _projectAgent.CustomVarGroupManagerAgent.Save(projectDirectory);
        }

        /// <summary>
        /// Returns string.Empty for an empty id and null when no visible system group has that id.
        /// </summary>
        internal string GetSysGroupNameById(string id)
        {
            if (string.IsNullOrEmpty(id) )
            {
                return string.Empty;
            }

            return SysVarGroups.Find(g => g.Id.Equals(id))?.Name;
        }

        /// <summary>
        /// Copies custom groups into the module named by moduleGuid, which may differ from this
        /// manager's module, and saves the result.
        /// </summary>
        public void CopyInverters(List<CustomVarGroup> customVarGroups, string moduleGuid)
        {
            if (customVarGroups == null || !customVarGroups.Any())
            {
                return;
            }

            IDictionary<string, CustomVarGroup> collections = _projectAgent.CustomVarGroupManagerAgent.GetCollection(moduleGuid);

            //新建变频器目标变频器无自定义参数组
            if (collections == null || !collections.Any())
            {
                // A target with no groups gets fresh sequential ids in source order: the first
                // group is "0000", the second "0001", and so on.
                int id = 0;

                foreach (var cust in customVarGroups)
                {
                    // Past 9999 CreateGroupIdByNum returns "9999", so later groups would all
                    // receive that id.
                    string groupId = CreateCustomGroupIdByNum(id++);
                    CustomVarGroup newCust = new CustomVarGroup
                    {
                        Id = groupId,
                        Name = cust.Name,
                    };

                    cust.VarIdCollection.ToList().ForEach(v => newCust.AddCustomVar(v));

                    _projectAgent.CustomVarGroupManagerAgent.AddCustomVarGroup(moduleGuid, newCust);
                }
            }
            else
            {
                customVarGroups.ForEach(cust =>
                {
                    // Groups are matched by name; for an existing name only ids not already in the
                    // target group are appended, so no duplicates are created.
                    if (collections.Values.Any(g => g.Name.Equals(cust.Name)))//更新
                    {
                        var custom = collections.Values.FirstOrDefault(g => g.Name.Equals(cust.Name));
                        cust.VarIdCollection.ToList().ForEach(v =>
                        {
                            if (!custom.FindCustomVar(v))
                            {
                                custom.AddCustomVar(v);
                            }
                        });
                    }
                    else //新建
                    {
                        // A new name gets the next id after the largest key of the target's
                        // collection.
                        string groupId = CreateCustomGroupId(collections.Keys);
                        CustomVarGroup newCust = new CustomVarGroup
                        {
                            Id = groupId,
                            Name = cust.Name,
                        };

                        cust.VarIdCollection.ToList().ForEach(v => newCust.AddCustomVar(v));

                        _projectAgent.CustomVarGroupManagerAgent.AddCustomVarGroup(moduleGuid, newCust);
                    }
                });
            }
            SaveCustomParam();
        }

        /// <summary>
        /// Formats num zero-padded to the width of maxId; with maxId 9999, num 7 gives "0007" and
        /// num 10000 gives "9999".
        /// </summary>
        private static string CreateGroupIdByNum(int num, int maxId)
        {
            if(num > maxId)
            {
                return maxId.ToString();
            }

            int length = maxId.ToString().Length;
            return num.ToString().PadLeft(length, _prefix);
        }

        private static string CreateCustomGroupIdByNum(int num)
        {
            return CreateGroupIdByNum(num, _max_custom_groupId);
        }

        /// <summary>
        /// Returns the id after the largest existing key, padded to the width of maxId; an empty or
        /// null collection gives "0000".
        /// </summary>
        private static string CreateGroupId(ICollection<string> collection, int maxId)
        {
            int length = maxId.ToString().Length;

            if(collection == null || !collection.Any())
            {
                return 0.ToString().PadLeft(length, _prefix);
            }

            // Keys are compared as strings; when all are zero-padded to four digits the string
            // maximum is also the numeric one, e.g. {"0000","0003"} gives 3 and then "0004"; a
            // non-numeric key makes int.Parse throw.
            int maxGroup = int.Parse(collection.Max());

            if(maxGroup >= maxId)
            {
                // When the largest key is already 9999 no id is left and a translated error is
                // thrown.
                throw new Exception(Translator.Translate("ParameterList_CustomGroupCountOutOfRange"));
            }
            else
            {
                maxGroup++;
                return maxGroup.ToString().PadLeft(length, _prefix);
            }
        }

        private static string CreateCustomGroupId(ICollection<string> collection)
        {
            return CreateGroupId(collection, _max_custom_groupId);
        }

        /// <summary>
        /// Both lookups go to the variable manager, not the cached list, so hidden and newly
        /// inserted variables are found too.
        /// </summary>
        public Variable GetVariable(string varId)
        {
            return _varManager.GetVariableById(varId);
        }
        public Variable GetVariableByParameterId(string parameterId)
        {
            return _varManager.GetVariableByParameterId(parameterId);
        }

        /// <summary>
        /// Reads the container again instead of using _projectAgent; with no agent or no groups the
        /// keys stay null and the result is "0000".
        /// </summary>
        public string CreateCustomGroupId()
        {
            ICollection<string> keys = null;
            IProjectAgent projectAgent = ProjectAgentContainer.ProjectAgent;
            if (projectAgent != null)
            {
                var collection = projectAgent.CustomVarGroupManagerAgent.GetCollection(_moduleGuid);
                if (collection != null && collection.Any())
                {
                    keys = collection.Keys;
                }
            }

            return CreateCustomGroupId(keys);
        }

        /// <summary>
        /// 清除已添加全部参数
        /// </summary>
        public void ClearCustomGroup()
        {
            // Clears every custom group of this module at once, then saves and reloads the cache;
            // it does nothing when the module has no group manager.
            CustomVarGroupManager customVarGroupManager = _projectAgent.CustomVarGroupManagerAgent.GetCustomVarGroupManager(_moduleGuid);
            if (customVarGroupManager == null)
            {
                return;
            }
            customVarGroupManager.ClearAll();
            SaveCustomParam();
            InitCustomVarGroup();
        }
    }
}
