/*
 * Runs the black-box recorder agent against the simulated drive of a TestProject. xUnit builds a
 * new instance for each test, so every test gets its own project and listener. The constructor
 * hooks the listener to ProjectEventAgentContainer.BlackBoxEventAgent and writes the recorder
 * settings. The tests then call StartData, StopData, ReadData and the file-index calls, and check
 * the events, progress and results the listener collects.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Xunit;

namespace Garrovel.Tests
{
    public class BlackBoxAgentTests
    {
        /// <summary>
        /// Collects the callbacks the agent raises. Only the start and stop calls add entries to
        /// Events. Both kinds of read report into the same Progress queue, and either finished
        /// callback stores Result and sets Finished, so a test blocks on Finished and then inspects
        /// Result.
        /// </summary>
        private class Listener : IBlackBoxEvent
        {
            /// <summary>
            /// These are concurrent queues because the tests wait for read results on Finished, so
            /// the callbacks can arrive on a thread other than the test's.
            /// </summary>
            public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
            public readonly ConcurrentQueue<(int Current, int Total)> Progress = new ConcurrentQueue<(int, int)>();
            /// <summary>
            /// Result is assigned before Finished.Set in both finished callbacks, so a test that
            /// returns from Finished.Wait reads the stored result.
            /// </summary>
            public ReadDataModuleResult Result;
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();

            public void OnStartData(string moduleGuid, int fileIndex) => Events.Enqueue($"StartData {moduleGuid} {fileIndex}");
            public void OnStopData(string moduleGuid, int fileIndex) => Events.Enqueue($"StopData {moduleGuid} {fileIndex}");
            public void OnStartReadData(string moduleGuid, int fileIndex) { }
            public void OnReadDataProgress(string moduleGuid, int fileIndex, int current, int total) => Progress.Enqueue((current, total));
            public void OnReadDataFinished(string moduleGuid, int fileIndex, ReadDataModuleResult result) { Result = result; Finished.Set(); }
            public void OnStartFileIndex(string moduleGuid) { }
            public void OnStopFileIndex(string moduleGuid) => Events.Enqueue($"StopFileIndex {moduleGuid}");
            public void OnStartReadFileIndex(string moduleGuid) { }
            public void OnReadFileIndexProgress(string moduleGuid, int current, int total) => Progress.Enqueue((current, total));
            public void OnReadFileIndexFinished(string moduleGuid, ReadDataModuleResult result) { Result = result; Finished.Set(); }
        }

        private readonly TestProject _project = new TestProject();
        private readonly Listener _listener = new Listener();

        public BlackBoxAgentTests()
        {
            // The listener is registered before any agent call, so the StartData and StopData
            // notifications of the first test are captured.
            ProjectEventAgentContainer.BlackBoxEventAgent.Register(_listener);
            // The recorder samples channels 1 and 2 (registers 4096, 4097) 32 times, every 5 ms.
            SetRecorder("BlackBoxAgent_SamplingInterval", 5);
            SetRecorder("BlackBoxAgent_SamplingCount", 32);
            SetRecorder("BlackBoxAgent_Channel1", 1);
            SetRecorder("BlackBoxAgent_Channel2", 2);
            // Registers 4096 and 4097 are the two sampled channels, so every recorded sample pair
            // should be (7, -3).
            _project.Drive.SyncWriteVar(_project.Module.Guid, new ParamData { Address = 4096, Value = 7 });
            _project.Drive.SyncWriteVar(_project.Module.Guid, new ParamData { Address = 4097, Value = -3 });
        }

        private void SetRecorder(string id, double value)
        {
            Assert.True(_project.Agent.VarManagerAgent.WriteFunctionVar(_project.Module.Guid, id, value, false));
        }

        /// <summary>
        /// Starts recording file index 1 and polls BlackBoxAgent_DataState until it reads 2, the
        /// state the read tests wait for before reading. With the constructor's settings, 32
        /// samples every 5 ms take about 160 ms.
        /// </summary>
        private void Record()
        {
            Assert.True(_project.Agent.BlackBoxAgent.StartData(_project.Module.Guid, 1));
            TestProject.WaitUntil(() => _project.ReadFunctionVariable(_project.Module, "BlackBoxAgent_DataState") == 2);
        }

        /// <summary>
        /// The trigger variable follows StartData (1) and StopData (0), and the listener holds
        /// exactly these two events in that order.
        /// </summary>
        [Fact]
        public void StartAndStopRecordingWriteTheTriggerAndReportTheModule()
        {
            var agent = _project.Agent.BlackBoxAgent;
            var guid = _project.Module.Guid;
            Assert.True(agent.StartData(guid, 1));
            Assert.Equal(1, _project.ReadFunctionVariable(_project.Module, "BlackBoxAgent_DataTrigger"));
            Assert.True(agent.StopData(guid, 1));
            Assert.Equal(0, _project.ReadFunctionVariable(_project.Module, "BlackBoxAgent_DataTrigger"));
            Assert.Equal(new[] { $"StartData {guid} 1", $"StopData {guid} 1" }, _listener.Events);

            // An offline module and an unknown guid both make StartData return false, and the
            // offline module's trigger stays 0.
            _project.Module2.IsOnline = false;
            Assert.False(agent.StartData(_project.Module2.Guid, 1));
            Assert.False(agent.StartData("unknown", 1));
            Assert.Equal(0, _project.ReadFunctionVariable(_project.Module2, "BlackBoxAgent_DataTrigger"));
        }

        [Fact]
        public void ReadDataDeliversTheRecordedValues()
        {
            Record();
            Assert.True(_project.Agent.BlackBoxAgent.ReadData(_project.Module.Guid, 1));
            Assert.True(_listener.Finished.Wait(10000));

            Assert.True(_listener.Result.State);
            // Values hold the two channels interleaved per sample, so the first 64 values are 7,
            // -3 repeated 32 times. Progress for this recording arrives as (1,4), (2,4), (3,4),
            // (4,4).
            Assert.Equal(Enumerable.Repeat(new double[] { 7, -3 }, 32).SelectMany(v => v), _listener.Result.Values.Take(64));
            Assert.Equal(Enumerable.Range(1, 4).Select(i => (i, 4)), _listener.Progress);
        }

        [Fact]
        public void ReadDataOfAnUnfinishedRecordingEndsWithAFailedResult()
        {
            // At 200 ms per sample, 32 samples take about 6.4 s, so the recording is still running
            // when ReadData is called. The read then ends with State false and null Values, and
            // StopData still succeeds afterwards.
            SetRecorder("BlackBoxAgent_SamplingInterval", 200);
            Assert.True(_project.Agent.BlackBoxAgent.StartData(_project.Module.Guid, 1));
            Assert.True(_project.Agent.BlackBoxAgent.ReadData(_project.Module.Guid, 1));
            Assert.True(_listener.Finished.Wait(10000));

            Assert.False(_listener.Result.State);
            Assert.Null(_listener.Result.Values);
            Assert.True(_project.Agent.BlackBoxAgent.StopData(_project.Module.Guid, 1));
        }

        [Fact]
        public void ReadFileIndexDeliversTheDrivesIndex()
        {
            Record();
            var agent = _project.Agent.BlackBoxAgent;
            Assert.True(agent.StartFileIndex(_project.Module.Guid));
            Assert.True(agent.ReadFileIndex(_project.Module.Guid));
            Assert.True(_listener.Finished.Wait(10000));

            Assert.True(_listener.Result.State);
            // Of the first five index values, 1, 32 and 5 equal the file index passed to StartData
            // and the sampling count and interval set in the constructor.
            Assert.Equal(new double[] { 1, 32, 2, 5, 0 }, _listener.Result.Values.Take(5));
            Assert.True(agent.StopFileIndex(_project.Module.Guid));
            Assert.Contains($"StopFileIndex {_project.Module.Guid}", _listener.Events);
        }
    }
}
