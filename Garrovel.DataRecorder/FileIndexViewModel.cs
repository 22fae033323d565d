/*
 * Lists the recordings named in an index file in the project's continuous-data directory and acts
 * on them. A Refresh command rebuilds DataInfoViewModels from that file, and each row's view model
 * is given this instance. Opening a row switches the parent to the curve page and loads the data
 * file on a background task. Saving reads the file and asks for a target with a dialog first.
 * Connection events are registered from OnLoaded to OnUnloaded.
 */
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using Garrovel.UILibrary;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Garrovel.DataRecorder
{
    class FileIndexViewModel : ModuleDataContextBase, IConnectionEvent
    {
        #region Variable declaration
        private ICommand _command;

        private readonly DataRecorderViewModel _parent;

        /// <summary>
        /// The path is resolved once, at construction, from the project's continuous-data
        /// directory. Data file names in the index are combined with this file's directory.
        /// </summary>
        private readonly string _fileName = Path.Combine(ProjectAgentContainer.ProjectAgent.Project.GetContinuousDataDir(), "index.dat");
        #endregion

        #region Constructor
        public FileIndexViewModel(DataRecorderViewModel parent)
        {
            _parent = parent;

            Init();
        }

        #endregion

        #region Initialize
        private void Init()
        {
            DataInfoViewModels = new ObservableCollection<DataInfoViewModel>();
        }
        #endregion

        #region Properties
        internal FileIndexControl Control { get; set; }
        public ICommand Command => _command ?? (_command = new RelayCommand<string>(ExecuteCommand));

        private void ExecuteCommand(string parameter)
        {
            if (parameter == "Refresh")
            {
                OnRefresh();
            }
        }

        public ObservableCollection<DataInfoViewModel> DataInfoViewModels { get; set; }
        #endregion

        private void OnRefresh()
        {
            DataInfoViewModels.Clear();
            // When the index cannot be loaded (null), the list stays empty after the Clear above.
            var fileIndexInfo = FileIndexHelper.LoadFileIndexFile(_fileName);
            if(fileIndexInfo != null)
            {
                var index = 0;
                foreach (var item in fileIndexInfo.Items)
                {
                    // Index is a 1-based row number in file order, for example 1, 2, 3 for three
                    // items. FileIndex keeps the item's own Id, which Remove later uses to delete
                    // the entry.
                    var dataInfo = new DataInfo
                    {
                        Index = index + 1,
                        FileIndex = item.Id,
                        SamplingTime = item.Time,
                        SamplingCount = item.SamplingCount,
                        SamplingInterval = item.SamplingInterval,
                        FileName = item.FilePath,
                    };

                    var itemViewModel = new DataInfoViewModel(dataInfo, this);
                    DataInfoViewModels.Add(itemViewModel);
                    ++index;
                }
            }
        }

        internal void OpenWaveData(int index)
        {
            // The index must be in range, because the collection indexer throws otherwise rather
            // than returning null.
            var itemViewModel = DataInfoViewModels[index];
            if (itemViewModel != null)
            {
                // The page switch happens on the calling thread; only reading the file and handing
                // the result to the parent run on the background task.
                _parent?.SwitchPageView(2);

                Task.Factory.StartNew(() =>
                {
                    // If the stored name is an absolute path, Path.Combine returns it unchanged;
                    // otherwise it is taken relative to the index file's directory.
                    var filename = Path.Combine(Path.GetDirectoryName(_fileName), itemViewModel.FileName);
                    var continuousData = FileIndexHelper.LoadDataFile(filename);
                    if (continuousData != null)
                    {
                        _parent?.LoadBlackBoxData(continuousData);
                    }
                });
            }
        }

        internal void SaveWaveData(int index)
        {
            var itemViewModel = DataInfoViewModels[index];
            if(itemViewModel != null)
            {
                var filename = Path.Combine(Path.GetDirectoryName(_fileName), itemViewModel.FileName);
                // The file is read synchronously before the dialog opens, so no dialog appears
                // when it cannot be loaded. Only the write to the chosen path runs in the
                // background.
                var continuousData = FileIndexHelper.LoadDataFile(filename);
                if (continuousData != null)
                {
                    var fileDialog = new SaveFileDialog { Filter = "Binary files(*.dat)|*.dat|All type files(*.*)|*.*" };
                    var isOk = fileDialog.ShowDialog();
                    // ShowDialog returns a nullable bool, so both null and false count as cancel.
                    if (isOk != null && isOk.Value)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            FileIndexHelper.CreateContinuousDataFile(fileDialog.FileName, continuousData);
                        });
                    }
                }
            }
        }

        internal void Remove(DataInfoViewModel itemViewModel)
        {
            if(itemViewModel != null)
            {
                // The entry is dropped from the index file by its Id first, and then the row is
                // removed from the list. A null row is ignored.
                FileIndexHelper.DeleteFileIndexFile(_fileName, itemViewModel.FileIndex);
                DataInfoViewModels.Remove(itemViewModel);
            }
        }

        #region Module function
        public override void OnInitialized()
        {
            base.OnInitialized();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            ProjectEventAgentContainer.ConnectionEventAgent.Register(this);
        }

        public override void OnUnloaded()
        {
            ProjectEventAgentContainer.ConnectionEventAgent.UnRegister(this);

            base.OnUnloaded();
        }

        public void OnConnected(string moduleGuid)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }
        }

        public void OnDisconnected(string moduleGuid, EventArgs eventArgs)
        {
            if (moduleGuid != ModuleGuid)
            {
                return;
            }
        }

        internal void OnClose()
        {
            Control?.OnClosed();
        }
        #endregion
    }
}
