/*
 * Runs a module's black-box recorder through its function variables and reads the recorded frames
 * back over the drive agent. The data and the file index follow the same order. Start writes 1 to
 * a trigger variable and polls its state. Read launches a pool task that requests every frame
 * asynchronously. The driver's reply callbacks count progress and store packets; on the last frame
 * they merge and parse the bytes, notify listeners and reset. Both paths share _moduleGuid, so a
 * reset in one makes Read in the other return false until a Start call sets the guid again.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectInterface;
using Garrovel.ProjectData;
using Garrovel.ProjectEventAgent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garrovel.CommonLibrary;
using System.Threading;

namespace Garrovel.BlackBoxAgent
{
    class BlackBoxAgentImpl : IBlackBoxAgent
    {
        #region 黑匣子启动/停止
        /// <summary>
        /// Polling flag for WaitDataStateChanged; StopData clears it to end the loop.
        /// </summary>
        private bool _isReadingData = false;
        /// <summary>
        /// File index of the current data run, set by StartData and reset to 0 by
        /// UpdateReadDataState; replies carrying another index are not counted toward progress or
        /// results.
        /// </summary>
        private int _fileIndex = 0;

        /// <summary>
        /// 启动黑匣子
        /// </summary>
        /// <param name="moduleGuid">Guid</param>
        /// <returns></returns>
        public bool StartData(string moduleGuid, int fileIndex)
        {
            // The guid and index are stored before the module checks, so they change even when the
            // start then returns false; ReadData later accepts only this same guid.
            _moduleGuid = moduleGuid;
            _fileIndex = fileIndex;

            // With no module agent (before Initialize or after Release) or an unknown guid this
            // yields null and the start fails.
            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return false;

            if (!module.IsOnline) return false;
            // Writing 1 to the data trigger variable starts the recording; success only means the
            // write got a non-null reply, see WriteFunctionVariable.
            var result = this.WriteFunctionVariable(moduleGuid, Constant.DataOperation, 1);
            if (result)
            {
                // Listeners hear of the start before the state poll begins.
                ProjectEventAgentContainer.BlackBoxEventAgent.OnStartData(this._moduleGuid, fileIndex);
                this.WaitDataStateChanged();
                // Read once per successful start and scaled by GetFrequency, so a reading of 0.5
                // is stored as 500.
                this._frequency = GetFrequency(this._moduleGuid);
            }
            return result;
            
        }

        /// <summary>
        /// Polls the data state once a second on a pool thread; the loop ends when the state reads
        /// 2 or StopData clears _isReadingData, and an exception in a read is swallowed so the next
        /// second tries again.
        /// </summary>
        private void WaitDataStateChanged()
        {
            Task.Run(() => 
            {
                _isReadingData = true;
                while (_isReadingData)
                {
                    try
                    {
                        var state = this.GetDataState(this._moduleGuid);
                        if (state == 2) break; //触发结束
                    }
                    catch
                    {

                    }
                    Thread.Sleep(1000);
                }
            });   
        }

       
        /// <summary>
        /// 停止黑匣子
        /// </summary>
        /// <param name="moduleGuid"></param>
        /// <returns></returns>
        public bool StopData(string moduleGuid, int fileIndex)
        {
            // Same module checks as StartData, but StopData leaves _moduleGuid alone;
            // CancelReadData below clears it.
            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return false;

            if (!module.IsOnline) return false;
            // Writing 0 to the same trigger variable stops the recording; only a successful write
            // ends polling and any frame read in progress.
            var result = this.WriteFunctionVariable(moduleGuid, Constant.DataOperation, 0);
            if (result)
            {
                //停止黑匣子数据读取
                _isReadingData = false;
                // Ends any running frame read and clears the shared progress, result and guid
                // state before listeners receive OnStopData.
                this.CancelReadData(moduleGuid, fileIndex);
                ProjectEventAgentContainer.BlackBoxEventAgent.OnStopData(moduleGuid, fileIndex);
            }
            return result;
        }

        /// <summary>
        /// A failed read (NaN) maps to 0, otherwise the value is truncated to int, so 2.0 gives 2,
        /// the value the poll loop waits for.
        /// </summary>
        private int GetDataState(string moduleGuid)
        {
            var data = this.ReadFunctionVariable(moduleGuid, Constant.DataState);
            if (double.IsNaN(data)) return 0;
            return (int)data;
        }

        /// <summary>
        /// Scales the frequency variable by 1000 and truncates: 0.25 gives 250, 0.0004 gives 0, and
        /// a failed read also gives 0.
        /// </summary>
        private int GetFrequency(string moduleGuid)
        {
            var data = this.ReadFunctionVariable(moduleGuid, Constant.DataFrequency);
            if (double.IsNaN(data)) return 0;
            return (int)(data * 1000);
        }
        #endregion

        #region 写入功能变量值
        /// <summary>
        /// Resolves the variable's address through Utility.GetParamData and writes it
        /// synchronously; false for a missing or offline module, an unknown variable id or a null
        /// reply, true for any non-null reply.
        /// </summary>
        private bool WriteFunctionVariable(string moduleGuid, string id, double value)
        {
            //1 值校验
            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return false;

            if (!module.IsOnline) return false;
            var param = Utility.GetParamData(module, id, value);
            if (param == null) return false;
            var result = this._driveAgent.SyncWriteVar(moduleGuid, param);
            if (result == null) return false;
            return true;
        }

        /// <summary>
        /// NaN marks every failure because any real number can be a valid reading; callers test it
        /// with double.IsNaN.
        /// </summary>
        private double ReadFunctionVariable(string moduleGuid, string id)
        {
            //1 值校验
            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return double.NaN;

            if (!module.IsOnline) return double.NaN;
            // The register count to read comes from the variable's data type, see
            // Utility.GetReadParamData.
            var readParam = Utility.GetReadParamData(module, id);
            if (readParam == null) return double.NaN;
            var param = this._driveAgent.SyncReadVar(moduleGuid, readParam);
            if (param == null) return double.NaN;
            return param.Value;
        }
        #endregion

        #region 黑匣子数据读取
        /// <summary>
        /// Pool task running OnReadData; null when no read is active, which StartReadDataTask uses
        /// to refuse a second start.
        /// </summary>
        private ThreadPoolTask _readDataTask;
        /// <summary>
        /// Checked by the frame request loop and by both reply callbacks; while true, replies are
        /// dropped.
        /// </summary>
        private bool _cancelReadData = false;
        /// <summary>
        /// Successful frame replies in arrival order; null outside a read, so a late reply is
        /// ignored by the ?. in OnUpdateReadDataInfo.
        /// </summary>
        private IList<PacketData> _packetDataCollection;

        private void StartReadDataTask(string moduleGuid)
        {
            // A read that is already running is left alone, so a repeated ReadData returns true
            // without restarting it.
            if (this._readDataTask != null) return;

            this._readDataTask = new ReadDataTask();
            this._readDataTask.SetData(this);
            this._readDataTask.SetTimeInterval(10);
            this._readDataTask.SetPriority(System.Threading.ThreadPriority.Normal);
            // Cleared here because CancelReadData and UpdateReadDataState leave it true after the
            // previous run.
            this._cancelReadData = false;
            // Created before Start, so the first replies find the list.
            this._packetDataCollection = new List<PacketData>();
            this._readDataTask.Start(false);
        }

        private void StopReadDataTask()
        {
            // Set first so the request loop in OnReadData leaves at its next check and replies
            // arriving during shutdown are dropped.
            this._cancelReadData = true;
            if (this._readDataTask != null)
            {
                this._readDataTask.Stop(true, 50);
                // Nulling the field lets the next StartReadDataTask build a fresh task.
                this._readDataTask = null;
            }
            if (this._packetDataCollection != null)
            {
                // Clearing and then nulling the list discards the collected packets; a later
                // reply's Add becomes a no-op.
                this._packetDataCollection.Clear();
                this._packetDataCollection = null;
            }
        }

        /// <summary>
        /// Runs on the pool task. It gets the frame count synchronously, resets progress to that
        /// count, then requests frames 1 to count asynchronously; the replies arrive later through
        /// OnUpdateReadDataInfo or OnUpdateReadDataErrorInfo.
        /// </summary>
        internal void OnReadData()
        {
            if (this._driveAgent == null) return;

            ProjectEventAgentContainer.BlackBoxEventAgent.OnStartReadData(this._moduleGuid, this._fileIndex);

            // With a count of 0 the loop below sends no request.
            var frameCount = GetDataFrameCount();
            InitializeReadDataInfo(this._moduleGuid, frameCount);
            
            for (var i = 1; i <= frameCount; i++)
            {
                // Cancellation is only seen between requests; a request already sent can still
                // produce a reply.
                if (this._cancelReadData) break;

                var result = this._driveAgent.AsyncReadBlackBoxData(this._moduleGuid, this._fileIndex, i);
                // The first request the drive refuses ends the loop, and no further frames are
                // asked for.
                if (!result) break;

                // Pauses 10 ms after every tenth request: for 25 frames it pauses after frames 10
                // and 20.
                if (i % 10 == 0) Thread.Sleep(10);
            }
        }

        /// <summary>
        /// An existing progress entry is reset to zero against the new total, and a new one is
        /// created otherwise; an existing result entry is kept as it is, so its State and frame
        /// results carry over.
        /// </summary>
        private void InitializeReadDataInfo(string moduleGuid, int frameCount)
        {
            //1 进度
            if (this._readDataProgressInfoCollection.ContainsKey(moduleGuid))
            {
                var progressInfo = this._readDataProgressInfoCollection[moduleGuid];
                if (progressInfo != null)
                {
                    progressInfo.TotalFrameCount = frameCount;
                    progressInfo.CurrentFrameCount = 0;
                }
            }
            else
            {
                var progressInfo = new ReadDataProgressInfo()
                {
                    TotalFrameCount = frameCount,
                    CurrentFrameCount = 0,
                };
                this._readDataProgressInfoCollection.Add(moduleGuid, progressInfo);
            }

            //2 结果
            if (!this._readDataResultCollection.ContainsKey(moduleGuid))
            {
                var moduleResult = new ReadDataModuleResult(moduleGuid)
                {
                    State = true
                };
                this._readDataResultCollection.Add(moduleGuid, moduleResult);
            }
        }

        /// <summary>
        /// Only the guid stored by the last StartData or StartFileIndex is accepted; the fileIndex
        /// argument plays no part, and the file index stored by StartData is the one read.
        /// </summary>
        public bool ReadData(string moduleGuid, int fileIndex)
        {
            if (this._moduleGuid != moduleGuid) return false;

            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return false;

            // Returns true once the task is started or already running; frame data comes back
            // through events, not through this return value.
            this.StartReadDataTask(moduleGuid);
            return true;
        }

        /// <summary>
        /// Also called by StopData; stops the task, then clears the guid, the file index and all
        /// progress and result entries, so ReadData needs a new StartData afterwards.
        /// </summary>
        public void CancelReadData(string moduleGuid, int fileIndex)
        {
            this._cancelReadData = true;
            this.StopReadDataTask();
            this.UpdateReadDataState(moduleGuid);
        }

        /// <summary>
        /// Clears the entries of every module and leaves _cancelReadData true, so replies arriving
        /// afterwards are dropped.
        /// </summary>
        private void UpdateReadDataState(string moduleGuid)
        {
            this._cancelReadData = true;
            this._moduleGuid = string.Empty;
            this._fileIndex = 0;
            this._readDataProgressInfoCollection.Clear();
            this._readDataResultCollection.Clear();
        }

        /// <summary>
        /// Callback for one successful frame reply: it stores the bytes, advances progress and
        /// records the frame result, and the reply that completes the count runs parse, notify,
        /// stop and reset in that order.
        /// </summary>
        public void OnUpdateReadDataInfo(string moduleGuid, int fileIndex, int frameIndex, byte[] data)
        {
            if (this._cancelReadData) return;

            var module = this._moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return;

            //2 包数据
            var packData = new PacketData()
            {
                ModuleGuid = moduleGuid,
                FrameIndex = frameIndex,
                Data = data,
                Validity = true,
            };
            // The ?. keeps a reply that arrives after the list was dropped from throwing.
            this._packetDataCollection?.Add(packData);

            //3 进度
            var progressInfoFinished = this.UpdateReadDataProgressInfo(moduleGuid, fileIndex);

            //4 结果
            this.UpdateReadDataResult(moduleGuid, fileIndex, frameIndex, true, string.Empty);
            
            // Parsing must come before NotifyReadDataFinished, because the notify passes the
            // result with its Values and then removes the entries that ParseData looks up;
            // StopReadDataTask then drops the packets.
            if (progressInfoFinished)
            {
                //6 解析数据
                ParseData(moduleGuid, fileIndex);

                //7 通知监控数据读取完成
                this.NotifyReadDataFinished(moduleGuid, fileIndex);

                //8 结束任务
                this.StopReadDataTask();

                //9 更新数据采集状态
                this.UpdateReadDataState(moduleGuid);
            }
        }
        
        /// <summary>
        /// An error reply still counts toward progress, so the total can be reached; it marks the
        /// run failed, so no parsing happens and listeners get a result whose State is false.
        /// </summary>
        public void OnUpdateReadDataErrorInfo(string moduleGuid, int fileIndex, int frameIndex, string errorMessage)
        {
            if (this._cancelReadData) return;

            var module = this._moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return;

            //3 进度
            var progressInfoFinished = this.UpdateReadDataProgressInfo(moduleGuid, fileIndex);
            //4 结果
            this.UpdateReadDataResult(moduleGuid, fileIndex, frameIndex, false, errorMessage);

            if (progressInfoFinished)
            {
                //7 通知监控数据读取完成
                this.NotifyReadDataFinished(moduleGuid, fileIndex);

                //8 结束任务
                this.StopReadDataTask();

                //9 更新数据采集状态
                this.UpdateReadDataState(moduleGuid);
            }
        }

        //防止多个对象同时读取
        private readonly IDictionary<string, ReadDataProgressInfo> _readDataProgressInfoCollection = new Dictionary<string, ReadDataProgressInfo>();
        /// <summary>
        /// Per-module outcome of the run: State starts true and turns false on the first error, and
        /// each reply adds one frame result.
        /// </summary>
        private readonly IDictionary<string, ReadDataModuleResult> _readDataResultCollection = new Dictionary<string, ReadDataModuleResult>();

        /// <summary>
        /// Counts one reply and reports progress. The run is finished only when the count equals
        /// the total exactly, so a total of 3 finishes on the third reply, after which
        /// NotifyReadDataFinished removes the entry. Replies for a module without an entry, or for
        /// another file index, change nothing.
        /// </summary>
        private bool UpdateReadDataProgressInfo(string moduleGuid, int fileIndex)
        {
            var finished = false;

            if (this._readDataProgressInfoCollection.ContainsKey(moduleGuid) && fileIndex == _fileIndex)
            {
                var progressInfo = this._readDataProgressInfoCollection[moduleGuid];
                if (progressInfo != null)
                {
                    progressInfo.CurrentFrameCount++;
                    ProjectEventAgentContainer.BlackBoxEventAgent.OnReadDataProgress(moduleGuid, this._fileIndex,
                    progressInfo.CurrentFrameCount, progressInfo.TotalFrameCount);
                    if (progressInfo.CurrentFrameCount == progressInfo.TotalFrameCount)
                    {
                        finished = true;
                    }
                }
            }

            return finished;
        }

        /// <summary>
        /// Appends the frame's outcome; one false state makes the whole module result false for the
        /// rest of the run.
        /// </summary>
        private void UpdateReadDataResult(string moduleGuid, int fileIndex, int frameIndex, bool state, string errorMessage)
        {
            if (this._readDataResultCollection.ContainsKey(moduleGuid) && fileIndex == _fileIndex)
            {
                var moduleResult = this._readDataResultCollection[moduleGuid];
                if (moduleResult != null)
                {
                    moduleResult.AddReadDataFrameResult(frameIndex, state, errorMessage);
                    if (!state) moduleResult.State = false;
                }
            }
        }

        /// <summary>
        /// Merges and parses only when every frame of the run succeeded; the values go to the
        /// listeners with the finished result.
        /// </summary>
        private void ParseData(string moduleGuid, int fileIndex)
        {
            // Entries are looked up by module and the current file index; MergePacketData returns
            // null when no bytes were collected, and Values then stays unset.
            if (this._readDataResultCollection.ContainsKey(moduleGuid) && fileIndex == _fileIndex)
            {
                var moduleResult = this._readDataResultCollection[moduleGuid];
                if (moduleResult != null && moduleResult.State)
                {
                    var dataArray = MergePacketData();
                    if (dataArray != null) moduleResult.Values = ParseData(dataArray);
                }
            }
        }

        /// <summary>
        /// Reads each 4-byte group as two little-endian 16-bit words and puts the first word low,
        /// so bytes 34 12 CD AB give 0xABCD1234, a negative int. At most 8192 values are read
        /// (32768 bytes); the array is always 8192 long and slots past the data stay 0, so 40 bytes
        /// fill the first 10.
        /// </summary>
        private double[] ParseData(byte[] dataArray)
        {
            var result = new double[8192];

            var index = 0;

            var step = 4;

            for (var i = 0; i < dataArray.Length; i += step)
            {
                if (i >= 32768) break;

                var dataL = dataArray[i];
                var dataH = dataArray[i + 1];

                var dataL1 = dataArray[i + 2];
                var dataH1 = dataArray[i + 3];

                var value = Utility.MAKEWORD(dataL, dataH);
                var value1 = Utility.MAKEWORD(dataL1, dataH1);

                result[index] = Utility.MAKELONG(value, value1);
                index++;
            }

            return result;
        }

        /// <summary>
        /// Concatenates packet bytes in the order the replies were added to the list, not sorted by
        /// FrameIndex; returns null when nothing was collected.
        /// </summary>
        private byte[] MergePacketData()
        {
            var byteCount = GetPacketDataByteCount();
            if (byteCount <= 0) return null;
            var count = this._packetDataCollection.Count;
            var dataArray = new byte[byteCount];
            var blockCopyIndex = 0;
            for (var i = 0; i < count; i++)
            {
                var packetData = this._packetDataCollection[i];
                if (packetData != null)
                {
                    System.Buffer.BlockCopy(packetData.Data, 0, dataArray, blockCopyIndex, packetData.Data.Length);
                    blockCopyIndex += packetData.Data.Length;
                }
            }
            return dataArray;
        }

        /// <summary>
        /// Sum of all packet lengths, used to size the merged array; 0 for a null or empty list.
        /// </summary>
        private int GetPacketDataByteCount()
        {
            if (this._packetDataCollection == null || !this._packetDataCollection.Any()) return 0;
            int result = 0;
            foreach (var data in this._packetDataCollection)
            {
                if (data != null)
                {
                    result += data.Data.Length;
                }
            }
            return result;
        }

        /// <summary>
        /// Listeners receive the result before both its progress and result entries are removed.
        /// </summary>
        private void NotifyReadDataFinished(string moduleGuid, int fileIndex)
        {
            if (this._readDataResultCollection.ContainsKey(moduleGuid) && fileIndex == _fileIndex)
            {
                var moduleResult = this._readDataResultCollection[moduleGuid];
                ProjectEventAgentContainer.BlackBoxEventAgent.OnReadDataFinished(moduleGuid, _fileIndex, moduleResult);
                this._readDataProgressInfoCollection.Remove(moduleGuid);
                this._readDataResultCollection.Remove(moduleGuid);
            }
        }

        /// <summary>
        /// Synchronous query of how many frames the drive holds for the current module and file
        /// index.
        /// </summary>
        private int GetDataFrameCount()
        {
            return this._driveAgent.SyncReadBlackBoxDataFrameCount(this._moduleGuid, this._fileIndex);
        }
        #endregion

        #region 黑匣子FileIndex启动/停止
        /// <summary>
        /// Polling flag for WaitFileIndexStateChanged; StopFileIndex clears it.
        /// </summary>
        private bool _isReadingFileIndex = false;

        /// <summary>
        /// 读取指定运动模块的黑匣子索引
        /// </summary>
        /// <param name="moduleGuid">运动模块Guid</param>
        /// <returns></returns>
        public bool StartFileIndex(string moduleGuid)
        {
            // Stored before the checks, as in StartData; this overwrites the guid that a data run
            // also depends on.
            _moduleGuid = moduleGuid;

            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return false;

            if (!module.IsOnline) return false;
            // Writing 1 to the file-index trigger starts the operation on the module; only a
            // successful write raises the event and starts polling.
            var result = this.WriteFunctionVariable(moduleGuid, Constant.FileIndexOperation, 1);
            if (result)
            {
                ProjectEventAgentContainer.BlackBoxEventAgent.OnStartFileIndex(this._moduleGuid);
                this.WaitFileIndexStateChanged();
            }
            return result;

        }

        /// <summary>
        /// Same once-a-second poll as WaitDataStateChanged, ending when the file-index state reads
        /// 2 or StopFileIndex clears the flag.
        /// </summary>
        private void WaitFileIndexStateChanged()
        {
            Task.Run(() =>
            {
                _isReadingFileIndex = true;
                while (_isReadingFileIndex)
                {
                    try
                    {
                        var state = this.GetFileIndexState(this._moduleGuid);
                        if (state == 2) break; //触发结束
                    }
                    catch
                    {

                    }
                    Thread.Sleep(1000);
                }
            });
        }

       

        /// <summary>
        /// 停止指定运动模块的黑匣子索引读取
        /// </summary>
        /// <param name="moduleGuid"></param>
        /// <returns></returns>
        public bool StopFileIndex(string moduleGuid)
        {
            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null) return false;

            if (!module.IsOnline) return false;
            // Writing 0 stops the operation; on success polling ends and any index read is
            // cancelled before OnStopFileIndex.
            var result =  this.WriteFunctionVariable(moduleGuid, Constant.FileIndexOperation, 0);
            if (result)
            {
                //停止黑匣子索引
                _isReadingFileIndex = false;
                this.CancelReadFileIndex(moduleGuid);
                ProjectEventAgentContainer.BlackBoxEventAgent.OnStopFileIndex(moduleGuid);
            }
            return result;
        }

        /// <summary>
        /// A failed read (NaN) maps to 0, otherwise the value is truncated to int.
        /// </summary>
        private int GetFileIndexState(string moduleGuid)
        {
            var data = this.ReadFunctionVariable(moduleGuid, Constant.FileIndexState);
            if (double.IsNaN(data)) return 0;
            return (int)data;
        }

        #endregion

        #region 读取黑匣子索引
        /// <summary>
        /// Counterparts of the data-read fields for the file-index read; the same rule applies,
        /// with null meaning idle.
        /// </summary>
        private ThreadPoolTask _readFileIndexTask;
        private bool _cancelReadFileIndex = false;
        private IList<PacketData> _packetFileIndexCollection;

        private void StartReadFileIndexTask(string moduleGuid)
        {
            if (this._readFileIndexTask != null) return;

            this._readFileIndexTask = new ReadFileIndexTask();
            this._readFileIndexTask.SetData(this);
            this._readFileIndexTask.SetTimeInterval(10);
            this._readFileIndexTask.SetPriority(System.Threading.ThreadPriority.Normal);
            this._cancelReadFileIndex = false;
            this._packetFileIndexCollection = new List<PacketData>();
            this._readFileIndexTask.Start(false);
        }

        private void StopReadFileIndexTask()
        {
            this._cancelReadFileIndex = true;
            if (this._readFileIndexTask != null)
            {
                this._readFileIndexTask.Stop(true, 50);
                this._readFileIndexTask = null;
            }
            if (this._packetFileIndexCollection != null)
            {
                this._packetFileIndexCollection.Clear();
                this._packetFileIndexCollection = null;
            }
        }

        /// <summary>
        /// Same request loop as OnReadData, but frames are requested by module and frame number
        /// only, without a file index.
        /// </summary>
        internal void OnReadFileIndex()
        {
            if (this._driveAgent == null) return;

            ProjectEventAgentContainer.BlackBoxEventAgent.OnStartReadFileIndex(this._moduleGuid);

            var frameCount = GetFileIndexFrameCount();
            InitializeReadFileIndexInfo(this._moduleGuid, frameCount);

            for (var i = 1; i <= frameCount; i++)
            {
                if (this._cancelReadFileIndex) break;

                var result = this._driveAgent.AsyncReadBlackBoxFileIndex(this._moduleGuid, i);
                if (!result) break;

                if (i % 10 == 0) Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Mirrors InitializeReadDataInfo for the file-index dictionaries: progress is reset and an
        /// existing result is kept.
        /// </summary>
        private void InitializeReadFileIndexInfo(string moduleGuid, int frameCount)
        {
            //1 进度
            if (this._readFileIndexProgressInfoCollection.ContainsKey(moduleGuid))
            {
                var progressInfo = this._readFileIndexProgressInfoCollection[moduleGuid];
                if (progressInfo != null)
                {
                    progressInfo.TotalFrameCount = frameCount;
                    progressInfo.CurrentFrameCount = 0;
                }
            }
            else
            {
                var progressInfo = new ReadDataProgressInfo()
                {
                    TotalFrameCount = frameCount,
                    CurrentFrameCount = 0,
                };
                this._readFileIndexProgressInfoCollection.Add(moduleGuid, progressInfo);
            }

            //2 结果
            if (!this._readFileIndexResultCollection.ContainsKey(moduleGuid))
            {
                var moduleResult = new ReadDataModuleResult(moduleGuid)
                {
                    State = true
                };
                this._readFileIndexResultCollection.Add(moduleGuid, moduleResult);
            }
        }

        /// <summary>
        /// Accepts only the guid stored by the last StartFileIndex or StartData; returns true when
        /// the task starts or is already running.
        /// </summary>
        public bool ReadFileIndex(string moduleGuid)
        {
            if (this._moduleGuid != moduleGuid) return false;

            var module = _moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return false;

            this.StartReadFileIndexTask(moduleGuid);
            return true;

        }
        
        /// <summary>
        /// Also called by StopFileIndex.
        /// </summary>
        public void CancelReadFileIndex(string moduleGuid)
        {
            this._cancelReadFileIndex = true;
            this.StopReadFileIndexTask();
            this.UpdateReadFileIndexState(moduleGuid);
        }

        /// <summary>
        /// Unlike the data reset, this keeps _fileIndex, but it still clears the shared guid, so a
        /// data ReadData also needs StartData again.
        /// </summary>
        private void UpdateReadFileIndexState(string moduleGuid)
        {
            this._cancelReadFileIndex = true;
            this._moduleGuid = string.Empty;
            this._readFileIndexProgressInfoCollection.Clear();
            this._readFileIndexResultCollection.Clear();
        }

        /// <summary>
        /// Same flow as OnUpdateReadDataInfo, except that progress and results are matched by
        /// module guid alone.
        /// </summary>
        public void OnUpdateReadFileIndexInfo(string moduleGuid, int frameIndex, byte[] data)
        {
            if (this._cancelReadFileIndex) return;

            var module = this._moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return;

            //2 包数据
            var packData = new PacketData()
            {
                ModuleGuid = moduleGuid,
                FrameIndex = frameIndex,
                Data = data,
                Validity = true,
            };
            this._packetFileIndexCollection?.Add(packData);

            //3 进度
            var progressInfoFinished = this.UpdateReadFileIndexProgressInfo(moduleGuid);

            //4 结果
            this.UpdateReadFileIndexResult(moduleGuid, frameIndex, true, string.Empty);
            
            if (progressInfoFinished)
            {
                //6 解析数据
                ParseFileIndex(moduleGuid);

                //7 通知监控数据读取完成
                this.NotifyReadFileIndexFinished(moduleGuid);

                //8 结束任务
                this.StopReadFileIndexTask();

                //9 更新数据采集状态
                this.UpdateReadFileIndexState(moduleGuid);
            }
        }

        /// <summary>
        /// Counts the failed frame toward progress and marks the result failed, so the finish path
        /// skips parsing.
        /// </summary>
        public void OnUpdateReadFileIndexErrorInfo(string moduleGuid, int frameIndex, string errorMessage)
        {
            if (this._cancelReadFileIndex) return;

            var module = this._moduleAgent?.GetModule(moduleGuid);
            if (module == null || !module.IsOnline) return;

            //3 进度
            var progressInfoFinished = this.UpdateReadFileIndexProgressInfo(moduleGuid);
            //4 结果
            this.UpdateReadFileIndexResult(moduleGuid, frameIndex, false, errorMessage);

            if (progressInfoFinished)
            {
                //7 通知监控数据读取完成
                this.NotifyReadFileIndexFinished(moduleGuid);

                //8 结束任务
                this.StopReadFileIndexTask();

                //9 更新数据采集状态
                this.UpdateReadFileIndexState(moduleGuid);
            }
        }

        //防止多个对象同时读取
        private readonly IDictionary<string, ReadDataProgressInfo> _readFileIndexProgressInfoCollection
            = new Dictionary<string, ReadDataProgressInfo>();
        private readonly IDictionary<string, ReadDataModuleResult> _readFileIndexResultCollection
            = new Dictionary<string, ReadDataModuleResult>();

        /// <summary>
        /// Finished when the count equals the total exactly; unlike the data version, there is no
        /// file-index filter here.
        /// </summary>
        private bool UpdateReadFileIndexProgressInfo(string moduleGuid)
        {
            var finished = false;

            //3 进度
            if (this._readFileIndexProgressInfoCollection.ContainsKey(moduleGuid))
            {
                var progressInfo = this._readFileIndexProgressInfoCollection[moduleGuid];
                if (progressInfo != null)
                {
                    progressInfo.CurrentFrameCount++;
                    ProjectEventAgentContainer.BlackBoxEventAgent.OnReadFileIndexProgress(moduleGuid, 
                        progressInfo.CurrentFrameCount, progressInfo.TotalFrameCount);
                    if (progressInfo.CurrentFrameCount == progressInfo.TotalFrameCount)
                    {
                        finished = true;
                    }
                }
            }

            return finished;
        }

        private void UpdateReadFileIndexResult(string moduleGuid, int frameIndex, bool state, string errorMessage)
        {
            if (this._readFileIndexResultCollection.ContainsKey(moduleGuid))
            {
                var moduleResult = this._readFileIndexResultCollection[moduleGuid];
                if (moduleResult != null)
                {
                    moduleResult.AddReadDataFrameResult(frameIndex, state, errorMessage);
                    if (!state) moduleResult.State = false;
                }
            }
        }

        private void ParseFileIndex(string moduleGuid)
        {
            if (this._readFileIndexResultCollection.ContainsKey(moduleGuid))
            {
                var moduleResult = this._readFileIndexResultCollection[moduleGuid];
                if (moduleResult != null && moduleResult.State)
                {
                    //2 组合数据
                    var dataArray = MergeFileIndexPacketData();
                    if (dataArray != null) moduleResult.Values = ParseFileIndex(dataArray);
                }
            }
        }

        /// <summary>
        /// Same decoding as ParseData(byte[]): little-endian 32-bit values, at most 8192 of them,
        /// with zeros after the data.
        /// </summary>
        private double[] ParseFileIndex(byte[] dataArray)
        {
            var result = new double[8192];

            var index = 0;

            var step = 4;

            for (var i = 0; i < dataArray.Length; i += step)
            {
                if (i >= 32768) break;

                var dataL = dataArray[i];
                var dataH = dataArray[i + 1];

                var dataL1 = dataArray[i + 2];
                var dataH1 = dataArray[i + 3];

                var value = Utility.MAKEWORD(dataL, dataH);
                var value1 = Utility.MAKEWORD(dataL1, dataH1);

                result[index] = Utility.MAKELONG(value, value1);
                index++;
            }

            return result;
        }

        /// <summary>
        /// Concatenates the packets in arrival order; returns null when no bytes were collected.
        /// </summary>
        private byte[] MergeFileIndexPacketData()
        {
            var byteCount = GetFileIndexPacketDataByteCount();
            if (byteCount <= 0) return null;
            var count = this._packetFileIndexCollection.Count;
            var dataArray = new byte[byteCount];
            var blockCopyIndex = 0;
            for (var i = 0; i < count; i++)
            {
                var packetData = this._packetFileIndexCollection[i];
                if (packetData != null)
                {
                    System.Buffer.BlockCopy(packetData.Data, 0, dataArray, blockCopyIndex, packetData.Data.Length);
                    blockCopyIndex += packetData.Data.Length;
                }
            }
            return dataArray;
        }

        private int GetFileIndexPacketDataByteCount()
        {
            if (this._packetFileIndexCollection == null || !this._packetFileIndexCollection.Any()) return 0;
            int result = 0;
            foreach (var data in this._packetFileIndexCollection)
            {
                if (data != null)
                {
                    result += data.Data.Length;
                }
            }
            return result;
        }

        /// <summary>
        /// The result goes to listeners before its entries are removed.
        /// </summary>
        private void NotifyReadFileIndexFinished(string moduleGuid)
        {
            if (this._readFileIndexResultCollection.ContainsKey(moduleGuid))
            {
                var moduleResult = this._readFileIndexResultCollection[moduleGuid];
                ProjectEventAgentContainer.BlackBoxEventAgent.OnReadFileIndexFinished(moduleGuid, moduleResult);
                this._readFileIndexProgressInfoCollection.Remove(moduleGuid);
                this._readFileIndexResultCollection.Remove(moduleGuid);
            }
        }

        /// <summary>
        /// Frame count for the current module, asked for synchronously.
        /// </summary>
        private int GetFileIndexFrameCount()
        {
            return this._driveAgent.SyncReadBlackBoxFileIndexFrameCount(this._moduleGuid);
        }
        #endregion
        #region 初始化

        /// <summary>
        /// Must run before any Start or Read call; without a module agent those return false.
        /// </summary>
        public void Initialize(IModuleAgent moduleAgent, IDriveAgent driveAgent)
        {
            this._moduleAgent = moduleAgent;
            this._driveAgent = driveAgent;
        }

        /// <summary>
        /// After Release the ?. lookups yield null, so Start, Stop and Read return false.
        /// </summary>
        public void Release()
        {
            this._moduleAgent = null;
            this._driveAgent = null;
        }


        /// <summary>
        /// Module of the active operation, shared by the data and file-index paths; empty after
        /// either reset.
        /// </summary>
        private string _moduleGuid;
        private IModuleAgent _moduleAgent;
        private IDriveAgent _driveAgent;


        private int _frequency = 0;


        #endregion
    }
}
