/*
 * DataInfo holds one entry of the recorded-data index, and DataInfoViewModel exposes it read-only
 * to a list row. The row's commands call back into the owning FileIndexViewModel: opening and
 * saving pass the row's position in the parent's DataInfoViewModels, removing passes the row
 * itself.
 */
using Garrovel.UILibrary;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// One entry of the continuous-data index as listed.
    /// </summary>
    internal class DataInfo
    {
        public int Index { get; set; }
        public int FileIndex { get; set; }
        public DateTime SamplingTime { get; set; }
        public int SamplingCount { get; set; }
        public int SamplingInterval { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// List row of a recorded file; its commands hand the row's position in the list to the parent.
    /// </summary>
    internal class DataInfoViewModel : BindableBase
    {
        private readonly DataInfo _dataInfo;
        private readonly FileIndexViewModel _parent;
        private ICommand _openWaveDataCommand;
        private ICommand _saveWaveDataCommand;
        private ICommand _removeCommand;

        public DataInfoViewModel(DataInfo dataInfo, FileIndexViewModel parent)
        {
            _dataInfo = dataInfo;
            _parent = parent;
        }

        public int Index => _dataInfo.Index;
        public int FileIndex => _dataInfo.FileIndex;
        public DateTime SamplingTime => _dataInfo.SamplingTime;
        public int SamplingCount => _dataInfo.SamplingCount;
        public int SamplingInterval => _dataInfo.SamplingInterval;
        public string FileName => _dataInfo.FileName;

        /// <summary>
        /// Each command is created on first get and then reused; its string parameter is ignored.
        /// The position is looked up when the command runs, so after earlier rows are removed the
        /// row passes its current index.
        /// </summary>
        public ICommand OpenWaveDataCommand => _openWaveDataCommand ?? (_openWaveDataCommand = new RelayCommand<string>(p => _parent.OpenWaveData(_parent.DataInfoViewModels.IndexOf(this))));

        public ICommand SaveWaveDataCommand => _saveWaveDataCommand ?? (_saveWaveDataCommand = new RelayCommand<string>(p => _parent.SaveWaveData(_parent.DataInfoViewModels.IndexOf(this))));

        /// <summary>
        /// The row object goes to Remove instead of an index, so the parent finds it itself.
        /// </summary>
        public ICommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand<string>(p => _parent.Remove(this)));
    }
}
