/*
 * Compares EtherCAT parameter values from two chosen sources (factory values, running values from
 * the parameter table, or a loaded parameter file) and shows the rows that differ, the rows that
 * match, or all rows. A ParamTransferEvent of the CompareWindow type supplies the module guid, the
 * window and the table view model, and it must arrive before a compare or cancel can work. The
 * drop-down commands record each side's source and load files. DoCompare builds rows from side 1
 * and fills side 2 by address. It may then upload running values through a progress window before
 * CompareCompleted filters _compareResult into ParameterCompareModels. The save command exports
 * the filtered rows, and Unload drops the subscription.
 */
using Garrovel.CommonLibrary;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;
using Garrovel.UILibrary;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Garrovel.EthercatCommunicationParam.ViewModels
{
    /// <summary>
    /// View model for the compare window; it holds both sides' selections, the full and the
    /// filtered result, and the filter switch states.
    /// </summary>
    public class ParameterCompareWindowViewModel : BindableBase
    {
        #region 变量


        /// <summary>
        /// Used only to resolve the named progress window shown while running values are uploaded.
        /// </summary>
        private readonly IContainerExtension _container;
        private readonly IEventAggregator _ea;
        /// <summary>
        /// Wraps the compare, filter, file load, online check and export calls issued by the
        /// commands.
        /// </summary>
        private readonly TryCatchHelper _tryCatch;
        /// <summary>
        /// Token from the constructor's subscription; Unload passes it back to Unsubscribe.
        /// </summary>
        private readonly SubscriptionToken _subscriptionToken;

        /// <summary>
        /// Taken from the event payload; the cancel command closes it.
        /// </summary>
        private WindowBase _compareWindow;        
        private IProjectAgent _projectAgent;
        private string _moduleGuid;//插件的监听唯一标识
        /// <summary>
        /// Read from the module when the event arrives; DoCompare checks it against side 1's tag
        /// when side 2 is the table.
        /// </summary>
        private string _electronicTag;//电子标签
        private string _moduleName;//模块名称
        /// <summary>
        /// Reset to null on every side-1 selection, so only a file loaded in the latest selection
        /// is compared.
        /// </summary>
        private ViewVariableManager _firstVarManager;//比较1
        private ViewVariableManager _secondVarManager;//比较2
        /// <summary>
        /// Supplies the EtherCatParams rows used for the table sources; Unload sets its IsUpdate
        /// flag.
        /// </summary>
        private EthercatCommunicationParamControlViewModel _listViewModel;//参数集合
        /// <summary>
        /// Full, unfiltered result rebuilt by each DoCompare; the filter switches only re-slice it
        /// into ParameterCompareModels.
        /// </summary>
        private List<ParameterCompareModel> _compareResult;

        #endregion 

        #region 文件过滤器
        /// <summary>
        /// 导入导出过滤器
        /// </summary>
        private const string _filter = "Json文件(*.json)|*.json|二进制文件(*.dat)|*.dat|所有文件(*.*)|*.*";
        /// <summary>
        /// Filter for the dialog that saves the compare result.
        /// </summary>
        private const string _filterCompare = "参数比较(*.xlsx)|*.xlsx|所有文件(*.*)|*.*";
        #endregion

        /// <summary>
        /// Title used for the message boxes raised by the compare checks.
        /// </summary>
        private const string msg_title = "Ehercat通讯参数";

        #region 命令

        #region 下拉菜单
        //比较1下拉菜单命令
        public ICommand GenreDropDownMenuItemCommand1 { get; }
        //比较2下拉菜单命令
        public ICommand GenreDropDownMenuItemCommand2 { get; }
        #region 下拉菜单数据源
        //比较对象1
        public ObservableCollection<DictionaryEntity> FirstCompareSource { get; set; }
        //比较对象2
        public ObservableCollection<DictionaryEntity> SecondCompareSource { get; set; }
        /// <summary>
        /// Filtered rows bound to the result grid; rebuilt by CompareCompleted and read by the save
        /// command.
        /// </summary>
        public ObservableCollection<ParameterCompareModel> ParameterCompareModels { get; set; }

        #endregion
        #endregion

        #region 按键命令
        /// <summary>
        /// 开始比较、取消、导出比较结果
        /// </summary>
        public ICommand ButtonCommand
        {
            get
            {
                // Each read of the property builds a new command; the string parameter selects
                // compare, save or cancel, and unknown values do nothing.
                return new UIDelegateCommand<string>
                (param =>
                {
                    if (string.IsNullOrEmpty(param))
                        return;

                    switch (param)
                    {
                        case "compare":
                            _tryCatch.Invoke(DoCompare);
                            break;
                        case "save":
                            {
                                SaveFileDialog saveFile = new SaveFileDialog
                                {
                                    Filter = _filterCompare
                                };
                                // Cancelling the save dialog exports nothing.
                                bool? result = saveFile.ShowDialog();
                                if (result != true)
                                    break;

                                List<ParameterCompareModel> exportModels = new List<ParameterCompareModel>();
                                // Only the rows shown under the current filter are exported, not
                                // all of _compareResult.
                                foreach (ParameterCompareModel model in ParameterCompareModels)
                                {
                                    // Works on a clone so the grid's rows keep their original text
                                    // while the exported copy gets the converted limits.
                                    ParameterCompareModel m = model.Clone();
                                    // Parsed with the invariant culture; text that fails to parse
                                    // leaves 0, and that 0 is still converted and exported.
                                    double.TryParse(m.DefaultValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double defaultValue);
                                    m.DefaultValue = UtilHelper.ConvertMinMaxToDecimal(m.Precision, defaultValue);

                                    double.TryParse(m.Minimum, NumberStyles.Any, CultureInfo.InvariantCulture, out double min);
                                    m.Minimum = UtilHelper.ConvertMinMaxToDecimal(m.Precision, min);

                                    double.TryParse(m.Maximum, NumberStyles.Any, CultureInfo.InvariantCulture, out double max);
                                    m.Maximum = UtilHelper.ConvertMinMaxToDecimal(m.Precision, max);

                                    exportModels.Add(m);
                                }

                                // The chosen path and the converted rows go to
                                // ExcelHelper.ExportToCSV.
                                _tryCatch.Invoke(ExcelHelper.ExportToCSV, saveFile.FileName, exportModels);
                            }
                            break;
                        case "cancel":
                            _compareWindow.Close();
                            break;
                    }
                }
                );
            }
        }
        #endregion

        #region 结果过滤命令

        /// <summary> 
        /// 差异过滤命令
        /// </summary>
        public ICommand DiffSwitchCommand { get; }
        /// <summary> 
        /// 相同过滤命令
        /// </summary>
        public ICommand SameSwitchCommand { get; }
        /// <summary> 
        /// 全部过滤命令
        /// </summary>
        public ICommand AllSwitchCommand { get; }
        #endregion


        #endregion

        #region 属性
        /// <summary>差异开关状态</summary>
        private bool _diffIsOn = true;
        /// <summary>
        /// The switch commands turn the other two switches off when one turns on and fall back to
        /// another when all would be off, so one filter stays selected.
        /// </summary>
        public bool DiffIsOn
        {
            get { return _diffIsOn; }
            set { SetProperty(ref _diffIsOn, value); }
        }
        /// <summary>相同开关状态</summary>
        private bool _sameIsOn;
        public bool SameIsOn
        {
            get { return _sameIsOn; }
            set { SetProperty(ref _sameIsOn, value); }
        }
        /// <summary>全部开关状态</summary>
        private bool _allIsOn;
        public bool AllIsOn
        {
            get { return _allIsOn; }
            set { SetProperty(ref _allIsOn, value); }
        }
        /// <summary>
        /// 比较对象1（显示内容）
        /// </summary>        
        private string _firstCompareName;
        public string FirstCompareName
        {
            get { return _firstCompareName; }
            set { SetProperty(ref _firstCompareName, value); }
        }
        /// <summary>
        /// 比较对象2（显示内容）
        /// </summary>        
        private string _secondCompareName;
        public string SecondCompareName
        {
            get { return _secondCompareName; }
            set { SetProperty(ref _secondCompareName, value); }
        }
        /// <summary>
        /// 比较按钮状态
        /// </summary>        
        public string _firstCompareSelectedValue;
        /// <summary>
        /// These fields hold the CompareTypeEnum name of each side's source; DoCompare compares
        /// them with the enum names to choose between table and file, and between factory and
        /// running value.
        /// </summary>
        public string _secondCompareSelectedValue;

        /// <summary>
        /// Cleared by the selection handlers when both sides name the same non-file source.
        /// </summary>
        private bool _compareBtnEnable = true;
        public bool CompareBtnEnable
        {
            get { return _compareBtnEnable; }
            set { SetProperty(ref _compareBtnEnable, value); }
        }


        /// <summary>
        /// 比较对象1是否可见
        /// </summary>
        private bool _isObject1Visible;
        public bool IsObject1Visible
        {
            get { return _isObject1Visible; }
            set { SetProperty(ref _isObject1Visible, value); }
        }
        /// <summary>
        /// 比较对象2是否可见
        /// </summary>
        private bool _isObject2Visible;
        public bool IsObject2Visible
        {
            get { return _isObject2Visible; }
            set { SetProperty(ref _isObject2Visible, value); }
        }
        /// <summary>
        /// 比较对象1复选框状态
        /// </summary>
        private bool _isObject1Checked;
        /// <summary>
        /// True only while side 1 is the running-value source; when either side is checked,
        /// DoCompare uploads from the device before filtering.
        /// </summary>
        public bool IsObject1Checked
        {
            get { return _isObject1Checked; }
            set { SetProperty(ref _isObject1Checked, value); }
        }
        /// <summary>
        /// 比较对象2复选框状态
        /// </summary>
        private bool _isObject2Checked;
        public bool IsObject2Checked
        {
            get { return _isObject2Checked; }
            set { SetProperty(ref _isObject2Checked, value); }
        }

        #endregion

        #region 构造函数
        public ParameterCompareWindowViewModel(IContainerExtension container, IEventAggregator eventAggregator)
        {
            _container = container;
            _ea = eventAggregator;
            _tryCatch = new TryCatchHelper();
            _compareResult = new List<ParameterCompareModel>();

            FirstCompareSource = new ObservableCollection<DictionaryEntity>();
            SecondCompareSource = new ObservableCollection<DictionaryEntity>();
            ParameterCompareModels = new ObservableCollection<ParameterCompareModel>();

            // Both drop-down lists get the same three entries before any selection can be made.
            InitDropDownButtonSource();

            // Handled on the UI thread and filtered to CompareWindow transfers; the strong
            // reference keeps this view model alive until Unload unsubscribes.
            _subscriptionToken = _ea.GetEvent<ParamTransferEvent>().Subscribe((msg) =>
            {
                // Payloads of any other shape are ignored, leaving the window without a module,
                // window or table.
                if (!(msg.Data is Tuple<string, WindowBase, EthercatCommunicationParamControlViewModel> source))
                    return;

                _moduleGuid = source.Item1;
                _compareWindow = source.Item2;
                _listViewModel = source.Item3;

                // Without a project agent the handler stops here, leaving the defaults below
                // unset.
                _projectAgent = ProjectAgentContainer.ProjectAgent;
                if (_projectAgent == null)
                    return;

                // If the module is missing, both tags stay null, and a later compare against the
                // table stops at the tag check.
                Module module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
                if (module != null)
                {
                    _electronicTag = module.ElectronicTag;
                    _moduleName = module.Name;
                }

                //比较1默认当前运行值
                FirstCompareName = CompareTypeEnum.CurrentVaule.GetDescription(EthercatCommunicationParamEnumDescriprionHelper.GetCompareTypeEnumDescription);
                //比较2默认当前出厂值
                SecondCompareName = CompareTypeEnum.CurrentFactory.GetDescription(EthercatCommunicationParamEnumDescriprionHelper.GetCompareTypeEnumDescription);
                // Defaults: side 1 shows running values and side 2 shows factory values, matching
                // the names set above; only side 1 is marked for upload.
                _firstCompareSelectedValue = CompareTypeEnum.CurrentVaule.ToString();
                _secondCompareSelectedValue = CompareTypeEnum.CurrentFactory.ToString();

                IsObject1Visible = true;
                IsObject1Checked = true;

            }, ThreadOption.UIThread, true, (p => p.TransferType.Equals(TransferType.CompareWindow)));

            //下拉按钮
            GenreDropDownMenuItemCommand1 = new SimpleCommand<object>((o) => { return true; }, (x) => { FirstSelected(x.ToString()); });
            GenreDropDownMenuItemCommand2 = new SimpleCommand<object>((o) => { return true; }, (x) => { SecondSelected(x.ToString()); });
            //过滤命令
            DiffSwitchCommand = new SimpleCommand<ToggleSwitch>( (o) => { return true; },(x) => {
                // Turning Diff on switches the others off. Turning it off while Same and All are
                // off turns Same on. Either way the rows are re-filtered from the existing result
                // without a new compare.
                if (x.IsOn)
                {
                    SameIsOn = false;
                    AllIsOn = false;
                }
                else
                {
                    if (!SameIsOn && !AllIsOn)
                        SameIsOn = true;
                }

                _tryCatch.Invoke(CompareCompleted);
            });
            // Same rules as Diff; turning Same off with the others off falls back to Diff.
            SameSwitchCommand = new SimpleCommand<ToggleSwitch>( (o) => { return true; }, (x) => {
                if (x.IsOn)
                {
                    DiffIsOn = false;
                    AllIsOn = false;
                }
                else
                {
                    if (!DiffIsOn && !AllIsOn)
                        DiffIsOn = true;
                }

                _tryCatch.Invoke(CompareCompleted);
            });
            // Same rules again; turning All off with the others off falls back to Diff.
            AllSwitchCommand = new SimpleCommand<ToggleSwitch>( (o) => { return true; }, (x) => {
                if (x.IsOn)
                {
                    DiffIsOn = false;
                    SameIsOn = false;
                }
                else
                {
                    if (!DiffIsOn && !SameIsOn)
                        DiffIsOn = true;
                }

                _tryCatch.Invoke(CompareCompleted);
            });
        }

        /// <summary>
        /// 初始化key/value source
        /// </summary>
        private void InitDropDownButtonSource()
        {
            ///初始化下拉菜单
            DictionaryEntity factoryParam = new DictionaryEntity
            {
                Id = CompareTypeEnum.CurrentFactory.ToString(),
                Name = CompareTypeEnum.CurrentFactory.GetDescription(EthercatCommunicationParamEnumDescriprionHelper.GetCompareTypeEnumDescription)
            };
            DictionaryEntity currentParam = new DictionaryEntity
            {
                Id = CompareTypeEnum.CurrentVaule.ToString(),
                Name = CompareTypeEnum.CurrentVaule.GetDescription(EthercatCommunicationParamEnumDescriprionHelper.GetCompareTypeEnumDescription)
            };
            DictionaryEntity file = new DictionaryEntity
            {
                Id = CompareTypeEnum.ParameterFile.ToString(),
                Name = CompareTypeEnum.ParameterFile.GetDescription(EthercatCommunicationParamEnumDescriprionHelper.GetCompareTypeEnumDescription)
            };
            // Both lists share the same three entry instances.
            FirstCompareSource.Add(factoryParam);
            FirstCompareSource.Add(currentParam);
            FirstCompareSource.Add(file);

            SecondCompareSource.Add(factoryParam);
            SecondCompareSource.Add(currentParam);
            SecondCompareSource.Add(file);
        }


        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private ViewVariableManager ReadParamFromFile(string path)
        {
            // Loads a parameter file into a variable manager through the project agent; the side's
            // file-selection branch calls it.
            return _projectAgent.VarManagerAgent.LoadViewVariableFile(path);
        }

        private bool IsOnline()
        {
            // Looks the module up at call time, so the state when Compare is pressed counts, not
            // the state when the window opened.
            Module module = _projectAgent.ModuleAgent.GetModule(_moduleGuid);
            return module != null && module.IsOnline;
        }

        #endregion

        #region 执行函数

        /// <summary>
        /// 比较1下拉菜单选择
        /// </summary>        
        private void FirstSelected(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            _firstVarManager = null;
            foreach (DictionaryEntity dict in FirstCompareSource)
            {       
                // Every entry is checked; an Id with no match leaves the previously shown name.
                if (dict.Id.Equals(id))
                {
                    FirstCompareName = dict.Name;
                }
            }

            // The button is re-enabled on each selection and disabled only when both sides name
            // the same non-file source. For example, side 2 is factory and side 1 picks factory,
            // so the button is disabled; two file sides stay enabled.
            CompareBtnEnable = true;
            if (id.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                OpenFileDialog openFile = new OpenFileDialog
                {
                    Filter = _filter
                };
                bool? result = openFile.ShowDialog();

                // The file entry is selected even on cancel, so DoCompare reports the missing file.
                _firstCompareSelectedValue = id;
                if (result == true)
                {
                    // A successful load replaces the drop-down name with the file path; otherwise
                    // _firstVarManager stays null and DoCompare reports the missing file.
                    _firstVarManager = _tryCatch.Invoke(ReadParamFromFile, openFile.FileName);
                    if (_firstVarManager != null)
                    {
                        FirstCompareName = openFile.FileName;
                    }
                }
            }
            else
            {
                _firstCompareSelectedValue = id;
                if (_firstCompareSelectedValue.Equals(_secondCompareSelectedValue))
                {
                    CompareBtnEnable = false;
                }
            }

            // Only the running-value source needs an upload from the device, so only that choice
            // checks side 1.
            if (id.Equals(CompareTypeEnum.CurrentVaule.ToString()))
            {
                IsObject1Visible = true;
                IsObject1Checked = true;
            }
            else
            {
                IsObject1Visible = false;
                IsObject1Checked = false;
            }
        }

        /// <summary>
        /// 比较2下拉菜单选择
        /// </summary>        
        private void SecondSelected(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            // Cleared on every selection so a file from an earlier selection is never compared.
            _secondVarManager = null;
            foreach (DictionaryEntity dict in SecondCompareSource)
            {                
                if (dict.Id.Equals(id))
                {
                    SecondCompareName = dict.Name;
                }
            }

            CompareBtnEnable = true;
            if (id.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                OpenFileDialog openFile = new OpenFileDialog
                {
                    Filter = _filter
                };
                bool? result = openFile.ShowDialog();

                // Recorded even when the dialog is cancelled, so DoCompare reports the missing
                // file.
                _secondCompareSelectedValue = id;
                if (result == true)
                {
                    _secondVarManager = _tryCatch.Invoke(ReadParamFromFile, openFile.FileName);
                    if (_secondVarManager != null)
                    {
                        // The loaded file's path replaces the drop-down name only when loading
                        // produced a manager.
                        SecondCompareName = openFile.FileName;
                    }
                }
            }
            else
            {
                _secondCompareSelectedValue = id;
                // Mirrors side 1: an identical non-file source on both sides disables the compare
                // button.
                if (_secondCompareSelectedValue.Equals(_firstCompareSelectedValue))
                {
                    CompareBtnEnable = false;
                }
            }

            // Only the running-value source marks side 2 for upload.
            if (id.Equals(CompareTypeEnum.CurrentVaule.ToString()))
            {
                IsObject2Visible = true;
                IsObject2Checked = true;
            }
            else
            {
                IsObject2Visible = false;
                IsObject2Checked = false;
            }
        }

        
        /// <summary>
        /// 开始比较
        /// </summary>
        private void DoCompare()
        {
            // An early return below leaves the grid showing the previous run's rows, because
            // ParameterCompareModels is rebuilt only by CompareCompleted.
            _compareResult.Clear();
            // Holds side 1's tag: the module's tag for table sources, or the file's own tag.
            string electronicTag = string.Empty;

            // 当前表格数据
            if (!_firstCompareSelectedValue.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                // Side 1 defines the row set: one row per table variable, keyed by Address.
                foreach (Variable v in _listViewModel.EtherCatParams)
                {
                    ParameterCompareModel compare = new ParameterCompareModel
                    {
                        Address = v.Address,
                        ParameterCode1 = v.Parameter.GroupOrderNum,
                        ParameterName1 = v.Parameter.Name,
                        Unit = v.Parameter.Unit,
                        Minimum = v.Parameter.Minimum,
                        Maximum = v.Parameter.Maximum,
                        DefaultValue = v.Parameter.DefaultValue,
                        EditType = v.Parameter.EditType,
                        Precision = v.Parameter.Precision,
                        Option = v.Parameter.Option,
                        EditOption = v.Parameter.EditOption
                    };

                    // The refreshed display value is written back into the table row even when
                    // factory values are chosen. Side 1 then takes either the converted factory
                    // value or that display value.
                    v.ShowValue = v.ShowValueConvert(false);
                    compare.CompareValue1 = _firstCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()) ? v.Parameter.ConvertFactoryValue() : v.ShowValue;
                    _compareResult.Add(compare);
                }
                electronicTag = _electronicTag;
            }
            else
            {
                if (_firstVarManager == null)
                {
                    MessageBox.Show("【比较对象1】未选参数文件", msg_title);
                    return;
                }
                // An empty file stops the compare without a message.
                if (_firstVarManager.VariableCount <= 0)
                    return;

                // Every variable in every group of the file becomes a row; its value comes from
                // ShowValueConvert with no argument.
                foreach (KeyValuePair<string, ViewVariableGroup> group in _firstVarManager.Collection)
                {
                    foreach (KeyValuePair<string, ViewVariable> entry in group.Value.CollectionById)
                    {
                        ParameterCompareModel compare = new ParameterCompareModel
                        {
                            Address = entry.Value.Address,
                            ParameterCode1 = entry.Value.Parameter.GroupOrderNum,
                            ParameterName1 = entry.Value.Parameter.Name,
                            Unit = entry.Value.Parameter.Unit,
                            Minimum = entry.Value.Parameter.Minimum,
                            Maximum = entry.Value.Parameter.Maximum,
                            DefaultValue = entry.Value.Parameter.DefaultValue,
                            EditType = entry.Value.Parameter.EditType,
                            Precision = entry.Value.Parameter.Precision,
                            Option = entry.Value.Parameter.Option,
                            EditOption = entry.Value.Parameter.EditOption
                        };
                        compare.CompareValue1 = entry.Value.ShowValueConvert();
                        _compareResult.Add(compare);
                    }
                }
                electronicTag = _firstVarManager.ElectronicTag;
            }


            // 列表数据
            if (!_secondCompareSelectedValue.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                // When both sides use the table, the module tag is compared with itself, so this
                // stops only on an empty tag or a tag IsMatchedDevice rejects.
                if (string.IsNullOrEmpty(electronicTag) || !UtilHelper.IsMatchedDevice(electronicTag, _electronicTag))
                {
                    MessageBox.Show($"电子标签类型不匹配{Environment.NewLine}比较对象1:电子标签[{electronicTag}]{Environment.NewLine}比较对象2:电子标签[{_electronicTag}]", msg_title);
                    return;
                }

                foreach (Variable v in _listViewModel.EtherCatParams)
                {
                    // Linear lookup by address. Table variables with no side-1 row are skipped,
                    // and side-1 rows with no match keep their side-2 fields unset. With duplicate
                    // addresses, only the first row is filled.
                    ParameterCompareModel compare = _compareResult.Find(f => f.Address.Equals(v.Address));
                    if (compare != null)
                    {
                        compare.ParameterCode2 = v.Parameter.GroupOrderNum;
                        compare.ParameterName2 = v.Parameter.Name;

                        v.ShowValue = v.ShowValueConvert(false);
                        // Side 2 takes the converted factory value when factory is chosen;
                        // otherwise it takes the refreshed display value.
                        compare.CompareValue2 = _secondCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()) ? v.Parameter.ConvertFactoryValue() : v.ShowValue;
                    }
                }
            }
            else
            {
                if (_secondVarManager == null)
                {
                    MessageBox.Show("【比较对象2】未选参数文件", msg_title);
                    return;
                }
                // An empty side-2 file stops the compare without a message.
                if (_secondVarManager.VariableCount <= 0)
                    return;
                // A side-2 file must match side 1's tag, whether side 1 is the table or another
                // file.
                if (string.IsNullOrEmpty(electronicTag) || !UtilHelper.IsMatchedDevice(electronicTag, _secondVarManager.ElectronicTag))
                {
                    MessageBox.Show($"电子标签类型不匹配{Environment.NewLine}比较对象1:电子标签[{electronicTag}]{Environment.NewLine}比较对象2:电子标签[{_secondVarManager.ElectronicTag}]", msg_title);
                    return;
                }

                foreach (KeyValuePair<string, ViewVariableGroup> group in _secondVarManager.Collection)
                {
                    foreach (KeyValuePair<string, ViewVariable> entry in group.Value.CollectionById)
                    {
                        // Uses the same address lookup as the table branch, so file entries absent
                        // from side 1 are dropped.
                        ParameterCompareModel compare = _compareResult.Find(f => f.Address.Equals(entry.Value.Address));
                        if (compare != null)
                        {
                            compare.ParameterCode2 = entry.Value.Parameter.GroupOrderNum;
                            compare.ParameterName2 = entry.Value.Parameter.Name;
                            compare.CompareValue2 = entry.Value.ShowValueConvert();
                        }
                    }
                }
            }

            // An empty row set, for example from an empty table, stops before any upload or
            // filtering.
            if (!_compareResult.Any())
            {
                MessageBox.Show("上传参数记录为空,请确认需要上传的参数!", "参数上传");
                return;
            }

            // Any running-value side needs the device online and an upload of every row's address
            // before the values are taken.
            if (IsObject1Checked || IsObject2Checked)
            {
                if (!_tryCatch.Invoke(IsOnline))
                {
                    MessageBox.Show("设备未找到,无法上传，请确认已连接设备!", "参数上传");
                    return;
                }

                // The progress window is resolved by name from the container.
                var progress = _container.Resolve<WindowBase>("ProgressWindow_Ethercat");
                // Payload: the "upload" action, this view model, the module guid, the address of
                // every row and the progress window; the ProgressWindowShow subscriber performs
                // the upload.
                _ea.GetEvent<ParamTransferEvent>().Publish(
                    new ParamTransferEvent
                    {
                        Data = new Tuple<string, ParameterCompareWindowViewModel, string, IList<uint>, WindowBase>("upload", this, _moduleGuid, _compareResult.Select(x => x.Address).ToList(), progress),
                        TransferType = TransferType.ProgressWindowShow
                    });
                // The progress window closes once the upload ends; the running values are then
                // taken again from the refreshed table and the compare completed.
                _ = progress.ShowDialog();
                // Passes the refreshed table, the result rows and both checked flags, then
                // filters.
                UIUtility.TakeRunningValues(_listViewModel.EtherCatParams, _compareResult, IsObject1Checked, IsObject2Checked);
                _tryCatch.Invoke(CompareCompleted);
            }
            else
            {
                // With no running-value side, the rows are filtered as built.
                _tryCatch.Invoke(CompareCompleted);
            }
        }

        /// <summary>
        /// Rebuilds the grid from _compareResult using CompareValue1.Equals(CompareValue2); each
        /// switch that is on appends its rows in turn. For example, a row with values 5 and 5 shows
        /// under Same, and a row with 5 and 6 shows under Diff.
        /// </summary>
        public void CompareCompleted()
        {
            ParameterCompareModels.Clear();
            if (DiffIsOn)
            {
                ParameterCompareModels.AddRange(_compareResult.FindAll(f => !f.CompareValue1.Equals(f.CompareValue2)));
            }

            if (SameIsOn)
            {
                ParameterCompareModels.AddRange(_compareResult.FindAll(f => f.CompareValue1.Equals(f.CompareValue2)));
            }

            if (AllIsOn)
            {
                ParameterCompareModels.AddRange(_compareResult);
            }
        }

        /// <summary>
        /// Releases the strong event subscription so the aggregator stops holding this view model,
        /// and sets the table view model's IsUpdate flag back to true.
        /// </summary>
        public void Unload()
        {
            if (_listViewModel != null)
            {
                _listViewModel.IsUpdate = true;
            }

            if (_subscriptionToken != null)
            {
                _ea.GetEvent<ParamTransferEvent>().Unsubscribe(_subscriptionToken);
            }
        }


        #endregion
    }
}
