/*
 * Drives a one-shot capture on a module's drive. Start writes the trigger settings into function
 * variables and arms the drive, and a pool task then polls the drive's state about every 100 ms
 * until the capture is held. ReadData fetches that capture frame by frame on another pool task and
 * decodes it into samples. The per-module Capture in _captures links these calls: it carries the
 * settings and trigger time from Start to ReadData, and the flags that Stop and
 * CancelReadTriggerData set to end the polling or the read. Start, Stop and the interval and
 * channel-count reads throw TriggerOscAgentException for a missing or offline module.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Garrovel.ProjectInterface;
using Garrovel.TranslatorLibrary;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// The trigger oscilloscope: answers from the device description of the module's drive model,
    /// arms the drive through its TriggerOsc_* function variables, waits for the capture and reads
    /// it frame by frame, telling ProjectEventAgentContainer.TriggerDataEventAgent.
    /// </summary>
    public class TriggerOscAgent : ITriggerAgent
    {
        /// <summary>
        /// State of one capture, shared between the calling thread and the pool tasks. Its flags
        /// are volatile so that a flag set by Stop or CancelReadTriggerData is seen by the running
        /// loop.
        /// </summary>
        private class Capture
        {
            /// <summary>
            /// The settings Start was given; ReadData takes the channel order, conditions and
            /// sampling coefficient from them.
            /// </summary>
            public TriggerInfo TriggerInfo;
            public volatile bool Armed;
            public volatile bool CancelRead;
            /// <summary>
            /// The local time at which the polling task noticed the held capture, so it can lag the
            /// drive's trigger by a polling interval plus a read.
            /// </summary>
            public DateTime TriggerTime;
        }

        /// <summary>
        /// The JSON shape of a saved settings file, which ties the settings to the module they were
        /// made for.
        /// </summary>
        private class TriggerInfoFile
        {
            public string ModuleGuid { get; set; }
            public TriggerInfo TriggerInfo { get; set; }
        }

        private readonly IModuleAgent _moduleAgent;
        private readonly IDeviceInfoAgent _deviceInfoAgent;
        private readonly IDriveAgent _driveAgent;
        /// <summary>
        /// One capture per module guid; a new Start replaces the entry and disarms the capture it
        /// replaces.
        /// </summary>
        private readonly ConcurrentDictionary<string, Capture> _captures = new ConcurrentDictionary<string, Capture>();

        public TriggerOscAgent(IModuleAgent moduleAgent, IDeviceInfoAgent deviceInfoAgent, IDriveAgent driveAgent)
        {
            _moduleAgent = moduleAgent;
            _deviceInfoAgent = deviceInfoAgent;
            _driveAgent = driveAgent;
        }

        /// <summary>
        /// Null for an unknown module or drive model.
        /// </summary>
        public OscInfo GetOscInfo(string moduleGuid)
        {
            var deviceInfo = _deviceInfoAgent.GetDeviceInfo(_moduleAgent.GetModule(moduleGuid)?.ElectronicTag);
            return deviceInfo == null ? null : new OscInfo { OscChannels = deviceInfo.OscChannels };
        }

        /// <summary>
        /// The channels the user may capture: trigger-visible and within his privilege.
        /// </summary>
        public OscChannel[] GetTriggerChannel(string moduleGuid, UserType userType)
        {
            // Null when GetOscInfo is null; otherwise the array may be empty.
            return GetOscInfo(moduleGuid)?.OscChannels.Where(c => c.TriggerVisible && UtilHelper.HasPrivilege(userType, c.PrivilegeType)).ToArray();
        }

        /// <summary>
        /// A condition is set on a captured channel: those of the module's TriggerInfo the user may
        /// capture.
        /// </summary>
        public OscChannel[] GetConditionChannel(string moduleGuid, UserType userType)
        {
            // Ids of the channels in the module's saved TriggerInfo. With none saved, the list is
            // empty, and so is the result unless the trigger channels are null, which gives null.
            var ids = _moduleAgent.GetModule(moduleGuid)?.TriggerInfo?.ChannelCollection?.Select(c => c.Id).ToList() ?? new List<int>();
            return GetTriggerChannel(moduleGuid, userType)?.Where(c => ids.Contains(c.Id)).ToArray();
        }

        public RelationTypeInfo[] GetRelationTypes()
        {
            // Four relation types, 0 to 3, each named by translating TriggerOsc_Relation plus its
            // number; for example, type 2 uses TriggerOsc_Relation2.
            return Enumerable.Range(0, 4).Select(i => new RelationTypeInfo { Type = i, Name = Translator.Translate("TriggerOsc_Relation" + i) }).ToArray();
        }

        public IEnumerable<ConditionTypeInfo> GetConditionTypes()
        {
            // Each condition type's value is its index in ConditionTypeInfo.Names.
            return ConditionTypeInfo.Names.Select((name, i) => new ConditionTypeInfo { Value = i, Name = name }).ToArray();
        }

        /// <summary>
        /// The drive's shortest sampling interval in µs, or -1 when it can't be read.
        /// </summary>
        public double GetTimeMinInterval(string moduleGuid)
        {
            var value = Read(GetOnlineModule(moduleGuid), "TriggerOsc_MinInterval");
            return double.IsNaN(value) ? -1 : value;
        }

        /// <summary>
        /// The most channels the drive captures, or 0 when it can't be read.
        /// </summary>
        public int GetMaxChannelCount(string moduleGuid)
        {
            var value = Read(GetOnlineModule(moduleGuid), "TriggerOsc_MaxChannelCount");
            // The cast truncates a fractional reading toward zero, so 8.9 gives 8.
            return double.IsNaN(value) ? 0 : (int)value;
        }

        /// <summary>
        /// Writes the settings to the drive and arms it; the capture is then awaited on a pool
        /// thread, which reports OscState.CONFIGED once the drive holds it. False when a write fails.
        /// </summary>
        public bool Start(string moduleGuid, TriggerInfo triggerInfo)
        {
            // Throws for a missing or offline module before anything is written.
            var module = GetOnlineModule(moduleGuid);
            var condition = triggerInfo.ConditionCollection;
            // A null channel list arms the drive with every channel slot set to 0.
            var channels = triggerInfo.ChannelCollection ?? new List<OscChannel>();
            // Settings are keyed by function variable id; a condition without a channel sends
            // channel 0.
            var values = new Dictionary<string, double>
            {
                ["TriggerOsc_SamplingCoeff"] = triggerInfo.SamplingCoeff,
                ["TriggerOsc_PreTrigger"] = triggerInfo.PreTriggerPercentage,
                ["TriggerOsc_Relation"] = condition.RelationType,
                ["TriggerOsc_ConditionAChannel"] = condition.ConditionA.Channel?.Id ?? 0,
                ["TriggerOsc_ConditionAType"] = condition.ConditionA.Type,
                ["TriggerOsc_ConditionAThreshold"] = condition.ConditionA.ThresholdValue,
                ["TriggerOsc_ConditionBChannel"] = condition.ConditionB.Channel?.Id ?? 0,
                ["TriggerOsc_ConditionBType"] = condition.ConditionB.Type,
                ["TriggerOsc_ConditionBThreshold"] = condition.ConditionB.ThresholdValue,
            };
            var maxChannelCount = GetMaxChannelCount(moduleGuid);
            // Every channel slot the drive reports gets a value: slot i takes the i-th channel's
            // id and the rest take 0. For example, 4 slots with channels 5 and 9 give 5, 9, 0, 0.
            // Channels beyond the slot count are not sent, and when the count can't be read, no
            // slot is written.
            for (var i = 1; i <= maxChannelCount; i++)
            {
                values["TriggerOsc_Channel" + i] = i <= channels.Count ? channels[i - 1].Id : 0;
            }
            // All stops at the first failed write, and the short-circuit || writes
            // TriggerOsc_Trigger = 1 only after every setting succeeded. A failure returns false
            // with the earlier settings left on the drive and no capture recorded.
            if (!values.All(v => Write(module, v.Key, v.Value)) || !Write(module, "TriggerOsc_Trigger", 1))
            {
                return false;
            }

            var capture = new Capture { TriggerInfo = triggerInfo, Armed = true };
            // Clearing Armed on the replaced capture ends its polling loop at its next check.
            _captures.AddOrUpdate(moduleGuid, capture, (key, old) =>
            {
                old.Armed = false;
                return capture;
            });
            ProjectEventAgentContainer.TriggerDataEventAgent.OnStart(moduleGuid);
            // Polls in the background so that Start returns at once. The loop ends when
            // TriggerOsc_State reads 2, or when Stop or a later Start clears Armed. A failed read
            // gives NaN, which never equals 2, so polling goes on.
            Task.Run(() =>
            {
                while (capture.Armed)
                {
                    if (Read(module, "TriggerOsc_State") == 2)
                    {
                        // Armed is cleared before the event, so a capture reports CONFIGED at most
                        // once.
                        capture.Armed = false;
                        capture.TriggerTime = DateTime.Now;
                        ProjectEventAgentContainer.TriggerDataEventAgent.OnStateChanged(moduleGuid, (int)OscState.CONFIGED, string.Empty);
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
            return true;
        }

        public bool Stop(string moduleGuid)
        {
            // The drive is disarmed first; if that write fails, the capture stays armed and no
            // event is raised.
            if (!Write(GetOnlineModule(moduleGuid), "TriggerOsc_Trigger", 0))
            {
                return false;
            }
            if (_captures.TryGetValue(moduleGuid, out var capture))
            {
                // Ends the polling task and stops any read of this module's capture before its
                // next frame.
                capture.Armed = false;
                capture.CancelRead = true;
            }
            ProjectEventAgentContainer.TriggerDataEventAgent.OnStop(moduleGuid);
            return true;
        }

        /// <summary>
        /// Reads the drive's capture on a pool thread: OnStartReadData, OnReadDataProgress a frame,
        /// then OnReadData with the TriggerData (its Values are the samples, channel by channel a
        /// sample) when every frame came, and OnReadDataFinished with the ReadDataModuleResult. A
        /// cancelled read ends without a result.
        /// </summary>
        public void ReadData(string moduleGuid)
        {
            var events = ProjectEventAgentContainer.TriggerDataEventAgent;
            // Clears a cancel left by an earlier Stop or CancelReadTriggerData so that this read
            // can run.
            if (_captures.TryGetValue(moduleGuid, out var capture))
            {
                capture.CancelRead = false;
            }
            Task.Run(() =>
            {
                events.OnStartReadData(moduleGuid);
                var result = new ReadDataModuleResult(moduleGuid);
                // Without a capture no frames are read, so the result has no frames and its State
                // is false.
                var frameCount = capture == null ? 0 : _driveAgent.SyncReadTriggerDataFrameCount(moduleGuid);
                var bytes = new List<byte>();
                // Frames are numbered from 1. The cancel flag is checked before each one, and the
                // first unreadable frame is recorded as failed and ends the loop.
                for (var i = 1; i <= frameCount; i++)
                {
                    if (capture.CancelRead)
                    {
                        // A cancelled read returns without calling OnReadDataFinished.
                        return;
                    }
                    var frame = _driveAgent.SyncReadTriggerDataFrame(moduleGuid, i);
                    result.AddReadDataFrameResult(i, frame != null, frame == null ? $"Frame {i} of the capture could not be read." : null);
                    if (frame == null)
                    {
                        break;
                    }
                    bytes.AddRange(frame);
                    // Progress is reported after each frame that arrived, as i of frameCount.
                    events.OnReadDataProgress(moduleGuid, i, frameCount);
                }

                // True only when there were frames and every one of them was read.
                result.State = frameCount > 0 && result.FrameResults.All(f => f.State);
                if (result.State)
                {
                    var data = bytes.ToArray();
                    var info = capture.TriggerInfo;
                    // SamplingFrequency is 1000 divided by the drive's interval in µs times the
                    // sampling coefficient, with a coefficient below 1 counted as 1, which gives
                    // kHz: 50 µs and coefficient 2 give 1000 / 100 = 10. Values decodes the bytes
                    // as consecutive 4-byte floats in the machine's byte order, so 12 bytes give 3
                    // samples and a trailing partial group is dropped.
                    events.OnReadData(moduleGuid, new TriggerData
                    {
                        TriggerTime = capture.TriggerTime,
                        SamplingFrequency = 1000 / (GetTimeMinInterval(moduleGuid) * Math.Max(1, info.SamplingCoeff)),
                        ElectronicTag = _moduleAgent.GetModule(moduleGuid).ElectronicTag,
                        ChannelIds = (info.ChannelCollection ?? new List<OscChannel>()).Select(c => c.Id).ToArray(),
                        ConditionCollection = info.ConditionCollection,
                        Values = Enumerable.Range(0, data.Length / 4).Select(i => (double)BitConverter.ToSingle(data, i * 4)).ToArray(),
                    });
                }
                events.OnReadDataFinished(moduleGuid, result);
            });
        }

        public void CancelReadTriggerData(string moduleGuid)
        {
            if (_captures.TryGetValue(moduleGuid, out var capture))
            {
                // Only sets the flag: the running read stops before its next frame, and a read
                // already past its last frame still finishes.
                capture.CancelRead = true;
            }
        }

        /// <summary>
        /// The settings saved for a module, with its channels as the device description holds them;
        /// null when there is no such file.
        /// </summary>
        public TriggerInfo LoadTriggerInfoFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            var file = JsonSerializer.Deserialize<TriggerInfoFile>(File.ReadAllText(fileName));
            var info = file.TriggerInfo;
            var module = _moduleAgent.GetModule(file.ModuleGuid);
            // Each saved channel is replaced by the device description's channel with the same id
            // for the module's tag, keeping the saved one when the description has none; null
            // stays null.
            OscChannel Find(OscChannel channel) => channel == null ? null : _deviceInfoAgent.GetOscChannel(module?.ElectronicTag, channel.Id) ?? channel;
            info.ChannelCollection = info.ChannelCollection?.Select(Find).ToList();
            info.ConditionCollection.ConditionA.Channel = Find(info.ConditionCollection.ConditionA.Channel);
            info.ConditionCollection.ConditionB.Channel = Find(info.ConditionCollection.ConditionB.Channel);
            return info;
        }

        public void SaveTriggerInfo(string fileName, string moduleGuid, TriggerInfo triggerInfo)
        {
            // Creates the folder first so that a new path can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, JsonSerializer.Serialize(new TriggerInfoFile { ModuleGuid = moduleGuid, TriggerInfo = triggerInfo }));
        }

        private Module GetOnlineModule(string moduleGuid)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            if (module == null || !module.IsOnline)
            {
                throw new TriggerOscAgentException(Translator.Translate("TriggerOsc_ModuleOffline"));
            }
            return module;
        }

        private bool Write(Module module, string id, double value)
        {
            // False when the module has no such function variable or the drive gives no answer to
            // the write.
            var variable = module.FunctionVariableManager?.GetFunctionVariableById(id);
            return variable != null && _driveAgent.SyncWriteVar(module.Guid, new ParamData { Address = variable.Address, Value = value }) != null;
        }

        /// <summary>
        /// NaN when the variable is missing or the drive does not answer.
        /// </summary>
        private double Read(Module module, string id)
        {
            var variable = module.FunctionVariableManager?.GetFunctionVariableById(id);
            // Reads as many registers as the variable's data type takes.
            var param = variable == null ? null : _driveAgent.SyncReadVar(module.Guid, new ReadParamData { Address = variable.Address, Quantity = DataTypeConverter.GetRegisterCount(variable.FunctionParam.DataType) });
            return param == null ? double.NaN : param.Value;
        }
    }
}
