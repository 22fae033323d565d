using System.Collections.Generic;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// The outcome of reading one module's recorder data or file index: each frame's result, the
    /// whole State, and the values parsed from the frames when every frame succeeded.
    /// </summary>
    public class ReadDataModuleResult
    {
        private readonly List<(int FrameIndex, bool State, string ErrorMessage)> _frameResults = new();

        public ReadDataModuleResult(string moduleGuid)
        {
            this.ModuleGuid = moduleGuid;
        }

        public string ModuleGuid { get; }
        public bool State { get; set; }
        public double[] Values { get; set; }
        public IReadOnlyList<(int FrameIndex, bool State, string ErrorMessage)> FrameResults => _frameResults;

        public void AddReadDataFrameResult(int frameIndex, bool state, string errorMessage)
        {
            _frameResults.Add((frameIndex, state, errorMessage));
        }
    }

    public class ReadDataProgressInfo
    {
        public int TotalFrameCount { get; set; }
        public int CurrentFrameCount { get; set; }
    }
}
