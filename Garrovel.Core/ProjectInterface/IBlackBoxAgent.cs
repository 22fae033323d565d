namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// Starts and stops the drive's data recorder (the black box) and reads its recorded data and
    /// its file index frame by frame; the drive's replies come back through the OnUpdate methods.
    /// </summary>
    public interface IBlackBoxAgent
    {
        bool StartData(string moduleGuid, int fileIndex);
        bool StopData(string moduleGuid, int fileIndex);
        bool ReadData(string moduleGuid, int fileIndex);
        void CancelReadData(string moduleGuid, int fileIndex);
        void OnUpdateReadDataInfo(string moduleGuid, int fileIndex, int frameIndex, byte[] data);
        void OnUpdateReadDataErrorInfo(string moduleGuid, int fileIndex, int frameIndex, string errorMessage);

        bool StartFileIndex(string moduleGuid);
        bool StopFileIndex(string moduleGuid);
        bool ReadFileIndex(string moduleGuid);
        void CancelReadFileIndex(string moduleGuid);
        void OnUpdateReadFileIndexInfo(string moduleGuid, int frameIndex, byte[] data);
        void OnUpdateReadFileIndexErrorInfo(string moduleGuid, int frameIndex, string errorMessage);

        void Initialize(IModuleAgent moduleAgent, IDriveAgent driveAgent);
        void Release();
    }
}
