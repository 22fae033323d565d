/*
 * Tests the trigger oscilloscope: the agent's channel lists and limits, and saving and loading a
 * trigger condition. It also covers arming and disarming the drive, and a capture taken when the
 * condition holds, read back and handed to listeners. Listener is registered with the static
 * trigger event agent for each test and records what arrives. Its Captured and Finished events let
 * a test block until the capture is ready and the read ends. Dispose stops the module and
 * unregisters the listener so it hears nothing from later tests.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Garrovel.ProjectInterface;
using Garrovel.TranslatorLibrary;
using Garrovel.TriggerOsc;
using Garrovel.TriggerOsc.Models;
using Garrovel.TriggerOsc.ViewModels;
using Garrovel.UILibrary;
using Prism.Events;
using Prism.Ioc;
using Xunit;

namespace Garrovel.Tests
{
    // The parameter panel's view model sets a WPF Cursor when it is made, so it can't be made here:
    // the tests make the calls it makes on the trigger agent and publish what it publishes.
    public class TriggerOscTests : IDisposable
    {
        private class Listener : ITriggerDataEvent
        {
            public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
            /// <summary>
            /// Set when a state change reports CONFIGED, which the tests take as the capture being
            /// ready to read.
            /// </summary>
            public readonly ManualResetEventSlim Captured = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
            /// <summary>
            /// Overwritten on each progress call, so it holds the last reported pair.
            /// </summary>
            public (double Progress, double Total) LastProgress;
            public TriggerData Data;
            public ReadDataModuleResult Result;

            public void OnStart(string moduleGuid) => Events.Enqueue("Start " + moduleGuid);
            public void OnStop(string moduleGuid) => Events.Enqueue("Stop " + moduleGuid);
            public void OnStateChanged(string moduleGuid, int state, string message) { if (state == (int)OscState.CONFIGED) Captured.Set(); }
            public void OnStartReadData(string moduleGuid) { }
            public void OnReadDataProgress(string moduleGuid, double progress, double total) => LastProgress = (progress, total);
            /// <summary>
            /// The result is stored before Finished is set, so a waiting test can read it.
            /// </summary>
            public void OnReadDataFinished(string moduleGuid, object result) { Result = (ReadDataModuleResult)result; Finished.Set(); }
            public void OnReadData(string moduleGuid, object triggerData) => Data = (TriggerData)triggerData;
        }

        private readonly TestProject _project = new TestProject();
        private readonly Listener _listener = new Listener();
        private readonly ContainerExtension _container = new ContainerExtension();

        public TriggerOscTests()
        {
            ProjectEventAgentContainer.TriggerDataEventAgent.Register(_listener);
        }

        public void Dispose()
        {
            // Stops the module, which the start test shows returns TriggerOsc_State to 0.
            _project.Agent.TriggerOscAgent.Stop(Guid);
            ProjectEventAgentContainer.TriggerDataEventAgent.UnRegister(_listener);
        }

        private string Guid => _project.Module.Guid;

        private IEventAggregator Events => (IEventAggregator)_container.Resolve(typeof(IEventAggregator));

        // The settings page's view model as the container makes it (RegisterTypes names the WPF
        // pages, so it isn't run here) and the page's OnLoadPage sets it up; its capture callbacks
        // go to the UI dispatcher, so it is taken off the trigger events.
        private TriggerSettingControlViewModel LoadSettings()
        {
            var viewModel = (TriggerSettingControlViewModel)_container.Resolve(typeof(TriggerSettingControlViewModel));
            ProjectEventAgentContainer.TriggerDataEventAgent.UnRegister(viewModel);
            viewModel.ModuleGuid = Guid;
            viewModel.OnInitialized();
            return viewModel;
        }

        // Channels 1 and 2 captured; relation 1 triggers when speed feedback (channel 1) exceeds 100.
        private TriggerInfo SpeedAbove100()
        {
            var channels = _project.Agent.TriggerOscAgent.GetTriggerChannel(Guid, UserType.NORMAL);
            // The first two channels are captured, with a quarter of the capture taken before the
            // trigger.
            var info = new TriggerInfo { SamplingCoeff = 1, PreTriggerPercentage = 25, ChannelCollection = channels.Take(2).ToList() };
            info.ConditionCollection.RelationType = 1;
            // Type 0 prints as > and Type 1 as <, as the loaded condition's text shows.
            info.ConditionCollection.ConditionA = new ConditionObject { Channel = channels[0], Type = 0, ThresholdValue = 100 };
            return info;
        }

        private void SetRegister(uint address, double value)
        {
            _project.Drive.SyncWriteVar(Guid, new ParamData { Address = address, Value = value });
        }

        [Fact]
        public void TheTreeListsTheChannelsOfTheUsersPrivilegeAndTheDriveSetsTheLimit()
        {
            var agent = _project.Agent.TriggerOscAgent;
            // The NORMAL user sees three items and ADVANCED sees one more. The channel count and
            // minimum interval come from the simulated drive.
            Assert.Equal(new[] { "1_Speed feedback", "2_Bus voltage", "3_Position feedback" },
                agent.GetOscInfo(Guid).GetOscItems(_project.Module.UserType).Select(i => i.Name));
            Assert.Equal(4, agent.GetOscInfo(Guid).GetOscItems(UserType.ADVANCED).Count);
            Assert.Equal(new[] { 1, 2, 3 }, agent.GetTriggerChannel(Guid, UserType.NORMAL).Select(c => c.Id));
            Assert.Equal(8, agent.GetMaxChannelCount(Guid));
            Assert.Equal(62.5, agent.GetTimeMinInterval(Guid));
        }

        [Fact]
        public void TheConditionIsSetOnTheCapturedChannelsAndIsSavedAndLoadedBack()
        {
            var agent = _project.Agent.TriggerOscAgent;
            // No condition channels are offered before the module has a TriggerInfo.
            Assert.Empty(agent.GetConditionChannel(Guid, UserType.NORMAL));
            var info = SpeedAbove100();
            info.ConditionCollection.ConditionB = new ConditionObject { Channel = info.ChannelCollection[1], Type = 1, ThresholdValue = 5 };
            // RelationType 2 joins A and B with &&, as the text below shows.
            info.ConditionCollection.RelationType = 2;
            _project.Module.TriggerInfo = info;
            Assert.Equal(new[] { 1, 2 }, agent.GetConditionChannel(Guid, UserType.NORMAL).Select(c => c.Id));

            var fileName = Path.Combine(_project.Agent.Project.GetTriggerDir(), Guid, "TriggerInfo.dat");
            // Returns null while the file does not exist yet.
            Assert.Null(agent.LoadTriggerInfoFile(fileName));
            agent.SaveTriggerInfo(fileName, Guid, info);
            var loaded = agent.LoadTriggerInfoFile(fileName);
            Assert.Equal((25.0, 1, 2), (loaded.PreTriggerPercentage, loaded.SamplingCoeff, loaded.ConditionCollection.RelationType));
            Assert.Equal(info.ChannelCollection, loaded.ChannelCollection);
            // Loading links condition B back to the captured channel object itself, not to a fresh
            // copy.
            Assert.Same(info.ChannelCollection[1], loaded.ConditionCollection.ConditionB.Channel);
            Assert.Equal("Speed feedback > 100 && Bus voltage < 5", loaded.ConditionCollection.ToString());

            // The panel publishes its validation; the settings page enables its start button by it.
            var settings = LoadSettings();
            Events.GetEvent<ParamTransferEvent>().Publish(new ParamTransferEvent { Data = true, TransferType = TransferType.ValidationTrigger });
            Assert.True(settings.IsValidation);
        }

        [Fact]
        public void StartArmsTheDriveAndShowsTheReadyStatusAndStopDisarmsIt()
        {
            var agent = _project.Agent.TriggerOscAgent;
            var settings = LoadSettings();
            // Start leaves this value, written just before it, in place on the drive.
            Assert.True(_project.Agent.VarManagerAgent.WriteVar(Guid, 1793, 12345, false));
            Assert.True(agent.Start(Guid, SpeedAbove100()));
            Assert.Equal(12345, _project.Drive.SyncReadVar(Guid, new ReadParamData { Address = 1793, Quantity = 2 }).Value);
            // Arming writes 1 to TriggerOsc_State and condition A's channel id, 1, to
            // TriggerOsc_ConditionAChannel.
            Assert.Equal(1, _project.ReadFunctionVariable(_project.Module, "TriggerOsc_State"));
            Assert.Equal(1, _project.ReadFunctionVariable(_project.Module, "TriggerOsc_ConditionAChannel"));
            var ready = Translator.Translate("TriggerOsc_ReadyForData");
            Events.GetEvent<MessageEvent>().Publish(new MessageEvent { Message = ready, Type = EventType.Notice, ModuleGuid = Guid, EventID = 1350 });
            // The page shows the message it receives as its status.
            Assert.Equal(ready, settings.Status);
            // The panel answers the page's auto-load request (re-arm after each read) with its state.
            Events.GetEvent<TriggerParamMessage>().Publish(new TriggerParamMessage { Type = EventType.Request, EventID = 1350, ModuleGuid = Guid, IsAuto = true });
            // The answer carries IsAuto true, and the page's IsAutoLoad follows it.
            Assert.True(settings.IsAutoLoad);

            Assert.True(agent.Stop(Guid));
            Assert.Equal(0, _project.ReadFunctionVariable(_project.Module, "TriggerOsc_State"));
            // The listener heard Start then Stop, in that order, and nothing else.
            Assert.Equal(new[] { "Start " + Guid, "Stop " + Guid }, _listener.Events);

            // Starting an offline module throws rather than returning false.
            _project.Module2.IsOnline = false;
            Assert.Throws<TriggerOscAgentException>(() => agent.Start(_project.Module2.Guid, SpeedAbove100()));
        }

        [Fact]
        public void TheCaptureTakenWhenTheConditionHoldsIsReadListedAndFailsWhenThereIsNone()
        {
            var agent = _project.Agent.TriggerOscAgent;
            var settings = LoadSettings();
            // This register value alone does not meet the condition, and 100 ms later nothing has
            // been captured.
            SetRegister(4097, 311);
            Assert.True(agent.Start(Guid, SpeedAbove100()));
            Thread.Sleep(100);
            Assert.False(_listener.Captured.IsSet);
            // This write makes the condition hold, and the capture must be ready within 10 s.
            SetRegister(4096, 500);
            Assert.True(_listener.Captured.Wait(10000));

            // ReadData returns before the read ends, so the test waits on Finished instead.
            agent.ReadData(Guid);
            Assert.True(_listener.Finished.Wait(10000));
            Assert.True(_listener.Result.State);
            // The last progress reported equals the total.
            Assert.Equal(_listener.LastProgress.Total, _listener.LastProgress.Progress);
            Events.GetEvent<ProgressBarEvent>().Publish(new ProgressBarEvent { Value = 100, MaxValue = 100, Type = EventType.Notice, ModuleGuid = Guid, EventID = 1350 });
            Assert.Equal(100, settings.ProgressValue);
            var data = _listener.Data;
            // The 64 values hold two channels interleaved, 32 samples each. Channel 1 sits at even
            // indexes, starting at 0 and ending with 500 at index 62. Channel 2 sits at odd
            // indexes, all 311.
            Assert.Equal((64, 0.0, 500.0), (data.Values.Length, data.Values[0], data.Values[62]));
            Assert.All(data.Values.Where((v, i) => i % 2 == 1), v => Assert.Equal(311, v));

            // What the capture list shows of it (its list view model names the WPF list control).
            Assert.InRange(data.TriggerTime, DateTime.Now.AddSeconds(-10), DateTime.Now);
            // TriggerTime falls within the last 10 s of local time, and the sampling frequency and
            // condition text come back with the data.
            Assert.Equal((16.0, "Speed feedback > 100"), (data.SamplingFrequency, data.ConditionCollection.ToString()));

            // Both are reset so that this read's outcome is not mistaken for the previous one's.
            _listener.Finished.Reset();
            _listener.Data = null;
            // Module2 was never armed, so its read finishes with State false and hands over no
            // data.
            agent.ReadData(_project.Module2.Guid);
            Assert.True(_listener.Finished.Wait(10000));
            Assert.False(_listener.Result.State);
            Assert.Null(_listener.Data);
        }
    }
}
