using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// Reads and writes the modules' variables and function variables on the drive, and uploads,
    /// downloads, saves and loads parameter files (.json, .dat, .xlsx by the file's extension).
    /// A write with readBack reads the value back into the variable.
    /// </summary>
    public interface IVarManagerAgent
    {
        VariableManager GetVarManager(string moduleGuid);
        FunctionVariable GetFunctionVariable(string moduleGuid, string id);
        bool ReadFunctionVar(string moduleGuid, string id, bool isAsync);
        bool WriteFunctionVar(string moduleGuid, string id, double value, bool readBack);
        bool ReadVar(string moduleGuid, uint address, bool isAsync);
        bool WriteVar(string moduleGuid, uint address, double value, bool readBack);
        bool WriteVar(string moduleGuid, uint address, string value, bool readBack);
        bool WriteVarInPatch(string moduleGuid, ParamData[] paramDatas, bool readBack);
        bool Upload(string moduleGuid, uint[] addresses);
        void CancelUpload(string moduleGuid);
        bool Download(string fileName, string moduleGuid);
        bool Download(string fileName, uint[] addresses, string moduleGuid);
        void CancelDownload(string moduleGuid);
        void SaveVariableFile(string fileName, string moduleGuid, string[] varIds);
        ViewVariableManager LoadViewVariableFile(string fileName);
    }
}
