/*
 * Reads and writes a module's parameters and function variables on the drive and caches the values
 * it reads. Parameters are looked up in a VariableManager built once per module from its device
 * description; function variables come from the module's FunctionVariableManager. Each drive
 * access goes through Read or Write, which refuse a missing or offline module. Upload and Download
 * handle one variable at a time and check a per-module cancel flag between them. Parameter files
 * move values between the drive and a VariableFile.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// The modules' variables on the drive. A string takes one register for two characters, from
    /// the variable's address on.
    /// </summary>
    public class VarManagerAgent : IVarManagerAgent
    {
        private readonly IModuleAgent _moduleAgent;
        private readonly IDeviceInfoAgent _deviceInfoAgent;
        private readonly IDriveAgent _driveAgent;
        /// <summary>
        /// Built on a module's first GetVarManager call and then reused; a module without a device
        /// description gets none, and nothing is cached for it.
        /// </summary>
        private readonly ConcurrentDictionary<string, VariableManager> _varManagers = new ConcurrentDictionary<string, VariableManager>();
        /// <summary>
        /// Per-module cancel flags: reset when an upload or download starts, and set by
        /// CancelUpload or CancelDownload.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _cancelUpload = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> _cancelDownload = new ConcurrentDictionary<string, bool>();

        public VarManagerAgent(IModuleAgent moduleAgent, IDeviceInfoAgent deviceInfoAgent, IDriveAgent driveAgent)
        {
            _moduleAgent = moduleAgent;
            _deviceInfoAgent = deviceInfoAgent;
            _driveAgent = driveAgent;
        }

        public VariableManager GetVarManager(string moduleGuid)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            var deviceInfo = _deviceInfoAgent.GetDeviceInfo(module?.ElectronicTag);
            if (deviceInfo == null) return null;
            return _varManagers.GetOrAdd(moduleGuid, _ => new VariableManager(deviceInfo));
        }

        public FunctionVariable GetFunctionVariable(string moduleGuid, string id)
        {
            return _moduleAgent.GetModule(moduleGuid)?.FunctionVariableManager?.GetFunctionVariableById(id);
        }

        public bool ReadFunctionVar(string moduleGuid, string id, bool isAsync)
        {
            var variable = GetFunctionVariable(moduleGuid, id);
            if (variable == null) return false;
            // An async read returns true at once and its outcome is lost; a sync read returns
            // whether the value was read and stored.
            return Run(isAsync, () =>
            {
                var value = Read(moduleGuid, variable.Address, variable.FunctionParam.DataType);
                if (value == null) return false;
                variable.Value = value.Value;
                return true;
            });
        }

        public bool WriteFunctionVar(string moduleGuid, string id, double value, bool readBack)
        {
            var variable = GetFunctionVariable(moduleGuid, id);
            if (variable == null || !Write(moduleGuid, variable.Address, value)) return false;
            // The written value is cached before the read-back, which then overwrites it with what
            // the drive holds.
            variable.Value = value;
            return !readBack || ReadFunctionVar(moduleGuid, id, false);
        }

        public bool ReadVar(string moduleGuid, uint address, bool isAsync)
        {
            var variable = GetVarManager(moduleGuid)?.GetVariableByAddress(address);
            if (variable == null) return false;
            return Run(isAsync, () => ReadVariable(moduleGuid, variable));
        }

        public bool WriteVar(string moduleGuid, uint address, double value, bool readBack)
        {
            var variable = GetVarManager(moduleGuid)?.GetVariableByAddress(address);
            if (variable == null || !Write(moduleGuid, address, value)) return false;
            // The parameter is marked as changed even if the read-back then fails.
            variable.IsModified = true;
            return !readBack || ReadVariable(moduleGuid, variable);
        }

        public bool WriteVar(string moduleGuid, uint address, string value, bool readBack)
        {
            var variable = GetVarManager(moduleGuid)?.GetVariableByAddress(address);
            if (variable == null) return false;
            // The string becomes consecutive registers, written from the variable's address
            // upward. The first failed write returns false with the earlier registers already
            // written.
            var registers = DataTypeConverter.StringToRegisters(value, variable.Parameter.DataType);
            for (var i = 0; i < registers.Length; i++)
            {
                if (!Write(moduleGuid, (uint)(address + i), registers[i])) return false;
            }
            variable.IsModified = true;
            return !readBack || ReadVariable(moduleGuid, variable);
        }

        public bool WriteVarInPatch(string moduleGuid, ParamData[] paramDatas, bool readBack)
        {
            // Stops at the first failure, and each address must be a known parameter.
            return paramDatas.All(p => WriteVar(moduleGuid, p.Address, p.Value, readBack));
        }

        public bool Upload(string moduleGuid, uint[] addresses)
        {
            _cancelUpload[moduleGuid] = false;
            // Reads each address in turn. A cancel or a failed read stops the loop and gives
            // false, and an empty list gives true.
            return addresses.All(a => !_cancelUpload[moduleGuid] && ReadVar(moduleGuid, a, false));
        }

        public void CancelUpload(string moduleGuid) => _cancelUpload[moduleGuid] = true;

        public bool Download(string fileName, string moduleGuid) => Download(fileName, null, moduleGuid);

        /// <summary>
        /// Writes the file's values (those at the addresses, when given); a file of another drive
        /// model is refused.
        /// </summary>
        public bool Download(string fileName, uint[] addresses, string moduleGuid)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            var file = VariableFile.Load(fileName);
            var varManager = GetVarManager(moduleGuid);
            if (module == null || varManager == null || !UtilHelper.IsMatchedDevice(file.ElectronicTag, module.ElectronicTag)) return false;
            _cancelDownload[moduleGuid] = false;
            // With null addresses every record is written; otherwise only the records whose file
            // address is listed are written.
            foreach (var record in file.Variables.Where(r => addresses == null || addresses.Contains(r.Address)))
            {
                // Records are matched to parameters by id, not by address, and ids unknown to this
                // model are skipped. The cancel flag is checked before each record.
                var variable = varManager.GetVariableById(record.Id);
                if (_cancelDownload[moduleGuid]) return false;
                if (variable == null) continue;
                // Each write is read back, so after the download the cache holds the drive's
                // values.
                var written = variable.IsString ? WriteVar(moduleGuid, variable.Address, record.StringValue, true) : WriteVar(moduleGuid, variable.Address, record.Value, true);
                if (!written) return false;
            }
            return true;
        }

        public void CancelDownload(string moduleGuid) => _cancelDownload[moduleGuid] = true;

        public void SaveVariableFile(string fileName, string moduleGuid, string[] varIds)
        {
            var module = _moduleAgent.GetModule(moduleGuid);
            var varManager = GetVarManager(moduleGuid);
            // Saves the values cached from earlier reads and writes, not fresh values from the
            // drive; unknown ids are dropped.
            var file = new VariableFile
            {
                ElectronicTag = module.ElectronicTag,
                Version = module.Version,
                Variables = varIds.Select(varManager.GetVariableById).Where(v => v != null)
                    .Select(v => new VariableFile.Record { Id = v.Parameter.Id, Address = v.Address, Value = v.Value, StringValue = v.StringValue }).ToList(),
            };
            file.Save(fileName);
        }

        public ViewVariableManager LoadViewVariableFile(string fileName)
        {
            var file = VariableFile.Load(fileName);
            // A file for a model without a device description yields an empty manager.
            var deviceInfo = _deviceInfoAgent.GetDeviceInfo(file.ElectronicTag);
            var manager = new ViewVariableManager { ElectronicTag = file.ElectronicTag };
            foreach (var record in file.Variables)
            {
                var parameter = deviceInfo?.Parameters.FirstOrDefault(p => p.Id == record.Id);
                if (parameter == null) continue;
                // Values are grouped by the parameter's group id, and each group is created with
                // its first parameter. A repeated id keeps the last record's value.
                if (!manager.Collection.TryGetValue(parameter.ParameterGroupId, out var group))
                {
                    manager.Collection[parameter.ParameterGroupId] = group = new ViewVariableGroup();
                }
                group.CollectionById[parameter.Id] = new ViewVariable(parameter) { Value = record.Value, StringValue = record.StringValue };
            }
            return manager;
        }

        private bool ReadVariable(string moduleGuid, Variable variable)
        {
            if (!variable.IsString)
            {
                var value = Read(moduleGuid, variable.Address, variable.Parameter.DataType);
                if (value == null) return false;
                variable.Value = value.Value;
                return true;
            }
            var text = new StringBuilder();
            // A string is read register by register over the span its data type takes. Each 32-bit
            // register holds two characters, low half first, so 0x00420041 gives 'A' then 'B'.
            // Trailing NUL padding is trimmed.
            for (var i = 0; i < DataTypeConverter.GetRegisterCount(variable.Parameter.DataType); i++)
            {
                var register = Read(moduleGuid, (uint)(variable.Address + i), DataType.Int32);
                if (register == null) return false;
                var pair = (int)register.Value;
                text.Append((char)(pair & 0xFFFF)).Append((char)(pair >> 16));
            }
            variable.StringValue = text.ToString().TrimEnd('\0');
            return true;
        }

        private double? Read(string moduleGuid, uint address, DataType dataType)
        {
            // Null for a missing or offline module, or when the drive gives no answer.
            if (_moduleAgent.GetModule(moduleGuid)?.IsOnline != true) return null;
            var readParam = new ReadParamData { Address = address, Quantity = DataTypeConverter.GetRegisterCount(dataType) };
            return _driveAgent.SyncReadVar(moduleGuid, readParam)?.Value;
        }

        private bool Write(string moduleGuid, uint address, double value)
        {
            if (_moduleAgent.GetModule(moduleGuid)?.IsOnline != true) return false;
            return _driveAgent.SyncWriteVar(moduleGuid, new ParamData { Address = address, Value = value }) != null;
        }

        private static bool Run(bool isAsync, System.Func<bool> read)
        {
            if (!isAsync) return read();
            Task.Run(read);
            return true;
        }
    }
}
