/*
 * Passes black-box recorder events to listeners. The agent implements IBlackBoxEvent itself, so a
 * producer calls one of its methods, and each method hands Notify a call of the same method with
 * the same arguments for a listener. Events about recorded data name a file index, while
 * file-index events name only the module.
 */
using Garrovel.ProjectData;

namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// Listens to the black-box agent: recording started and stopped, and the reading of the
    /// recorded data and of the file index.
    /// </summary>
    public interface IBlackBoxEvent
    {
        void OnStartData(string moduleGuid, int fileIndex);
        void OnStopData(string moduleGuid, int fileIndex);
        void OnStartReadData(string moduleGuid, int fileIndex);
        /// <summary>
        /// Reports the frames read so far against the total for the data of one file.
        /// </summary>
        void OnReadDataProgress(string moduleGuid, int fileIndex, int currentFrameCount, int totalFrameCount);
        /// <summary>
        /// Comes once the read ends; the result's State tells whether it succeeded, and its
        /// per-frame results show which frames failed.
        /// </summary>
        void OnReadDataFinished(string moduleGuid, int fileIndex, ReadDataModuleResult result);
        void OnStartFileIndex(string moduleGuid);
        void OnStopFileIndex(string moduleGuid);
        void OnStartReadFileIndex(string moduleGuid);
        /// <summary>
        /// Works like the data progress event, but for the file index and without a file index
        /// argument.
        /// </summary>
        void OnReadFileIndexProgress(string moduleGuid, int currentFrameCount, int totalFrameCount);
        void OnReadFileIndexFinished(string moduleGuid, ReadDataModuleResult result);
    }

    /// <summary>
    /// Because it is both an EventAgentBase of this interface and an implementation of it, the
    /// agent can stand wherever a listener is expected.
    /// </summary>
    public class BlackBoxEventAgent : EventAgentBase<IBlackBoxEvent>, IBlackBoxEvent
    {
        public void OnStartData(string moduleGuid, int fileIndex) => Notify(l => l.OnStartData(moduleGuid, fileIndex));
        public void OnStopData(string moduleGuid, int fileIndex) => Notify(l => l.OnStopData(moduleGuid, fileIndex));
        public void OnStartReadData(string moduleGuid, int fileIndex) => Notify(l => l.OnStartReadData(moduleGuid, fileIndex));
        public void OnReadDataProgress(string moduleGuid, int fileIndex, int currentFrameCount, int totalFrameCount)
            => Notify(l => l.OnReadDataProgress(moduleGuid, fileIndex, currentFrameCount, totalFrameCount));
        public void OnReadDataFinished(string moduleGuid, int fileIndex, ReadDataModuleResult result)
            => Notify(l => l.OnReadDataFinished(moduleGuid, fileIndex, result));
        public void OnStartFileIndex(string moduleGuid) => Notify(l => l.OnStartFileIndex(moduleGuid));
        public void OnStopFileIndex(string moduleGuid) => Notify(l => l.OnStopFileIndex(moduleGuid));
        public void OnStartReadFileIndex(string moduleGuid) => Notify(l => l.OnStartReadFileIndex(moduleGuid));
        public void OnReadFileIndexProgress(string moduleGuid, int currentFrameCount, int totalFrameCount)
            => Notify(l => l.OnReadFileIndexProgress(moduleGuid, currentFrameCount, totalFrameCount));
        public void OnReadFileIndexFinished(string moduleGuid, ReadDataModuleResult result)
            => Notify(l => l.OnReadFileIndexFinished(moduleGuid, result));
    }
}
