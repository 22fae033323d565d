/*
 * Exercises the parameter list page's view model and the windows around it against a simulated
 * drive. It covers group selection, search, user privilege, editing and multi-writing, and live
 * refresh of visible rows. It also covers file export and download, factory restore, comparison,
 * custom groups, uploads of chosen rows and expansion of array rows. Each test resolves the page
 * from one Prism container, loads it the way the page does, and then drives it through public
 * members. ParameterListManager holds the module's variables and performs drive writes, while
 * DataList is the visible row list that Rows reads in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garrovel.ConfigData;
using Garrovel.ParameterList;
using Garrovel.ParameterList.Model;
using Garrovel.ParameterList.ViewModels;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.TranslatorLibrary;
using Garrovel.UILibrary;
using Prism.Ioc;
using Xunit;

namespace Garrovel.Tests
{
    public class ParameterListTests
    {
        private readonly TestProject _project = new TestProject();
        /// <summary>
        /// The page, the windows and the event aggregator used in a test all come from this
        /// container. The tests expect an event published on its aggregator to reach the page.
        /// </summary>
        private readonly ContainerExtension _container = new ContainerExtension();

        private string Guid => _project.Module.Guid;

        // The page's constructor takes its view model from the container; OnLoadPage sets the
        // module and LoadPage loads it.
        private ParameterListControlViewModel LoadPage(string moduleGuid = null)
        {
            // The view model is resolved rather than constructed, so its dependencies come from
            // the container.
            var viewModel = _container.Resolve<ParameterListControlViewModel>();
            // A null argument means the test project's default module.
            viewModel.ModuleGuid = moduleGuid ?? Guid;
            viewModel.Load();
            return viewModel;
        }

        private static Variable Row(ParameterListControlViewModel viewModel, string id)
        {
            // Looks the variable up in the manager by id, so it also finds rows that DataList does
            // not currently show.
            return viewModel.ParameterListManager.GetVariable(id);
        }

        private static string[] Rows(ParameterListControlViewModel viewModel)
        {
            // Returns ids in DataList order, so asserts against an array also check the order of
            // the rows.
            return viewModel.DataList.Select(v => v.Parameter.Id).ToArray();
        }

        // A click in the group tree.
        private static void SelectGroup(ParameterListControlViewModel viewModel, object id)
        {
            // Root groups are keyed by the enum's integer written as text, and the other groups by
            // their string id. Any other argument type makes the cast throw.
            var key = id is ParameterListEnum root ? ((int)root).ToString() : (string)id;
            // Only the roots and their direct children are searched, and Single fails the test
            // unless exactly one matches. Setting IsSelected is what refills DataList.
            viewModel.GroupList.Concat(viewModel.GroupList.SelectMany(g => g.Children)).Single(g => g.Id == key).IsSelected = true;
        }

        private double DriveValue(uint address)
        {
            return _project.Drive.SyncReadVar(Guid, new ReadParamData { Address = address, Quantity = 1 }).Value;
        }

        private void SetDriveValue(uint address, double value)
        {
            _project.Drive.SyncWriteVar(Guid, new ParamData { Address = address, Value = value });
        }

        [Fact]
        public void GroupsSearchModifiedAndDifferingSelectTheirRowsWithinTheUsersPrivilege()
        {
            var viewModel = LoadPage();
            // PL01_00's value is shown as the text of its option, not as a number.
            Assert.Equal("Position", Row(viewModel, "PL01_00").ShowValue);

            // Under the module's starting privilege, group PL04 and row PL01_05 are hidden. Array
            // member PL02_00_0 is not listed while its array is collapsed.
            var groups = viewModel.GroupList[0].Children.Select(g => g.Id).ToList();
            Assert.Contains("PL01", groups);
            Assert.DoesNotContain("PL04", groups);
            Assert.Contains("PL03_00", Rows(viewModel));
            Assert.DoesNotContain("PL01_05", Rows(viewModel));
            Assert.DoesNotContain("PL02_00_0", Rows(viewModel));

            SelectGroup(viewModel, "PL01");
            Assert.All(viewModel.DataList, v => Assert.Equal("PL01", v.Parameter.ParameterGroupId));
            // Setting SearchKey filters at once, within the selected group.
            viewModel.SearchKey = "SPEED";
            Assert.Equal(new[] { "PL01_01" }, Rows(viewModel));
            // Changing the user type does not refilter by itself; SearchData has to run before
            // PL01_05 appears.
            viewModel.ParameterListManager.SetUserType(UserType.ADVANCED);
            viewModel.SearchData();
            Assert.Equal(new[] { "PL01_01", "PL01_05" }, Rows(viewModel));

            var station = Row(viewModel, "PL01_02");
            station.SettingValue = 5;
            Assert.True(viewModel.ParameterListManager.WriteParameter(station));
            // The search key is cleared first, so the root group lists below are not narrowed by
            // the earlier search.
            viewModel.SearchKey = null;
            SelectGroup(viewModel, ParameterListEnum.Modify);
            Assert.Equal(new[] { "PL01_02" }, Rows(viewModel));
            SelectGroup(viewModel, ParameterListEnum.DIF);
            Assert.Contains("PL01_02", Rows(viewModel));
            Assert.DoesNotContain("PL01_00", Rows(viewModel));
        }

        [Fact]
        public void AnEditedSettingIsWrittenAndReadBackAndADisplayTypeChangeIsNotWritten()
        {
            var viewModel = LoadPage();
            var speed = Row(viewModel, "PL01_01");
            var name = Row(viewModel, "PL01_10");
            var station = Row(viewModel, "PL01_02");

            // Each row goes through the page's sequence: mark it as the edit row, set its text,
            // then write with the row's own display type.
            foreach (var (row, text) in new[] { (speed, "1234.5"), (name, "Axis A") })
            {
                viewModel.EditRow = row;
                row.SettingValueText = text;
                viewModel.WriteVarSetting(row.Parameter.ShowType);
            }
            // 1234.5 reaches the drive as 12345, so this row is stored at ten times its shown
            // value.
            Assert.Equal(12345, DriveValue(speed.Address));
            Assert.Equal("1234.5", speed.ShowValue);
            Assert.Equal("Axis A", name.StringValue);

            viewModel.EditRow = station;
            // After the display type is set to Number, the write only redisplays: the row shows 1
            // and is not marked modified.
            station.Parameter.ShowType = ShowType.Number;
            viewModel.WriteVarSetting(ShowType.Number);
            Assert.Equal("1", station.ShowValue);
            Assert.False(station.IsModified);
        }

        [Fact]
        public void MultiWriteSendsOneValueToEveryCheckedRowInOnePatch()
        {
            var viewModel = LoadPage();
            // In multi mode, WriteVarSetting does not write the edited row, so checking rows
            // leaves them unmodified.
            viewModel.SwitchDownloadMode(ParameterListControlViewModel.MultiDownloadMode);
            var rows = new[] { Row(viewModel, "PL01_02"), Row(viewModel, "PL03_01") };
            foreach (var row in rows)
            {
                viewModel.EditRow = row;
                row.IsChecked = true;
                viewModel.WriteVarSetting(row.Parameter.ShowType);
            }
            Assert.DoesNotContain(rows, r => r.IsModified);

            // MultiWriteWindow's "sure" with the value 7.
            var chosen = viewModel.GetCheckedVariables();
            Assert.Equal(rows, chosen);
            // The window's single value becomes one ParamData per checked row, and all of them go
            // in one WriteParameter call.
            Assert.True(viewModel.ParameterListManager.WriteParameter(chosen.Select(v => new ParamData { Address = v.Address, Value = 7 }).ToArray()));
            Assert.All(chosen, v => Assert.Equal(7, DriveValue(v.Address)));
        }

        [Fact]
        public void WhileThePageIsShownTheVisibleRowsFollowTheDrive()
        {
            var viewModel = LoadPage();
            SelectGroup(viewModel, "PL03");
            // Only rows 0 to 1 of the PL03 group are in the visible window, and IsUpdate starts
            // the periodic refresh of those rows.
            viewModel.StartIndex = 0;
            viewModel.EndIndex = 1;
            viewModel.IsUpdate = true;
            SetDriveValue(1824, 2900);
            SetDriveValue(1826, 9);

            // WaitUntil fails the test after 10 s if the refresh never brings 2900 into the row.
            TestProject.WaitUntil(() => Row(viewModel, "PL03_00").Value == 2900);
            // The pause lets refreshes run. PL03_02, outside the window, still holds 0 after them.
            Thread.Sleep(600);
            Assert.Equal(0, Row(viewModel, "PL03_02").Value);
            viewModel.OnCloseProject();
        }

        [Fact]
        public void ExportAndDownloadMoveTheParametersBetweenDriveAndFile()
        {
            var viewModel = LoadPage();
            SelectGroup(viewModel, "PL01");
            var speed = Row(viewModel, "PL01_01");

            var file = Path.Combine(_project.Directory, "parameters.xlsx");
            Assert.Equal(CommonHelper.DialogMessageExport_success, viewModel.Export(file));
            // The drive is changed after the export, so the 30000 below can only come from the
            // file.
            SetDriveValue(speed.Address, 1);
            Assert.Equal(CommonHelper.Success, viewModel.Download(file));
            Assert.Equal(30000, DriveValue(speed.Address));

            var other = Path.Combine(_project.Directory, "other.json");
            // A parameter file whose electronic tag does not match the module is refused, and the
            // drive keeps 30000.
            File.WriteAllText(other, "{\"ElectronicTag\":\"GV-X200\",\"Variables\":[{\"Id\":\"PL01_01\",\"Address\":1793,\"Value\":7}]}");
            Assert.Equal(CommonHelper.DialogMessageDownload_fileIsNotMatched, viewModel.Download(other));
            Assert.Equal(30000, DriveValue(speed.Address));
        }

        [Fact]
        public void RestoreWritesTheRestoreVariableAndAModuleWithoutItFails()
        {
            var viewModel = LoadPage();
            var station = Row(viewModel, "PL01_02");
            var name = Row(viewModel, "PL01_10");
            SetDriveValue(station.Address, 9);
            Assert.True(_project.Agent.VarManagerAgent.WriteVar(Guid, name.Address, "Axis A", true));

            // After the restore, the rows already hold their factory values, 1 and an empty name,
            // with no separate upload. TriggerOsc_State reads 0.
            Assert.Equal(CommonHelper.DialogMessageReset_success, viewModel.RestoreFactory());
            Assert.Equal(1, _project.ReadFunctionVariable(_project.Module, "RestoreDefaultValue"));
            Assert.Equal(1, station.Value);
            Assert.Equal(string.Empty, name.StringValue);
            Assert.Equal(0, _project.ReadFunctionVariable(_project.Module, "TriggerOsc_State"));

            // An empty function variable manager gives Module2 no RestoreDefaultValue, and the
            // manager's RestoreFactory then returns false.
            _project.Module2.FunctionVariableManager = new FunctionVariableManager(new FunctionParam[0]);
            Assert.False(LoadPage(_project.Module2.Guid).ParameterListManager.RestoreFactory());
        }

        [Fact]
        public void CompareSourcesAreTheRowsTheirFactoryValuesAndAParameterFileReadAfterAnUpload()
        {
            var viewModel = LoadPage();
            SelectGroup(viewModel, "PL03");
            var voltage = Row(viewModel, "PL03_00");
            var file = Path.Combine(_project.Directory, "compare.json");
            viewModel.Export(file);
            SetDriveValue(voltage.Address, 2900);

            // "Current value" with the device checked: DoCompare's DeviceUpload, answered by the
            // progress window; the row built before it takes the uploaded value.
            var compared = new List<ParameterCompareModel> { new ParameterCompareModel { Address = voltage.Address, CompareValue1 = voltage.ShowValueConvert(false), CompareValue2 = "310.0" } };
            // CompareValue1 is filled before the upload, so it holds the row's old value until
            // TakeRunningValues replaces it.
            var addresses = viewModel.DataList.Select(v => v.Address).ToList();
            // The progress window's Upload reads the listed addresses from the drive into the
            // rows.
            Assert.True(_container.Resolve<ProgressWindowViewModel>().Upload(viewModel.ParameterListManager, addresses));
            UIUtility.TakeRunningValues(viewModel.DataList, compared, true, false);
            // The drive's 2900 is shown as 290.0, one decimal place at a scale of ten, while the
            // factory column keeps 310.0.
            Assert.Equal(("290.0", "310.0"), (compared[0].CompareValue1, compared[0].CompareValue2));
            Assert.Equal("310.0", voltage.Parameter.ConvertFactoryValue());

            var fileSide = viewModel.ParameterListManager.ReadParamFromFile(file);
            Assert.Equal(_project.Module.ElectronicTag, fileSide.ElectronicTag);
            // ReadParamFromFile groups variables by group id, then by parameter id. The file still
            // holds 310.0 because it was written before the drive changed.
            var fromFile = fileSide.Collection["PL03"].CollectionById["PL03_00"];
            Assert.Equal((voltage.Address, "310.0"), (fromFile.Address, fromFile.ShowValueConvert()));

            // "save": the rows written to the chosen file.
            var saved = Path.Combine(_project.Directory, "compare.xlsx");
            var rows = new List<ParameterCompareModel> { new ParameterCompareModel { Address = voltage.Address, CompareValue1 = "290.0", CompareValue2 = "310.0" } };
            CommonLibrary.ExcelHelper.ExportToCSV(saved, rows.Select(r => r.Clone()).ToList());
            Assert.True(new FileInfo(saved).Length > 0);
        }

        [Fact]
        public void CustomGroupsAreCreatedEditedCheckedCopiedDeletedAndClearedOnThePage()
        {
            var viewModel = LoadPage();
            var manager = viewModel.ParameterListManager;
            var events = _container.Resolve<Prism.Events.IEventAggregator>().GetEvent<ParamTransferEvent>();
            var custom = _container.Resolve<CustomParameterWindowViewModel>();

            // The custom window's "add" (the select window hands the chosen rows back) and
            // "delete" with the grid's live selection.
            var select = _container.Resolve<SelectParameterWindowViewModel>();
            select.Open(manager);
            // The select window hands both chosen rows to the custom window's DataList.
            select.Select(new List<object> { Row(viewModel, "PL01_01"), Row(viewModel, "PL01_02") });
            var selection = new List<object> { Row(viewModel, "PL01_02") };
            // Like a grid's live selection, the list loses each row as it leaves DataList, so the
            // delete command runs on a selection that shrinks under it.
            custom.DataList.CollectionChanged += (s, e) => selection.Remove(e.OldItems[0]);
            custom.DeleteParameterCommand.Execute(selection);
            Assert.Equal(new[] { Row(viewModel, "PL01_01") }, custom.DataList);

            // The custom window's "save" of a new group, then of that group renamed.
            var tuning = new ParameterGroupEntity { Id = manager.CreateCustomGroupId(), Name = "Tuning", IsSelected = true };
            // The tuple carries the old group (null for a new one), the new group, its rows and
            // the module guid.
            events.Publish(new ParamTransferEvent { Data = Tuple.Create((ParameterGroupEntity)null, tuning, custom.DataList.ToList(), Guid), TransferType = TransferType.Save });
            // GroupList[1] is the root of the custom groups. The new group is selected, so
            // DataList shows its row.
            Assert.Equal("Tuning", Assert.Single(viewModel.GroupList[1].Children).Name);
            Assert.Equal(new[] { "PL01_01" }, Rows(viewModel));
            // Each custom group is saved as a JSON file named after the group, in a folder named
            // by the module guid.
            Assert.True(File.Exists(Path.Combine(_project.Agent.Project.GetModuleDir(), Guid, "Tuning.json")));
            // CheckRepeat is true for a custom name, a built-in group name and the translated
            // Modify root. Passing the same name as the second argument makes it false.
            Assert.True(manager.CheckRepeat("Tuning"));
            Assert.True(manager.CheckRepeat("Basic settings"));
            Assert.True(manager.CheckRepeat(Translator.Translate("ParameterListEnum_Modify")));
            Assert.False(manager.CheckRepeat("Tuning", "Tuning"));

            var renamed = new ParameterGroupEntity { Id = tuning.Id, Name = "Speed" };
            // With the old group given, the save replaces that group in place, keeping its id and
            // taking the new name and rows.
            events.Publish(new ParamTransferEvent { Data = Tuple.Create(tuning, renamed, new List<Variable> { Row(viewModel, "PL01_00") }, Guid), TransferType = TransferType.Save });
            Assert.Equal("Speed", Assert.Single(viewModel.GroupList[1].Children).Name);
            Assert.Equal(new[] { "PL01_00" }, Rows(viewModel));

            // The copy is saved: the other module's page of the reopened project lists it.
            viewModel.CopyCustomGroups(_project.Module2.Guid);
            // Reopening the project and loading Module2's page shows that the copy was written to
            // disk.
            ProjectAgentContainer.OpenProject(_project.Directory, new SimulatedDrive.SimulatedDrive());
            var module2 = LoadPage(_project.Module2.Guid);
            Assert.Equal("Speed", Assert.Single(module2.GroupList[1].Children).Name);
            // Deleting removes the group from the tree and its Speed.json file from the folder.
            viewModel.DeleteCustomGroup();
            Assert.Empty(viewModel.GroupList[1].Children);
            Assert.False(File.Exists(Path.Combine(_project.Agent.Project.GetModuleDir(), Guid, "Speed.json")));
            // ClearCustomGroups empties Module2's custom root.
            module2.ClearCustomGroups();
            Assert.Empty(module2.GroupList[1].Children);
        }

        [Fact]
        public void OnlyTheChosenParametersAreUploadedAndChoosingNoneGivesTheMessage()
        {
            var viewModel = LoadPage();
            SelectGroup(viewModel, "PL03");
            SetDriveValue(1824, 2900);
            SetDriveValue(1826, 9);

            // An empty choice gives the no-parameters message. A non-empty one gives null, meaning
            // the upload can go ahead.
            Assert.Equal(CommonHelper.DialogMessageUpload_noParams_check, viewModel.CheckUpload(new List<Variable>(), true));
            var chosen = new List<Variable> { Row(viewModel, "PL03_02") };
            Assert.Null(viewModel.CheckUpload(chosen, true));
            _container.Resolve<ProgressWindowViewModel>().Upload(viewModel.ParameterListManager, chosen.Select(v => v.Address).ToList());
            Assert.Equal(9, Row(viewModel, "PL03_02").Value);
            // PL03_00 was not chosen, so it keeps the 3100 it was loaded with.
            Assert.Equal(3100, Row(viewModel, "PL03_00").Value);
        }

        [Fact]
        public void TheSelectWindowListsAGroupAndSearchesIt()
        {
            var select = _container.Resolve<SelectParameterWindowViewModel>();
            select.Open(LoadPage().ParameterListManager);
            Assert.Contains(select.GroupList[0].Children, g => g.Id == "PL03");
            Assert.Contains(select.DataList, v => v.Parameter.Id == "PL01_00");

            // Setting CurrentGroupId does not refill the list; BindData does, here with the three
            // PL03 rows.
            select.CurrentGroupId = "PL03";
            select.BindData();
            Assert.Equal(3, select.DataList.Count);
            // SearchKey filters as soon as it is set.
            select.SearchKey = "fault";
            Assert.Equal("PL03_02", Assert.Single(select.DataList).Parameter.Id);
        }

        [Fact]
        public void ShowingTheAddressColumnLetsTheSearchMatchAddresses()
        {
            var viewModel = LoadPage();
            // While the address column is hidden, an address search matches no row.
            viewModel.SearchKey = "0x0700";
            Assert.Empty(viewModel.DataList);

            // ViewSettingWindow's "sure".
            viewModel.DataList.Clear();
            // Showing the address column and searching again lets 0x0700 match PL01_00's address.
            viewModel.ColumnVisibleModel.IsCheckedAddress = true;
            viewModel.SearchData();
            Assert.Equal("PL01_00", Assert.Single(viewModel.DataList).Parameter.Id);
        }

        [Fact]
        public void ExpandingAnArrayRowShowsItsMembersBelowItAndCollapsingHidesThem()
        {
            var viewModel = LoadPage();
            SelectGroup(viewModel, "PL02");
            var table = Row(viewModel, "PL02_00");
            // The array row is listed with its members hidden, followed by the next row.
            Assert.Equal(new[] { "PL02_00", "000_PL02_01" }, Rows(viewModel));

            // Expanding inserts the members right after their array row, ahead of 000_PL02_01, and
            // collapsing removes them again.
            viewModel.ExpandVariable(table, true);
            Assert.Equal(new[] { "PL02_00", "PL02_00_0", "PL02_00_1", "000_PL02_01" }, Rows(viewModel));
            viewModel.ExpandVariable(table, false);
            Assert.Equal(new[] { "PL02_00", "000_PL02_01" }, Rows(viewModel));
            // A plain row has no array members, so the call returns null.
            Assert.Null(viewModel.ParameterListManager.GetArrayVariables("PL01_00"));
        }
    }
}
