// Stand-in for the servo drive (a device, not rebuilt here): registers in memory by address, the
// data recorder (black box) recording its own register values, the trigger capture of its own
// register values when the trigger condition holds, and replies on its own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.SimulatedDrive
{
    public class SimulatedDrive : IDriveAgent
    {
        private const int FrameSize = 64;
        private const double TriggerMinInterval = 62.5;
        private const int TriggerMaxChannelCount = 8;
        private const int TriggerSamplingCount = 32;

        private class Recording
        {
            public int FileIndex;
            public int SamplingInterval;
            public int SamplingCount;
            public uint[] Addresses;
            public readonly List<byte> Data = new List<byte>();
            public volatile bool Stopped;
            public int TotalBytes => SamplingCount * Addresses.Length * 4;
        }

        private class Axis
        {
            public readonly ConcurrentDictionary<uint, double> Registers = new ConcurrentDictionary<uint, double>();
            public readonly List<Recording> Recordings = new List<Recording>();
            public Module Module;
            public volatile bool ContinuousOscRunning;
            public TriggerCapture Trigger = new TriggerCapture();
        }

        private class TriggerCapture
        {
            public volatile bool Armed;
            public byte[] Data;
        }

        private readonly ConcurrentDictionary<string, Axis> _axes = new ConcurrentDictionary<string, Axis>();
        private readonly BlockingCollection<Action> _replies = new BlockingCollection<Action>();

        public SimulatedDrive()
        {
            new Thread(() => { foreach (var reply in _replies.GetConsumingEnumerable()) reply(); }) { IsBackground = true }.Start();
        }

        public IBlackBoxAgent BlackBoxAgent { get; set; }

        /// <summary>
        /// When set, the motor encoder never answers a read or write request.
        /// </summary>
        public bool EncoderFails { get; set; }

        public bool Connect(string moduleGuid)
        {
            var module = ProjectAgentContainer.ProjectAgent?.ModuleAgent.GetModule(moduleGuid);
            if (module == null) return false;
            var axis = _axes[moduleGuid] = new Axis { Module = module };
            RestoreDefaults(axis);
            if (Address(axis, "TriggerOsc_MinInterval") is uint minInterval) axis.Registers[minInterval] = TriggerMinInterval;
            if (Address(axis, "TriggerOsc_MaxChannelCount") is uint maxChannelCount) axis.Registers[maxChannelCount] = TriggerMaxChannelCount;
            return true;
        }

        /// <summary>
        /// The factory values: each parameter of the drive model holds its default value.
        /// </summary>
        private static void RestoreDefaults(Axis axis)
        {
            var deviceInfo = BootInfoAgent.BootInfoAgentContainer.DeviceInfoAgent?.GetDeviceInfo(axis.Module.ElectronicTag);
            foreach (var parameter in deviceInfo?.Parameters ?? new List<ConfigData.Parameter>())
            {
                if (new Variable(parameter).IsString)
                {
                    var registers = CommonLibrary.DataTypeConverter.StringToRegisters(parameter.DefaultValue, parameter.DataType);
                    for (var i = 0; i < registers.Length; i++) axis.Registers[(uint)(parameter.Address + i)] = registers[i];
                }
                else if (double.TryParse(parameter.DefaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value))
                    axis.Registers[parameter.Address] = value;
            }
        }

        public ParamData SyncWriteVar(string moduleGuid, ParamData param)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return null;
            axis.Registers[param.Address] = param.Value;
            if (param.Address == Address(axis, "RestoreDefaultValue") && param.Value == 1) RestoreDefaults(axis);
            if (param.Address == Address(axis, "BlackBoxAgent_DataTrigger")) OnDataTrigger(axis, param.Value);
            if (param.Address == Address(axis, "TriggerOsc_Trigger")) OnTrigger(axis, param.Value);
            // The motor encoder answers a read (1) or write (2) request with success (3) once done.
            if (param.Address == Address(axis, "MotorEncoderStatus") && (param.Value == 1 || param.Value == 2) && !EncoderFails)
                _replies.Add(() => axis.Registers[param.Address] = 3);
            if (param.Address == Address(axis, "BlackBoxAgent_FileIndexTrigger") && Address(axis, "BlackBoxAgent_FileIndexState") is uint indexState)
                axis.Registers[indexState] = param.Value == 1 ? 2 : 0;
            return new ParamData { Address = param.Address, Value = param.Value };
        }

        public ParamData SyncReadVar(string moduleGuid, ReadParamData readParam)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return null;
            return new ParamData { Address = readParam.Address, Value = axis.Registers.GetValueOrDefault(readParam.Address) };
        }

        public int SyncReadBlackBoxDataFrameCount(string moduleGuid, int fileIndex)
        {
            var recording = GetRecording(moduleGuid, fileIndex);
            return recording == null ? 0 : FrameCount(recording.TotalBytes);
        }

        public bool AsyncReadBlackBoxData(string moduleGuid, int fileIndex, int frameIndex)
        {
            if (!_axes.TryGetValue(moduleGuid, out _)) return false;
            var recording = GetRecording(moduleGuid, fileIndex);
            _replies.Add(() =>
            {
                byte[] frame = null;
                if (recording != null)
                {
                    lock (recording.Data) frame = Frame(recording.Data, recording.TotalBytes, frameIndex);
                }
                if (frame != null) BlackBoxAgent?.OnUpdateReadDataInfo(moduleGuid, fileIndex, frameIndex, frame);
                else BlackBoxAgent?.OnUpdateReadDataErrorInfo(moduleGuid, fileIndex, frameIndex, $"Frame {frameIndex} of file {fileIndex} is not recorded.");
            });
            return true;
        }

        public int SyncReadBlackBoxFileIndexFrameCount(string moduleGuid)
        {
            return _axes.TryGetValue(moduleGuid, out var axis) ? FrameCount(FileIndex(axis).Length) : 0;
        }

        public bool AsyncReadBlackBoxFileIndex(string moduleGuid, int frameIndex)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return false;
            _replies.Add(() =>
            {
                var index = FileIndex(axis);
                var frame = Frame(index, index.Length, frameIndex);
                if (frame != null) BlackBoxAgent?.OnUpdateReadFileIndexInfo(moduleGuid, frameIndex, frame);
                else BlackBoxAgent?.OnUpdateReadFileIndexErrorInfo(moduleGuid, frameIndex, $"Index frame {frameIndex} does not exist.");
            });
            return true;
        }

        public bool StartContinuousOsc(string moduleGuid) => SetContinuousOsc(moduleGuid, true);

        public bool StopContinuousOsc(string moduleGuid) => SetContinuousOsc(moduleGuid, false);

        public bool IsContinuousOscRunning(string moduleGuid) => _axes.TryGetValue(moduleGuid, out var axis) && axis.ContinuousOscRunning;

        private bool SetContinuousOsc(string moduleGuid, bool running)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return false;
            axis.ContinuousOscRunning = running;
            return true;
        }

        public int SyncReadTriggerDataFrameCount(string moduleGuid)
        {
            return _axes.TryGetValue(moduleGuid, out var axis) && axis.Trigger.Data is byte[] data ? FrameCount(data.Length) : 0;
        }

        public byte[] SyncReadTriggerDataFrame(string moduleGuid, int frameIndex)
        {
            return _axes.TryGetValue(moduleGuid, out var axis) && axis.Trigger.Data is byte[] data ? Frame(data, data.Length, frameIndex) : null;
        }

        /// <summary>
        /// 1 arms the trigger (state 1) and drops the last capture; 0 disarms it (state 0).
        /// </summary>
        private void OnTrigger(Axis axis, double value)
        {
            var state = Address(axis, "TriggerOsc_State") ?? 0;
            axis.Trigger.Armed = false;
            axis.Registers[state] = 0;
            if (value != 1) return;
            var capture = axis.Trigger = new TriggerCapture { Armed = true };
            axis.Registers[state] = 1;
            new Thread(() => CaptureTrigger(axis, capture, state)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Samples the TriggerOsc_Channel registers' channels every SamplingCoeff ms into a window of
        /// TriggerSamplingCount samples (4-byte floats, channel by channel a sample), PreTrigger % of them
        /// before the sample at which the condition holds; the full window sets the state to 2.
        /// </summary>
        private void CaptureTrigger(Axis axis, TriggerCapture capture, uint state)
        {
            double Get(string id) => Address(axis, id) is uint address ? axis.Registers.GetValueOrDefault(address) : 0;
            double Channel(int id) => BootInfoAgent.BootInfoAgentContainer.DeviceInfoAgent.GetOscChannel(axis.Module.ElectronicTag, id) is ConfigData.OscChannel channel ? axis.Registers.GetValueOrDefault(channel.Address) : 0;
            bool Holds(string side)
            {
                var value = Channel((int)Get("TriggerOsc_Condition" + side + "Channel"));
                var threshold = Get("TriggerOsc_Condition" + side + "Threshold");
                switch ((int)Get("TriggerOsc_Condition" + side + "Type"))
                {
                    case 0: return value > threshold;
                    case 1: return value < threshold;
                    default: return value == threshold;
                }
            }
            bool Condition()
            {
                switch ((int)Get("TriggerOsc_Relation"))
                {
                    case 0: return true;
                    case 1: return Holds("A");
                    case 2: return Holds("A") && Holds("B");
                    default: return Holds("A") || Holds("B");
                }
            }

            var channelIds = Enumerable.Range(1, TriggerMaxChannelCount).Select(i => (int)Get("TriggerOsc_Channel" + i)).Where(id => id != 0).ToArray();
            var preCount = Math.Min(TriggerSamplingCount - 1, (int)(TriggerSamplingCount * Get("TriggerOsc_PreTrigger") / 100));
            var window = new List<byte[]>();
            var triggered = false;
            while (capture.Armed)
            {
                triggered = triggered || Condition();
                window.Add(channelIds.SelectMany(id => BitConverter.GetBytes((float)Channel(id))).ToArray());
                if (!triggered && window.Count > preCount) window.RemoveAt(0);
                if (triggered && window.Count == TriggerSamplingCount)
                {
                    capture.Data = window.SelectMany(sample => sample).ToArray();
                    axis.Registers[state] = 2;
                    return;
                }
                Thread.Sleep(Math.Max(1, (int)Get("TriggerOsc_SamplingCoeff")));
            }
        }

        private static uint? Address(Axis axis, string id)
        {
            return axis.Module.FunctionVariableManager?.GetFunctionVariableById(id)?.Address;
        }

        /// <summary>
        /// 1 starts a new recording (file index 1, 2, ...) and sets the state to 1, then 2 when it
        /// is done; 0 stops it and sets the state to 0.
        /// </summary>
        private void OnDataTrigger(Axis axis, double value)
        {
            var state = Address(axis, "BlackBoxAgent_DataState") ?? 0;
            lock (axis.Recordings)
            {
                foreach (var running in axis.Recordings) running.Stopped = true;
                axis.Registers[state] = 0;
                if (value != 1) return;

                var recording = new Recording
                {
                    FileIndex = axis.Recordings.Count + 1,
                    SamplingInterval = (int)Register(axis, "BlackBoxAgent_SamplingInterval"),
                    SamplingCount = (int)Register(axis, "BlackBoxAgent_SamplingCount"),
                    Addresses = RecordedAddresses(axis),
                };
                axis.Recordings.Add(recording);
                axis.Registers[state] = 1;
                if (Address(axis, "BlackBoxAgent_Frequency") is uint frequency)
                    axis.Registers[frequency] = 1.0 / Math.Max(1, recording.SamplingInterval);
                new Thread(() => Record(axis, recording, state)) { IsBackground = true }.Start();
            }
        }

        private static double Register(Axis axis, string id)
        {
            return Address(axis, id) is uint address ? axis.Registers.GetValueOrDefault(address) : 0;
        }

        /// <summary>
        /// The registers a recording samples, in this order, once every SamplingInterval ms: those of
        /// the oscilloscope channels set in BlackBoxAgent_Channel1..16 (0 is no channel).
        /// </summary>
        private static uint[] RecordedAddresses(Axis axis)
        {
            return Enumerable.Range(1, 16)
                .Select(i => BootInfoAgent.BootInfoAgentContainer.DeviceInfoAgent?.GetOscChannel(axis.Module.ElectronicTag, (int)Register(axis, "BlackBoxAgent_Channel" + i)))
                .Where(c => c != null).Select(c => c.Address).ToArray();
        }

        private static void Record(Axis axis, Recording recording, uint state)
        {
            for (var i = 0; i < recording.SamplingCount && !recording.Stopped; i++)
            {
                foreach (var address in recording.Addresses)
                {
                    var bytes = BitConverter.GetBytes((int)axis.Registers.GetValueOrDefault(address));
                    lock (recording.Data) recording.Data.AddRange(bytes);
                }
                Thread.Sleep(recording.SamplingInterval);
            }
            if (!recording.Stopped) axis.Registers[state] = 2;
        }

        private Recording GetRecording(string moduleGuid, int fileIndex)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return null;
            lock (axis.Recordings) return axis.Recordings.FirstOrDefault(r => r.FileIndex == fileIndex);
        }

        /// <summary>
        /// Four 32-bit values a recording: file index, sampling count, channel count and sampling
        /// interval.
        /// </summary>
        private static byte[] FileIndex(Axis axis)
        {
            lock (axis.Recordings)
            {
                return axis.Recordings
                    .SelectMany(r => new[] { r.FileIndex, r.SamplingCount, r.Addresses.Length, r.SamplingInterval })
                    .SelectMany(BitConverter.GetBytes).ToArray();
            }
        }

        private static int FrameCount(int byteCount) => (byteCount + FrameSize - 1) / FrameSize;

        /// <summary>
        /// Frame frameIndex (from 1) of the data, or null when it is out of range or not all there.
        /// </summary>
        private static byte[] Frame(IList<byte> data, int totalBytes, int frameIndex)
        {
            var start = (frameIndex - 1) * FrameSize;
            var end = Math.Min(start + FrameSize, totalBytes);
            if (frameIndex < 1 || start >= totalBytes || end > data.Count) return null;
            return data.Skip(start).Take(end - start).ToArray();
        }
    }
}
