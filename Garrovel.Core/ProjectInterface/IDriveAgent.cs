using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The drive: its registers, its recorder frames, whose replies go to BlackBoxAgent, its
    /// continuous capture, and the frames of its trigger capture.
    /// </summary>
    public interface IDriveAgent
    {
        IBlackBoxAgent BlackBoxAgent { get; set; }

        bool Connect(string moduleGuid);
        ParamData SyncWriteVar(string moduleGuid, ParamData param);
        ParamData SyncReadVar(string moduleGuid, ReadParamData readParam);

        int SyncReadBlackBoxDataFrameCount(string moduleGuid, int fileIndex);
        bool AsyncReadBlackBoxData(string moduleGuid, int fileIndex, int frameIndex);
        int SyncReadBlackBoxFileIndexFrameCount(string moduleGuid);
        bool AsyncReadBlackBoxFileIndex(string moduleGuid, int frameIndex);

        bool StartContinuousOsc(string moduleGuid);
        bool StopContinuousOsc(string moduleGuid);

        int SyncReadTriggerDataFrameCount(string moduleGuid);
        byte[] SyncReadTriggerDataFrame(string moduleGuid, int frameIndex);
    }
}
