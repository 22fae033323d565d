/*
 * Drives the data recorder page's view models against a TestProject's drives and continuous-data
 * directory. PageViewModel overrides the two methods that would reach WPF and keeps what they are
 * given. ParamSettingViewModel's commands choose channels and write or read the recorder settings
 * per axis. FileIndexViewModel's commands list index.dat, and its rows remove or open the recorded
 * files. The tests build files and index entries with FileIndexHelper and compare the results
 * field by field.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garrovel.DataRecorder;
using Garrovel.ProjectData;
using Xunit;

namespace Garrovel.Tests
{
    public class DataRecorderTests
    {
        // The page's view model; what it hands to the page control and the chart (WPF) is kept.
        private class PageViewModel : DataRecorderViewModel
        {
            /// <summary>
            /// -1 means no page has been switched to yet; OpenWaveDataCommand is expected to set it
            /// to 2.
            /// </summary>
            public int ShownPage = -1;
            /// <summary>
            /// The chart data may be loaded asynchronously, so the test waits on this task.
            /// SetResult throws on a second call, so a second load in one test would fail.
            /// </summary>
            public readonly TaskCompletionSource<object> ChartData = new TaskCompletionSource<object>();

            internal override void SwitchPageView(int page) => ShownPage = page;
            internal override void LoadBlackBoxData(object continuousData) => ChartData.SetResult(continuousData);
        }

        private readonly TestProject _project = new TestProject();
        private readonly PageViewModel _page = new PageViewModel();

        public DataRecorderTests()
        {
            // ModuleGuid is assigned before OnInitialized, so it is in place when initialization
            // runs.
            _page.ModuleGuid = _project.Module.Guid;
            _page.OnInitialized();
        }

        private string DataDir => _project.Agent.Project.GetContinuousDataDir();

        private ParamSettingViewModel Settings => _page.ParamSettingViewModel;

        /// <summary>
        /// AllChannelItems holds one group per axis ("Axis 1", "Axis 2"). The items are cast
        /// because the collection is typed by a base class.
        /// </summary>
        private ModuleGroupItem Source(int module) => (ModuleGroupItem)Settings.AllChannelItems[module];

        private ModuleGroupItem Selected(int module) => (ModuleGroupItem)Settings.SelectedChannelItems[module];

        /// <summary>
        /// Single throws when the group has no channel with that id or has more than one, so a
        /// wrong id fails the test here.
        /// </summary>
        private void Add(int module, int channelId)
        {
            Settings.SourceSelectedChannelItem = Source(module).Items.OfType<LeafChannelItem>().Single(c => c.ChannelId == channelId);
            Settings.Command.Execute("Add");
        }

        /// <summary>
        /// Writes straight to the simulated drive at the function variable's address, bypassing the
        /// view model, so the Read command has drive-side values to show.
        /// </summary>
        private void SetOnDrive(Module module, string id, double value)
        {
            var address = module.FunctionVariableManager.GetFunctionVariableById(id).Address;
            _project.Drive.SyncWriteVar(module.Guid, new ParamData { Address = address, Value = value });
        }

        private static ContinuousData Data(int channelId, params double[] values)
        {
            return new ContinuousData { ElectronicTag = "GV-S100", ChannelIds = [channelId], SamplingInterval = 2, Values = values };
        }

        /// <summary>
        /// IsType requires exactly ContinuousData, and the tag, interval, channel ids and sample
        /// values are compared separately.
        /// </summary>
        private static void AssertEqual(ContinuousData expected, object actual)
        {
            var data = Assert.IsType<ContinuousData>(actual);
            Assert.Equal((expected.ElectronicTag, expected.SamplingInterval), (data.ElectronicTag, data.SamplingInterval));
            Assert.Equal(expected.ChannelIds, data.ChannelIds);
            Assert.Equal(expected.Values, data.Values);
        }

        private void WriteIndex(params FileIndexItem[] items)
        {
            // index.dat in the project's continuous-data directory is the file that the Refresh
            // command reads.
            FileIndexHelper.SaveFileIndexFile(Path.Combine(DataDir, "index.dat"), new FileIndexInfo { Items = items.ToList() });
        }

        [Fact]
        public void ChooseChannelsAddsCopiesUnderTheModuleAndRemovesAndClears()
        {
            // Source groups leave out channels whose names start with "4_". An added leaf is a
            // copy whose Parent is the matching selected group. Add is disabled right after an
            // add.
            Assert.Equal(new[] { "Axis 1", "Axis 2" }, Settings.AllChannelItems.Select(i => i.Name));
            var names = Source(0).Items.Select(i => i.Name).ToList();
            Assert.Contains("1_Speed feedback", names);
            Assert.DoesNotContain(names, n => n.StartsWith("4_"));

            Add(0, 1);
            Add(1, 2);
            Assert.False(Settings.Command.CanExecute("Add"));
            var leaf = Assert.Single(Selected(0).Items);
            Assert.Equal((1, "1_Speed feedback", Selected(0)), (((LeafChannelItem)leaf).ChannelId, leaf.Name, leaf.Parent));

            // The group is filled with placeholder leaves up to 16. Neither the Add command nor
            // AddSelectItemCommand then adds a seventeenth, so 16 is the limit per axis.
            for (var id = 100; Selected(0).Items.Count < 16; id++)
            {
                Selected(0).Items.Add(new LeafChannelItem { ChannelId = id, Parent = Selected(0) });
            }
            var channel2 = Source(0).Items.OfType<LeafChannelItem>().Single(c => c.ChannelId == 2);
            Settings.SourceSelectedChannelItem = channel2;
            Assert.False(Settings.Command.CanExecute("Add"));
            Settings.AddSelectItemCommand.Execute(channel2);
            Assert.Equal(16, Selected(0).Items.Count);

            // Removing the only leaf of axis 2 also drops its group. Removing the axis 1 group
            // drops it together with its leaves.
            Settings.DestSelectedChannelItem = Selected(1).Items[0];
            Settings.Command.Execute("Remove");
            Assert.Single(Settings.SelectedChannelItems);
            Settings.DestSelectedChannelItem = Selected(0);
            Settings.Command.Execute("Remove");
            Assert.Empty(Settings.SelectedChannelItems);

            Add(0, 3);
            Settings.SamplingInterval = 9;
            Settings.SamplingCount = 100;
            // Clear empties the selection and resets the interval to 2 and the count to 60000,
            // undoing the 9 and 100 set just before.
            Settings.Command.Execute("Clear");
            Assert.Equal((2, 60000), (Settings.SamplingInterval, Settings.SamplingCount));
            Assert.Empty(Settings.SelectedChannelItems);
        }

        [Fact]
        public void WriteSendsTheSettingsToTheDrivesAndReadShowsTheDrivesSettings()
        {
            Settings.SamplingInterval = 4;
            Settings.SamplingCount = 1000;
            Add(0, 2);
            Add(0, 3);
            // Write sends axis 1 its channels 2 and 3 and fills the third slot with 0. Axis 2 gets
            // the shared sampling count of 1000, but its Channel1 stays 0 because none of its
            // channels was chosen.
            Settings.Command.Execute("Write");

            var module = _project.Module;
            Assert.Equal(4, _project.ReadFunctionVariable(module, "BlackBoxAgent_SamplingInterval"));
            Assert.Equal(1000, _project.ReadFunctionVariable(module, "BlackBoxAgent_SamplingCount"));
            Assert.Equal(new double[] { 2, 3, 0 }, new[] { 1, 2, 3 }.Select(i => _project.ReadFunctionVariable(module, "BlackBoxAgent_Channel" + i)));
            Assert.Equal(1000, _project.ReadFunctionVariable(_project.Module2, "BlackBoxAgent_SamplingCount"));
            Assert.Equal(0, _project.ReadFunctionVariable(_project.Module2, "BlackBoxAgent_Channel1"));

            SetOnDrive(module, "BlackBoxAgent_SamplingInterval", 7);
            SetOnDrive(module, "BlackBoxAgent_SamplingCount", 500);
            SetOnDrive(module, "BlackBoxAgent_Channel1", 5);
            SetOnDrive(module, "BlackBoxAgent_Channel2", 0);
            SetOnDrive(_project.Module2, "BlackBoxAgent_Channel1", 1);
            // Read rebuilds the selection from the drives. Channel2 = 0 on axis 1 leaves only
            // channel 5. Axis 2's Channel1 = 1 gives a group with channel 1, whose leaf's Parent
            // is the group itself.
            Settings.Command.Execute("Read");

            Assert.Equal((7, 500), (Settings.SamplingInterval, Settings.SamplingCount));
            Assert.Equal(new[] { "Axis 1", "Axis 2" }, Settings.SelectedChannelItems.Select(i => i.Name));
            Assert.Equal(new[] { 5 }, Selected(0).Items.Cast<LeafChannelItem>().Select(c => c.ChannelId));
            Assert.Equal(new[] { 1 }, Selected(1).Items.Cast<LeafChannelItem>().Select(c => c.ChannelId));
            Assert.Same(Selected(1), Selected(1).Items[0].Parent);
        }

        [Fact]
        public void RefreshListsTheIndexEntriesInOrderAndAMissingIndexNone()
        {
            var time = new DateTime(2026, 1, 2, 3, 4, 5);
            WriteIndex(new FileIndexItem { Id = 7, Time = time, SamplingCount = 100, SamplingInterval = 2, FilePath = "a.dat" },
                new FileIndexItem { Id = 3, Time = time.AddHours(1), SamplingCount = 50, SamplingInterval = 4, FilePath = "b.dat" });
            var files = _page.FileIndexViewModel;
            files.Command.Execute("Refresh");

            // Rows keep the file's order, so Id 7 comes before Id 3. Index is the 1-based row
            // number, and FileIndex is the entry's Id.
            Assert.Equal(new[] { (1, 7, time, 100, 2, "a.dat"), (2, 3, time.AddHours(1), 50, 4, "b.dat") },
                files.DataInfoViewModels.Select(r => (r.Index, r.FileIndex, r.SamplingTime, r.SamplingCount, r.SamplingInterval, r.FileName)));

            // A missing index.dat gives an empty list rather than an error.
            File.Delete(Path.Combine(DataDir, "index.dat"));
            files.Command.Execute("Refresh");
            Assert.Empty(files.DataInfoViewModels);
        }

        [Fact]
        public void OpenSaveAndRemoveARecordedFile()
        {
            var first = Data(1, 1, 2, 3);
            var second = Data(2, -4.5, 6);
            FileIndexHelper.CreateContinuousDataFile(Path.Combine(DataDir, "first.dat"), first);
            FileIndexHelper.CreateContinuousDataFile(Path.Combine(DataDir, "second.dat"), second);
            WriteIndex(new FileIndexItem { Id = 1, Time = DateTime.Now, SamplingCount = 3, SamplingInterval = 2, FilePath = "first.dat" },
                new FileIndexItem { Id = 2, Time = DateTime.Now, SamplingCount = 2, SamplingInterval = 2, FilePath = "second.dat" });
            var files = _page.FileIndexViewModel;
            files.Command.Execute("Refresh");

            // Save: the dialog's file gets a copy of the loaded data (SaveWaveData after ShowDialog).
            var copy = Path.Combine(DataDir, "copy.dat");
            // Follows the Save path without its dialog: the loaded data is written to a new file
            // and loaded back unchanged.
            FileIndexHelper.CreateContinuousDataFile(copy, FileIndexHelper.LoadDataFile(Path.Combine(DataDir, "first.dat")));
            AssertEqual(first, FileIndexHelper.LoadDataFile(copy));

            // Removing the first row deletes it from both the list and index.dat, so the file with
            // Id 2 is left and is now row 0.
            files.DataInfoViewModels[0].RemoveCommand.Execute(null);
            Assert.Equal(2, Assert.Single(files.DataInfoViewModels).FileIndex);
            Assert.Equal(2, Assert.Single(FileIndexHelper.LoadFileIndexFile(Path.Combine(DataDir, "index.dat")).Items).Id);

            // Opening switches to page 2 and hands the loaded second file to the chart. The test
            // allows up to 10 s because the hand-over can come later.
            files.DataInfoViewModels[0].OpenWaveDataCommand.Execute(null);
            Assert.Equal(2, _page.ShownPage);
            Assert.True(_page.ChartData.Task.Wait(10000));
            AssertEqual(second, _page.ChartData.Task.Result);
        }
    }
}
