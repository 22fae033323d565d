/*
 * Runs the motor parameter page's view model against a simulated drive, making the calls the page
 * and its dialogs make. LoadPage fills MotorParams from the drive, and WriteVarSetting writes the
 * edited row's text. SetMotorEncoderStatus asks for an encoder read or write, and WaitForEncoder
 * polls the MotorEncoderStatus function variable until it reports Success. DriveValue and
 * SetDriveValue go straight to the drive rather than through the variable manager, so an assert
 * sees what the drive holds, not the view model's copy.
 */
using System.Linq;
using System.Threading;
using Garrovel.ConfigData;
using Garrovel.MotorParam.ViewModels;
using Garrovel.ProjectData;
using Xunit;

namespace Garrovel.Tests
{
    public class MotorParamTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test opens its own copy
        /// of the sample project.
        /// </summary>
        private readonly TestProject _project = new TestProject();

        private string Guid => _project.Module.Guid;

        // The page's OnLoadPage: the XAML creates the view model, the page sets the module and loads.
        private MotorParamControlViewModel LoadPage()
        {
            var viewModel = new MotorParamControlViewModel { ModuleGuid = Guid };
            viewModel.LoadPage();
            return viewModel;
        }

        /// <summary>
        /// Single throws when no row, or more than one, carries the parameter id, so a missing row
        /// fails the test at once.
        /// </summary>
        private Variable Row(MotorParamControlViewModel viewModel, string parameterId)
        {
            return viewModel.MotorParams.Single(v => v.Parameter.ParameterId == parameterId);
        }

        private double DriveValue(Variable variable)
        {
            return _project.Drive.SyncReadVar(Guid, new ReadParamData { Address = variable.Address, Quantity = 1 }).Value;
        }

        private void SetDriveValue(Variable variable, double value)
        {
            _project.Drive.SyncWriteVar(Guid, new ParamData { Address = variable.Address, Value = value });
        }

        // The ProgressWindow's wait: polls MotorEncoderStatus every 100 ms for at most 5 s.
        private bool WaitForEncoder()
        {
            var agent = _project.Agent.VarManagerAgent;
            var encodeFunc = agent.GetFunctionVariable(Guid, "MotorEncoderStatus");
            // With 5000 ms in steps of 100 ms, the loop reads the status at most 50 times.
            // encodeFunc is fetched once, so the loop ends early only if the read updates that
            // same object's Value.
            for (var timer = 5000; encodeFunc.Value != EncoderRwStatus.Success && timer > 0; timer -= 100)
            {
                _ = agent.ReadFunctionVar(Guid, "MotorEncoderStatus", false);
                Thread.Sleep(100);
            }
            // Checked again after the loop, so a status reached on the last read still counts as
            // success.
            return encodeFunc.Value == EncoderRwStatus.Success;
        }

        [Fact]
        public void LoadPageListsTheMotorGroupWithTheDrivesValues()
        {
            var speed = _project.Agent.VarManagerAgent.GetVarManager(Guid).GetVariableByParameterId("P00-04");
            // Set on the drive before the page loads, so the 2500 seen below can only have come
            // from LoadPage reading the drive.
            SetDriveValue(speed, 2500);

            var viewModel = LoadPage();

            Assert.Equal(7, viewModel.MotorParams.Count);
            Assert.All(viewModel.MotorParams, v => Assert.Equal("Motor", v.Parameter.ParameterGroupId));
            Assert.Equal(2500, speed.Value);
            Assert.Equal("2500", speed.SettingValueText);
            // P00-00 is displayed in hex, as four digits after a 0x prefix.
            Assert.Equal("0x1001", Row(viewModel, "P00-00").ShowValue);
        }

        [Fact]
        public void AnEditedWritableRowIsWrittenAndReadOnlyRowsAreMarkedRO()
        {
            var viewModel = LoadPage();
            var speed = Row(viewModel, "P00-04");

            viewModel.EditRow = speed;
            speed.SettingValueText = "2000";
            viewModel.WriteVarSetting(ShowType.Number);
            Assert.Equal(2000, DriveValue(speed));
            Assert.Equal("2000", speed.ShowValue);

            // Text that does not parse as a number is not written, so the drive keeps the 2000
            // from the first write.
            speed.SettingValueText = "fast";
            viewModel.WriteVarSetting(ShowType.Number);
            Assert.Equal(2000, DriveValue(speed));

            // BeginningEdit cancels the edit of these rows.
            Assert.Equal(ModifiedType.RO, Row(viewModel, "P00-00").Parameter.ModifiedType);
            Assert.Equal(ModifiedType.RO, Row(viewModel, "P00-01").Parameter.ModifiedType);
        }

        [Fact]
        public void AChangedDisplayTypeIsKeptWithoutWritingTheValue()
        {
            var viewModel = LoadPage();
            var speed = Row(viewModel, "P00-04");
            viewModel.EditRow = speed;
            speed.SettingValueText = "1000";
            // The row's display type now differs from the one the write is given. The drive keeps
            // its 3000, and the row shows it in hex: 3000 is 0x0BB8.
            speed.Parameter.ShowType = ShowType.Hex;

            viewModel.WriteVarSetting(ShowType.Number);

            Assert.Equal(3000, DriveValue(speed));
            Assert.Equal("0x0BB8", speed.ShowValue);
        }

        [Fact]
        public void UploadReadsEveryMotorParameterOnceTheEncoderSucceeds()
        {
            var viewModel = LoadPage();
            var speed = Row(viewModel, "P00-04");
            var power = Row(viewModel, "P00-02");
            SetDriveValue(speed, 1500);
            SetDriveValue(power, 40);

            // The read request only starts the encoder. WaitForEncoder must see Success before
            // each row is read back through the variable manager.
            viewModel.SetMotorEncoderStatus(MotorEncoderStatus.Read);
            Assert.True(WaitForEncoder());
            Assert.All(viewModel.MotorParams, v => Assert.True(_project.Agent.VarManagerAgent.ReadVar(Guid, v.Address, false)));

            Assert.Equal(1500, speed.Value);
            // The drive's 40 shows as 0.40, so this row is displayed with two decimal places at a
            // scale of 100.
            Assert.Equal("0.40", power.ShowValue);
        }

        [Fact]
        public void UploadFindsNoEncoderSuccessWithinFiveSecondsWhenTheEncoderFails()
        {
            var viewModel = LoadPage();
            // With EncoderFails set, the status never becomes Success, so the wait runs its full 5
            // s.
            _project.Drive.EncoderFails = true;

            viewModel.SetMotorEncoderStatus(MotorEncoderStatus.Read);

            Assert.False(WaitForEncoder());
            // The status register still holds the Read request value that the page wrote.
            Assert.Equal((double)MotorEncoderStatus.Read, _project.ReadFunctionVariable(_project.Module, "MotorEncoderStatus"));
        }

        [Fact]
        public void DownloadWritesTheCheckedSettingsAndRequestsTheEncoderWrite()
        {
            var viewModel = LoadPage();
            var speed = Row(viewModel, "P00-04");
            var torque = Row(viewModel, "P00-05");
            // Only checked rows are written, as the download does. SettingValue is set directly,
            // which skips the text parse.
            speed.IsChecked = torque.IsChecked = true;
            speed.SettingValue = 2200;
            torque.SettingValue = 300;

            foreach (var variable in viewModel.MotorParams.Where(v => v.IsChecked))
            {
                Assert.True(_project.Agent.VarManagerAgent.WriteVar(Guid, variable.Address, variable.SettingValue, true));
            }
            // The encoder write is requested after the values are on the drive, and they must
            // still be there once it reports Success.
            viewModel.SetMotorEncoderStatus(MotorEncoderStatus.Write);

            Assert.True(WaitForEncoder());
            Assert.Equal(2200, DriveValue(speed));
            Assert.Equal(300, DriveValue(torque));
        }
    }
}
