// Stand-in for the servo drive (a device, not rebuilt here): registers in memory by address, the
// data recorder (black box) recording its own register values, and replies on its own thread.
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
        }

        private readonly ConcurrentDictionary<string, Axis> _axes = new ConcurrentDictionary<string, Axis>();
        private readonly BlockingCollection<Action> _replies = new BlockingCollection<Action>();

        public SimulatedDrive()
        {
            new Thread(() => { foreach (var reply in _replies.GetConsumingEnumerable()) reply(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The registers a recording samples, in this order, once every SamplingInterval ms.
        /// </summary>
        public IList<uint> RecordedAddresses { get; set; } = new List<uint>();
        public int SamplingInterval { get; set; } = 5;
        public int SamplingCount { get; set; } = 32;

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
                if (double.TryParse(parameter.DefaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value))
                    axis.Registers[parameter.Address] = value;
            }
        }

        public ParamData SyncWriteVar(string moduleGuid, ParamData param)
        {
            if (!_axes.TryGetValue(moduleGuid, out var axis)) return null;
            axis.Registers[param.Address] = param.Value;
            if (param.Address == Address(axis, "RestoreDefaultValue") && param.Value == 1) RestoreDefaults(axis);
            if (param.Address == Address(axis, "BlackBoxAgent_DataTrigger")) OnDataTrigger(axis, param.Value);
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
                    SamplingInterval = SamplingInterval,
                    SamplingCount = SamplingCount,
                    Addresses = RecordedAddresses.ToArray(),
                };
                axis.Recordings.Add(recording);
                axis.Registers[state] = 1;
                if (Address(axis, "BlackBoxAgent_Frequency") is uint frequency)
                    axis.Registers[frequency] = 1.0 / Math.Max(1, recording.SamplingInterval);
                new Thread(() => Record(axis, recording, state)) { IsBackground = true }.Start();
            }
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
