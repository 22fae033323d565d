/*
 * Tests the EtherCAT communication parameter page view model on a fresh TestProject in each test.
 * The view model is resolved from a new stub ContainerExtension, bound to the first module and
 * loaded. The tests cover listing, refresh of rows in view, search, editing, multi-download,
 * upload and download, and the data a compare uses. They read and write drive registers directly
 * to set up and check values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.EthercatCommunicationParam.ViewModels;
using Garrovel.ProjectData;
using Garrovel.UILibrary;
using Prism.Ioc;
using Xunit;

namespace Garrovel.Tests
{
    public class EthercatCommunicationParamTests
    {
        private static EthercatCommunicationParamControlViewModel LoadPage(TestProject project)
        {
            // A new container per call gives each view model its own EventAggregator. ModuleGuid
            // is set before LoadPage so that the module's parameters are loaded.
            var viewModel = new ContainerExtension().Resolve<EthercatCommunicationParamControlViewModel>();
            viewModel.ModuleGuid = project.Module.Guid;
            viewModel.LoadPage(null);
            return viewModel;
        }

        private static double DriveValue(TestProject project, uint address)
        {
            return project.Drive.SyncReadVar(project.Module.Guid, new ReadParamData { Address = address, Quantity = 1 }).Value;
        }

        private static void SetDriveValue(TestProject project, uint address, double value)
        {
            project.Drive.SyncWriteVar(project.Module.Guid, new ParamData { Address = address, Value = value });
        }

        private static Variable Row(EthercatCommunicationParamControlViewModel viewModel, uint address)
        {
            // Single throws when the address is not listed, so a missing row fails the test here.
            return viewModel.EtherCatParams.Single(v => v.Address == address);
        }

        [Fact]
        public void LoadPageListsTheEtherCatGroupWithTheDriveValuesRefreshesTheRowsInViewAndSearches()
        {
            var project = new TestProject();
            // The register is written before loading, so the loaded row shows 7.
            SetDriveValue(project, 3072, 7);
            var viewModel = LoadPage(project);

            // Address 3075 is not among the listed rows.
            Assert.Equal(new uint[] { 3072, 3073, 3074, 3076, 3077, 3078 }, viewModel.EtherCatParams.Select(v => v.Address));
            Assert.Equal("7", Row(viewModel, 3072).ShowValue);
            Assert.Equal("DC", Row(viewModel, 3073).ShowValue);

            // Rows 0 to 1 (3072 and 3073) are in view. 3076 is row 3, so its new drive value 5 is
            // not refreshed and it keeps its loaded text "100.0", while 3072 updates to "9".
            viewModel.StartIndex = 0;
            viewModel.EndIndex = 1;
            viewModel.IsUpdate = true;
            SetDriveValue(project, 3072, 9);
            SetDriveValue(project, 3076, 5);
            TestProject.WaitUntil(() => Row(viewModel, 3072).ShowValue == "9");
            Assert.Equal("100.0", Row(viewModel, 3076).ShowValue);

            // The search text keeps only 3073 and 3074, and OnCloseProject then empties the list.
            viewModel.SearchText = "同步";
            Assert.Equal(new uint[] { 3073, 3074 }, viewModel.EtherCatParams.Select(v => v.Address));

            viewModel.OnCloseProject();
            Assert.Empty(viewModel.EtherCatParams);
        }

        [Fact]
        public void AnEditedSettingIsWrittenAndReadBackAndADisplayTypeChangeIsOnlySaved()
        {
            var project = new TestProject();
            var viewModel = LoadPage(project);
            var watchdog = Row(viewModel, 3076);

            viewModel.EditRow = watchdog;
            watchdog.SettingValueText = "25.5";
            // "25.5" goes to the drive as 255, one decimal place scaled by 10, and reads back as
            // "25.5".
            viewModel.WriteVarSetting(watchdog.Parameter.ShowType);

            Assert.Equal(255, DriveValue(project, 3076));
            Assert.Equal("25.5", watchdog.ShowValue);
            // The page refuses to begin an edit of a not-linked row.
            Assert.Equal(ModifiedType.NotLink, Row(viewModel, 3077).Parameter.ModifiedType);

            var alias = Row(viewModel, 3072);
            viewModel.EditRow = alias;
            alias.SettingValueText = "12";
            alias.Parameter.ShowType = ShowType.Hex;
            // The row's show type is Hex, but Number is passed. Such a display-type change is only
            // saved: the drive keeps 0, and the row then shows "0x0000".
            viewModel.WriteVarSetting(ShowType.Number);

            Assert.Equal(0, DriveValue(project, 3072));
            Assert.Equal("0x0000", alias.ShowValue);

            // A data type change leaves the setting text of the last edit unwritten.
            viewModel.EditRow = watchdog;
            watchdog.SettingValueText = "99";
            // After the data type changes, the text "99" is not written, and the drive keeps 255.
            watchdog.Parameter.DataType = DataType.UInt32;
            viewModel.WriteVarSetting(watchdog.Parameter.ShowType);
            Assert.Equal(255, DriveValue(project, 3076));
        }

        [Fact]
        public void InMultiDownloadModeAnEditOnlyChecksTheRowUntilDownload()
        {
            var project = new TestProject();
            var viewModel = LoadPage(project);
            var cycle = Row(viewModel, 3074);
            viewModel.IsMultiDownload = true;

            viewModel.EditRow = cycle;
            cycle.IsChecked = true;
            cycle.SettingValueText = "2000";
            // In multi-download mode the edit only marks the row; the drive keeps 1000 until
            // DownloadChecked writes 2000 and unchecks the row.
            viewModel.WriteVarSetting(cycle.Parameter.ShowType);
            Assert.Equal(1000, DriveValue(project, 3074));

            Assert.True(viewModel.DownloadChecked());
            Assert.Equal(2000, DriveValue(project, 3074));
            Assert.False(cycle.IsChecked);
        }

        [Fact]
        public void UploadReadsTheListedParametersAndDownloadWritesAParameterFile()
        {
            var project = new TestProject();
            var viewModel = LoadPage(project);
            SetDriveValue(project, 3074, 2000);

            Assert.True(viewModel.Upload());
            Assert.Equal("2000", Row(viewModel, 3074).ShowValue);

            var file = Path.Combine(project.Directory, "ecat.dat");
            // The file stores the listed parameters while 3074 holds 2000, so Download later
            // restores 2000 over 500.
            project.Agent.VarManagerAgent.SaveVariableFile(file, project.Module.Guid, viewModel.EtherCatParams.Select(v => v.Parameter.Id).ToArray());
            SetDriveValue(project, 3074, 500);
            Assert.True(viewModel.Download(file));
            Assert.Equal(2000, DriveValue(project, 3074));

            var text = Path.Combine(project.Directory, "notes.json");
            // A file without parameters makes Download return false and set the failure message,
            // and the drive keeps 500.
            File.WriteAllText(text, "no parameters here");
            SetDriveValue(project, 3074, 500);
            Assert.False(viewModel.Download(text));
            Assert.Equal("下载失败！", viewModel.Message);
            Assert.Equal(500, DriveValue(project, 3074));
        }

        [Fact]
        public void CompareSourcesDifferOnlyInTheChangedParameterAndTheRowsAreExported()
        {
            var project = new TestProject();
            var viewModel = LoadPage(project);
            var file = Path.Combine(project.Directory, "ecat.json");
            project.Agent.VarManagerAgent.SaveVariableFile(file, project.Module.Guid, viewModel.EtherCatParams.Select(v => v.Parameter.Id).ToArray());
            // 3073 is set to 0 after the file was saved, so it alone differs from both the file
            // and its factory value; the uploaded row shows "FreeRun" in place of "DC".
            SetDriveValue(project, 3073, 0);

            // The progress window's upload that the compare asks for when a side is the current value.
            var progress = new ContainerExtension().Resolve<ProgressWindowViewModel>();
            Assert.True(progress.Upload(project.Module.Guid, viewModel.EtherCatParams.Select(v => v.Address).ToList()));
            Assert.Equal("FreeRun", Row(viewModel, 3073).ShowValueConvert(false));

            // What DoCompare reads: the rows' values, the factory values and the file's values.
            var factoryDiffers = viewModel.EtherCatParams.Where(v => v.ShowValueConvert(false) != v.Parameter.ConvertFactoryValue());
            Assert.Equal(new uint[] { 3073 }, factoryDiffers.Select(v => v.Address));
            var fileValues = project.Agent.VarManagerAgent.LoadViewVariableFile(file).Collection.Values
                .SelectMany(g => g.CollectionById.Values).ToDictionary(v => v.Address, v => v.ShowValueConvert());
            Assert.Equal(new uint[] { 3073 }, viewModel.EtherCatParams.Where(v => v.ShowValueConvert(false) != fileValues[v.Address]).Select(v => v.Address));

            var export = Path.Combine(project.Directory, "compare.xlsx");
            var rows = new List<ParameterCompareModel> { new ParameterCompareModel { Address = 3073, CompareValue1 = "FreeRun", CompareValue2 = "DC" } };
            ExcelHelper.ExportToCSV(export, rows);
            using var workbook = new XLWorkbook(export);
            var sheet = workbook.Worksheet(1);
            // ExportToCSV writes a workbook that ClosedXML opens, with property names in row 1.
            // The column is found by its header, so the assertion does not depend on column order,
            // and row 2 holds the first exported row.
            var column = sheet.Row(1).CellsUsed().Single(c => c.GetString() == "CompareValue2").Address.ColumnNumber;
            Assert.Equal("DC", sheet.Cell(2, column).GetString());
        }
    }
}
