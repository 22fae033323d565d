/*
 * Checks how a command source's keyboard settings interact with the simulated drive. A key put
 * under edit with StartEdit keeps its typed value through Refresh. The value reaches the drive
 * only when FinishedEdit names that key, and afterwards Refresh shows the drive's value again.
 * When the write does not land, as with the module offline, the property falls back to the drive's
 * value.
 */
using Garrovel.FunctionChart.ViewModel;
using Xunit;

namespace Garrovel.Tests
{
    public class FunctionChartTests
    {
        [Fact]
        public void AKeyboardSettingIsKeptWhileEditedAndWrittenToTheDriveWhenFinished()
        {
            var project = new TestProject();
            var source = new CmdSourceViewModel { ModuleGuid = project.Module.Guid };
            var keyboard = source.CmdKeyboardViewModel;

            keyboard.StartEdit("RunLedUpperDisplay");
            keyboard.RunLedUpperDisplay = 7;
            keyboard.Refresh();
            Assert.Equal(7, keyboard.RunLedUpperDisplay);
            Assert.Equal(0, project.ReadFunctionVariable(project.Module, "FunctionDiagram_RunLedUpperDisplay"));

            keyboard.FinishedEdit("RunLedUpperDisplay");
            // A key that is not under edit is passed here, and the asserts that follow still hold.
            keyboard.FinishedEdit("NoSuchKey");
            Assert.Equal(7, project.ReadFunctionVariable(project.Module, "FunctionDiagram_RunLedUpperDisplay"));
            // Once the edit is finished, Refresh replaces the typed 3 with the drive's 7.
            keyboard.RunLedUpperDisplay = 3;
            keyboard.Refresh();
            Assert.Equal(7, keyboard.RunLedUpperDisplay);
        }

        [Fact]
        public void AKeyboardSettingTheDriveDidNotTakeShowsTheDrivesValueAgain()
        {
            var project = new TestProject();
            var keyboard = new CmdSourceViewModel { ModuleGuid = project.Module.Guid }.CmdKeyboardViewModel;
            project.Module.IsOnline = false;

            keyboard.StartEdit("OutputDisplayFilterCoeff");
            keyboard.OutputDisplayFilterCoeff = 5;
            keyboard.FinishedEdit("OutputDisplayFilterCoeff");

            Assert.Equal(0, keyboard.OutputDisplayFilterCoeff);
        }
    }
}
