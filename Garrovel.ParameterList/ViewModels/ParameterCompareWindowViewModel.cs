/*
 * Compares two parameter sets side by side, each taken from the device's current factory values,
 * its current values or a parameter file read from disk. A ParamTransferEvent of type
 * ParameterCompareOpenWindow supplies the parameter manager, the window and the list view model,
 * and compare, save and cancel rely on them. DoCompare builds one row per address from side one
 * and fills side two by matching addresses. It checks that the electronic tags match, may upload
 * live values through a modal progress window, and then calls CompareCompleted. CompareCompleted
 * filters the rows into ParameterCompareModels according to the three exclusive switches. Save
 * exports the shown rows to CSV, and Unload ends the event subscription.
 */
using Garrovel.CommonLibrary;
using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.Views;
using Garrovel.ProjectData;
using Garrovel.TranslatorLibrary;
using Garrovel.UILibrary;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Garrovel.ParameterList.ViewModels
{
    public class ParameterCompareWindowViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly IContainerExtension _container;
        private readonly TryCatchHelper _tryCatch;
        private ParameterListManager _parameterListManager;
        /// <summary>
        /// Holds the parameters read from a file when side one is ParameterFile. FirstSelected
        /// resets it to null on every selection, so it stays null when the file dialog is
        /// cancelled, and DoCompare then reports that no file was chosen.
        /// </summary>
        private ViewVariableManager _firstVarManager;
        private ViewVariableManager _secondVarManager;
        private ParameterListControlViewModel _listViewModel;
        /// <summary>
        /// Holds the full result of the last DoCompare, one row per side-one address.
        /// CompareCompleted only filters it into ParameterCompareModels, so switching filters needs
        /// no new compare; DoCompare clears it first.
        /// </summary>
        private List<ParameterCompareModel> _compareResult;
        private bool _sameIsOn;
        private bool _allIsOn;
        private string _firstCompareName;
        private string _secondCompareName;
        /// <summary>
        /// Holds the Id of the selected source, which is a CompareTypeEnum name as a string. The
        /// open event sets it to CurrentValue and FirstSelected sets it on each menu choice;
        /// DoCompare and the button-enable check compare it against enum names.
        /// </summary>
        public string _firstCompareSelectedValue;
        public string _secondCompareSelectedValue;
        /// <summary>
        /// Flags 1 and 2 are true only while their side is CurrentValue. The Checked flags decide
        /// in DoCompare whether live values are uploaded from the device before filtering.
        /// </summary>
        private bool _isObject1Visible;
        private bool _isObject2Visible;
        private bool _isObject1Checked;
        private bool _isObject2Checked;
        /// <summary>
        /// Subscribe is called with keepSubscriberReferenceAlive set to true, so the event holds
        /// this view model strongly until Unload unsubscribes with this token.
        /// </summary>
        private readonly SubscriptionToken _subscriptionToken;
        private WindowBase _compareWindow;

        public ICommand GenreDropDownMenuItemCommand1 { get; }
        public ICommand GenreDropDownMenuItemCommand2 { get; }

        public ObservableCollection<DictionaryEntity> FirstCompareSource { get; set; }
        public ObservableCollection<DictionaryEntity> SecondCompareSource { get; set; }

        public ObservableCollection<ParameterCompareModel> ParameterCompareModels { get; set; }

        /// <summary>
        /// Starts true so a first compare shows the differing rows. The switch commands keep Diff,
        /// Same and All mutually exclusive, with at least one of them on.
        /// </summary>
        private bool _diffIsOn = true;
        /// <summary>
        /// 与己方版本不一致的参数开关
        /// </summary>
        public bool DiffIsOn
        {
            get => _diffIsOn;
            set => SetProperty(ref _diffIsOn, value);
        }

        public ICommand DiffSwitchCommand { get; }

        public ICommand SameSwitchCommand { get; }

        public ICommand AllSwitchCommand { get; }

        /// <summary>
        /// 与己方版本一致的参数开关
        /// </summary>
        public bool SameIsOn
        {
            get => _sameIsOn;
            set => SetProperty(ref _sameIsOn, value);
        }

        public bool AllIsOn
        {
            get => _allIsOn;
            set => SetProperty(ref _allIsOn, value);
        }

        public string FirstCompareName
        {
            get => _firstCompareName;
            set => SetProperty(ref _firstCompareName, value);
        }

        public string SecondCompareName
        {
            get => _secondCompareName;
            set => SetProperty(ref _secondCompareName, value);
        }

        private bool _compareBtnEnable = true;
        public bool CompareBtnEnable
        {
            get => _compareBtnEnable;
            set => SetProperty(ref _compareBtnEnable, value);
        }

        public bool IsObject1Visible
        {
            get => _isObject1Visible;
            set => SetProperty(ref _isObject1Visible, value);
        }

        public bool IsObject2Visible
        {
            get => _isObject2Visible;
            set => SetProperty(ref _isObject2Visible, value);
        }

        public bool IsObject1Checked
        {
            get => _isObject1Checked;
            set => SetProperty(ref _isObject1Checked, value);
        }

        public bool IsObject2Checked
        {
            get => _isObject2Checked;
            set => SetProperty(ref _isObject2Checked, value);
        }

        /// <summary>
        /// The string parameter picks the action: "compare", "save" or "cancel". A null, empty or
        /// unknown parameter does nothing, and compare and export run through _tryCatch.
        /// </summary>
        public ICommand ButtonCommand => new UIDelegateCommand<string>((p) =>
        {
            if (string.IsNullOrEmpty(p))
            {
                return;
            }

            switch (p)
            {
                case "compare":
                    _tryCatch.Invoke(DoCompare);
                    break;
                case "save":
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = CommonHelper.FilterCompare;
                    bool? result = saveFileDialog.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        List<ParameterCompareModel> parameterCompareModels = new List<ParameterCompareModel>();

                        foreach (var parameterCompare in ParameterCompareModels)
                        {
                            // Each shown row is cloned, and only the clones have DefaultValue,
                            // Minimum and Maximum rewritten and are exported.
                            ParameterCompareModel parameterCompareModel = parameterCompare.Clone();
                            // If parsing fails, TryParse leaves the value at 0, so non-numeric
                            // text is exported as the formatted result for 0. For example, "1.5"
                            // passes on 1.5, while "abc" passes on 0.
                            double.TryParse(parameterCompareModel.DefaultValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double defaultValue);
                            parameterCompareModel.DefaultValue = UtilHelper.ConvertMinMaxToDecimal(parameterCompareModel.Precision, defaultValue);
                            double.TryParse(parameterCompareModel.Minimum, NumberStyles.Any, CultureInfo.InvariantCulture, out double min);
                            parameterCompareModel.Minimum = UtilHelper.ConvertMinMaxToDecimal(parameterCompareModel.Precision, min);
                            double.TryParse(parameterCompareModel.Maximum, NumberStyles.Any, CultureInfo.InvariantCulture, out double max);
                            parameterCompareModel.Maximum = UtilHelper.ConvertMinMaxToDecimal(parameterCompareModel.Precision, max);
                            parameterCompareModels.Add(parameterCompareModel);
                        }

                        _tryCatch.Invoke(ExcelHelper.ExportToCSV, saveFileDialog.FileName, parameterCompareModels);
                    }
                    break;
                case "cancel":
                    // Uses the window received through the open event.
                    _compareWindow.Close();
                    break;
                default:
                    break;
            }
        });

        public ParameterCompareWindowViewModel(IContainerExtension container, IEventAggregator eventAggregator)
        {
            _container = container;
            _ea = eventAggregator;
            _tryCatch = new TryCatchHelper();
            _compareResult = new List<ParameterCompareModel>();
            FirstCompareSource = new ObservableCollection<DictionaryEntity>();
            SecondCompareSource = new ObservableCollection<DictionaryEntity>();
            ParameterCompareModels = new ObservableCollection<ParameterCompareModel>();
            InitDropDownButtonSource();
            // Runs on the UI thread and only for ParameterCompareOpenWindow transfers. Each time
            // the window opens, the previous rows are cleared and the sides reset to CurrentValue
            // against CurrentFactory, with side one marked for live upload.
            _subscriptionToken = _ea.GetEvent<ParamTransferEvent>().Subscribe((msg) =>
            {
                // Any Data that is not this exact tuple shape is ignored, and the earlier state is
                // left unchanged.
                var param = msg.Data as Tuple<ParameterListManager, WindowBase, ParameterListControlViewModel>;
                if (param != null)
                {
                    _parameterListManager = param.Item1;
                    _compareWindow = param.Item2;
                    _listViewModel = param.Item3;

                    ParameterCompareModels.Clear();
                    // Names and ids are set directly rather than through FirstSelected or
                    // SecondSelected, so no file dialog opens and CompareBtnEnable is left as it
                    // was.
                    FirstCompareName = CompareTypeEnum.CurrentValue.GetDescription(ParameterListEnumDescriptionHelper.GetCompareTypeEnumDescription);
                    SecondCompareName = CompareTypeEnum.CurrentFactory.GetDescription(ParameterListEnumDescriptionHelper.GetCompareTypeEnumDescription);
                    _firstCompareSelectedValue = CompareTypeEnum.CurrentValue.ToString();
                    _secondCompareSelectedValue = CompareTypeEnum.CurrentFactory.ToString();
                    IsObject1Visible = true;
                    IsObject1Checked = true;
                }
            }, ThreadOption.UIThread, true, p => p.TransferType.Equals(TransferType.ParameterCompareOpenWindow));

            // Each menu item passes its DictionaryEntity Id as the command parameter, and ToString
            // turns it into the id that the selection methods expect.
            GenreDropDownMenuItemCommand1 = new SimpleCommand<object>(o => true, x =>
            {
                FirstSelected(x.ToString());
            });
            GenreDropDownMenuItemCommand2 = new SimpleCommand<object>(o => true, x =>
            {
                SecondSelected(x.ToString());
            });

            // Keeps the switches exclusive. Turning one on turns the others off, and turning off
            // the only one that is on turns a fallback on. For example, if Diff is on and the user
            // turns it off, Same and All are both off, so Same is switched on.
            DiffSwitchCommand = new SimpleCommand<ToggleSwitch>(o => true, x =>
            {
                if (x.IsOn)
                {
                    SameIsOn = false;
                    AllIsOn = false;
                }
                else
                {
                    if (!SameIsOn && !AllIsOn)
                    {
                        SameIsOn = true;
                    }
                }

                // Only refilters the existing _compareResult; the device is not read again.
                _tryCatch.Invoke(CompareCompleted);
            });

            SameSwitchCommand = new SimpleCommand<ToggleSwitch>(o => true, x =>
            {
                if (x.IsOn)
                {
                    DiffIsOn = false;
                    AllIsOn = false;
                }
                else
                {
                    if (!DiffIsOn && !AllIsOn)
                    {
                        DiffIsOn = true;
                    }
                }

                // Like Diff, turning Same off when nothing else is on falls back to Diff, so the
                // filter is never empty.
                _tryCatch.Invoke(CompareCompleted);
            });

            AllSwitchCommand = new SimpleCommand<ToggleSwitch>(o => true, x =>
            {
                if (x.IsOn)
                {
                    DiffIsOn = false;
                    SameIsOn = false;
                }
                else
                {
                    if (!DiffIsOn && !SameIsOn)
                    {
                        DiffIsOn = true;
                    }
                }

                // Turning All off with Diff and Same both off falls back to Diff.
                _tryCatch.Invoke(CompareCompleted);
            });
        }

        /// <summary>
        /// Both menus get the same three entity instances in the order factory, current value,
        /// parameter file. Each Id is the enum name, and each Name is its translated description.
        /// </summary>
        private void InitDropDownButtonSource()
        {
            var currentFactoryEntity = new DictionaryEntity
            {
                Id = CompareTypeEnum.CurrentFactory.ToString(),
                Name = CompareTypeEnum.CurrentFactory.GetDescription(ParameterListEnumDescriptionHelper.GetCompareTypeEnumDescription)
            };

            var currentValueEntity = new DictionaryEntity
            {
                Id = CompareTypeEnum.CurrentValue.ToString(),
                Name = CompareTypeEnum.CurrentValue.GetDescription(ParameterListEnumDescriptionHelper.GetCompareTypeEnumDescription)
            };

            var parameterFileEntity = new DictionaryEntity
            {
                Id = CompareTypeEnum.ParameterFile.ToString(),
                Name = CompareTypeEnum.ParameterFile.GetDescription(ParameterListEnumDescriptionHelper.GetCompareTypeEnumDescription)
            };

            FirstCompareSource.Add(currentFactoryEntity);
            FirstCompareSource.Add(currentValueEntity);
            FirstCompareSource.Add(parameterFileEntity);

            SecondCompareSource.Add(currentFactoryEntity);
            SecondCompareSource.Add(currentValueEntity);
            SecondCompareSource.Add(parameterFileEntity);
        }

        /// <summary>
        /// Records the side-one choice and updates its display name by matching the Id in
        /// FirstCompareSource. It enables compare again, except when both sides name the same
        /// non-file source; two file sides are still allowed.
        /// </summary>
        private void FirstSelected(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            _firstVarManager = null;
            _firstCompareSelectedValue = id;
            foreach (var item in FirstCompareSource)
            {
                // If no entry matches, FirstCompareName keeps its previous text.
                if (item.Id.Equals(id))
                {
                    FirstCompareName = item.Name;
                }
            }

            CompareBtnEnable = true;
            // A file choice opens the dialog and reads the file through the manager. The display
            // name becomes the file path only if reading returns a manager.
            if (id.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = CommonHelper.Filter;
                bool? result = openFileDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    _firstVarManager = _tryCatch.Invoke(_parameterListManager.ReadParamFromFile,openFileDialog.FileName);
                    if (_firstVarManager != null)
                    {
                        FirstCompareName = openFileDialog.FileName;
                    }
                }
            }
            else
            {
                // This blocks comparing a source with itself. For example, with side two on
                // CurrentFactory, picking CurrentFactory here disables the button.
                if (_firstCompareSelectedValue.Equals(_secondCompareSelectedValue))
                {
                    CompareBtnEnable = false;
                }
            }

            // Only a CurrentValue side takes part in the live upload in DoCompare.
            if (id.Equals(CompareTypeEnum.CurrentValue.ToString()))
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
        /// Mirrors FirstSelected for side two. It resets _secondVarManager, updates the name,
        /// disables compare when both sides pick the same non-file source, and sets the side-two
        /// upload flags.
        /// </summary>
        private void SecondSelected(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            _secondVarManager = null;
            _secondCompareSelectedValue = id;
            foreach (var item in SecondCompareSource)
            {
                if (item.Id.Equals(id))
                {
                    SecondCompareName = item.Name;
                }
            }

            CompareBtnEnable = true;
            if (id.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = CommonHelper.Filter;
                bool? result = openFileDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    _secondVarManager = _tryCatch.Invoke(_parameterListManager.ReadParamFromFile, openFileDialog.FileName);
                    if (_secondVarManager != null)
                    {
                        SecondCompareName = openFileDialog.FileName;
                    }
                }
            }
            else
            {
                if (_secondCompareSelectedValue.Equals(_firstCompareSelectedValue))
                {
                    CompareBtnEnable = false;
                }
            }

            if (id.Equals(CompareTypeEnum.CurrentValue.ToString()))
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
        /// Side one decides the set of rows. Side two only fills in the rows whose Address matches,
        /// so addresses found only on side two never appear. Every failed check shows a message or
        /// returns early, leaving ParameterCompareModels as it was.
        /// </summary>
        private void DoCompare()
        {
            _compareResult.Clear();
            string electronicTag = string.Empty;
            // Any source other than a file reads from the list view model's DataList, one row per
            // variable.
            if (!_firstCompareSelectedValue.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                foreach (var variable in _listViewModel.DataList)
                {
                    ParameterCompareModel parameterCompareModel = new ParameterCompareModel()
                    {
                        Address = variable.Address,
                        ParameterCode1 = variable.Parameter.GroupOrderNum,
                        ParameterName1 = variable.Parameter.Name,
                        Unit = variable.Unit,
                        Minimum = variable.Minimum,
                        Maximum = variable.Maximum,
                        DefaultValue = variable.DefaultValue,
                        EditType = variable.Parameter.EditType,
                        Precision = variable.Precision,
                        Option = variable.Parameter.Option,
                        EditOption = variable.Parameter.EditOption
                    };
                    // ShowValue is refreshed before it is read. CurrentFactory uses the converted
                    // factory value instead.
                    variable.ShowValue = variable.ShowValueConvert(false);
                    parameterCompareModel.CompareValue1 = _firstCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()) ? UIUtility.ConvertFactoryValue(variable.Parameter) : variable.ShowValue;
                    _compareResult.Add(parameterCompareModel);
                }
                // The manager's electronic tag stands for side one when side one comes from the
                // list.
                electronicTag = _parameterListManager.GetElectronicTag();
            }
            else
            {
                // A file side with no file loaded stops here, and _compareResult has already been
                // cleared.
                if (_firstVarManager == null)
                {
                    MessageBox.Show(Translator.Translate(@"ParameterList_Object1UnSelectParamFile"), CommonHelper.DialogTitleCompare);
                    return;
                }
                // A file with no variables returns silently.
                if (_firstVarManager.VariableCount <= 0)
                {
                    return;
                }
                // File variables are grouped, so the rows come from each group's CollectionById
                // entries. Unit and the limits are taken from each entry's Parameter.
                foreach (var variableGroup in _firstVarManager.Collection)
                {
                    foreach (var entry in variableGroup.Value.CollectionById)
                    {
                        ParameterCompareModel parameterCompareModel = new ParameterCompareModel()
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
                        parameterCompareModel.CompareValue1 = entry.Value.ShowValueConvert();
                        _compareResult.Add(parameterCompareModel);
                    }
                }

                // The file's own tag stands for side one, to be checked against side two.
                electronicTag = _firstVarManager.ElectronicTag;
            }

            if (!_secondCompareSelectedValue.Equals(CompareTypeEnum.ParameterFile.ToString()))
            {
                // An empty side-one tag always counts as a mismatch. The message shows both tags
                // in brackets, and no side-two values are filled.
                if (string.IsNullOrEmpty(electronicTag) || !UtilHelper.IsMatchedDevice(electronicTag, _parameterListManager.GetElectronicTag()))
                {
                    string electronicTagIsNotMatched = Translator.Translate("ParameterList_ElectronicTagIsNotMatched");
                    string compare1ElectronicTag = Translator.Translate("ParameterList_Compare1ElectronicTag");
                    string compare2ElectronicTag = Translator.Translate("ParameterList_Compare2ElectronicTag");
                    MessageBox.Show(electronicTagIsNotMatched + Environment.NewLine + compare1ElectronicTag + @"[" + electronicTag + @"]" + Environment.NewLine +
                        compare2ElectronicTag + @"[" + _parameterListManager.GetElectronicTag() + @"]", CommonHelper.DialogTitleCompare);
                    return;
                }
                foreach (var variable in _listViewModel.DataList)
                {
                    // Matching is a linear Find on Address for each variable. Side-one rows with
                    // no match get no ParameterCode2, ParameterName2 or CompareValue2.
                    var compareModel = _compareResult.Find(f => f.Address.Equals(variable.Address));
                    if (compareModel != null)
                    {
                        compareModel.ParameterCode2 = variable.Parameter.GroupOrderNum;
                        compareModel.ParameterName2 = variable.Parameter.Name;
                        variable.ShowValue = variable.ShowValueConvert(false);
                        compareModel.CompareValue2 = _secondCompareSelectedValue.Equals(CompareTypeEnum.CurrentFactory.ToString()) ? UIUtility.ConvertFactoryValue(variable.Parameter) : variable.ShowValue;
                    }
                }
            }
            else
            {
                if (_secondVarManager == null)
                {
                    MessageBox.Show(Translator.Translate(@"ParameterList_Object2UnSelectParamFile"), CommonHelper.DialogTitleCompare);
                    return;
                }
                if (_secondVarManager.VariableCount <= 0)
                {
                    return;
                }
                // For a file on side two, its tag is checked against the side-one tag rather than
                // against the manager's tag.
                if (string.IsNullOrEmpty(electronicTag) || !UtilHelper.IsMatchedDevice(electronicTag, _secondVarManager.ElectronicTag))
                {
                    string electronicTagIsNotMatched = Translator.Translate("ParameterList_ElectronicTagIsNotMatched");
                    string compare1ElectronicTag = Translator.Translate("ParameterList_Compare1ElectronicTag");
                    string compare2ElectronicTag = Translator.Translate("ParameterList_Compare2ElectronicTag");
                    MessageBox.Show(electronicTagIsNotMatched + Environment.NewLine + compare1ElectronicTag + @"[" + electronicTag + @"]" + Environment.NewLine +
                        compare2ElectronicTag + @"[" + _secondVarManager.ElectronicTag + @"]", CommonHelper.DialogTitleCompare);
                    return;
                }
                foreach (var variableGroup in _secondVarManager.Collection)
                {
                    foreach (var entry in variableGroup.Value.CollectionById)
                    {
                        // Same address matching as the list case; entries whose address is not in
                        // side one are skipped.
                        var compareModel = _compareResult.Find(f => f.Address.Equals(entry.Value.Address));
                        if (compareModel != null)
                        {
                            compareModel.ParameterCode2 = entry.Value.Parameter.GroupOrderNum;
                            compareModel.ParameterName2 = entry.Value.Parameter.Name;
                            compareModel.CompareValue2 = entry.Value.ShowValueConvert();
                        }
                    }
                }
            }

            // This is reached with no rows when the list view model's DataList is empty.
            if (!_compareResult.Any())
            {
                MessageBox.Show(CommonHelper.DialogMessageUpload_noParams_check, CommonHelper.DialogTitleUpload);
                return;
            }
            // When either side reads current values, the displayed values are refreshed from the
            // device first. The upload runs in the modal progress window for exactly the compared
            // addresses, and ShowDialog blocks until it closes; the running values are then taken
            // again from the refreshed list and the compare completed.
            if (IsObject1Checked || IsObject2Checked)
            {
                // Offline aborts before any upload. _compareResult holds the new rows, but the
                // shown list is not refreshed.
                bool isOnline = _tryCatch.Invoke(_parameterListManager.IsOnline);
                if (!isOnline)
                {
                    MessageBox.Show(CommonHelper.DialogMessageUpload_offline, CommonHelper.DialogTitleUpload);
                    return;
                }

                var progressWindow = _container.Resolve<WindowBase>(CommonHelper.ProgressWindow);
                // The DeviceUpload tuple carries the upload string, the manager, this view model,
                // the compared addresses and the progress window.
                _ea.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent
                {
                    Data = new Tuple<string, ParameterListManager, ParameterCompareWindowViewModel, IList<uint>, WindowBase>(CommonHelper.UploadString, _parameterListManager, this, _compareResult.Select(x => x.Address).ToList(), progressWindow),
                    TransferType = TransferType.DeviceUpload
                });
                progressWindow.ShowDialog();
                // The Checked flags tell TakeRunningValues which side or sides take the uploaded
                // running values.
                UIUtility.TakeRunningValues(_listViewModel.DataList, _compareResult, IsObject1Checked, IsObject2Checked);
                _tryCatch.Invoke(CompareCompleted);
            }
            else
            {
                _tryCatch.Invoke(CompareCompleted);
            }
        }

        /// <summary>
        /// Rebuilds the shown rows from _compareResult using Equals on CompareValue1 and
        /// CompareValue2. Since the switches are exclusive, only one branch normally adds rows, so
        /// rows are not duplicated.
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
        /// Sets IsUpdate on the list view model and removes the strongly held subscription, so
        /// later open events no longer reach this instance.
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
    }
}
