/*
 * Moves motor parameters between the program and a device module on a background task while a
 * progress window is shown. Upload waits for the module's encoder status variable to report
 * Success and then reads each requested address. Download writes each variable, sets the encoder
 * status to Write through the view model, and then waits for Success. Both methods push a
 * fractional progress value to MahProgressBar through synchronous dispatcher calls. Both finish by
 * asking the view model to close the window and show a result message. The window also raises
 * property-change notifications for bindings.
 */
using Garrovel.CommonLibrary;
using Garrovel.ConfigData;
using Garrovel.MotorParam.ViewModels;
using Garrovel.ProjectAgent;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;
using Garrovel.UILibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Garrovel.MotorParam.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : WindowBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set from ProjectAgentContainer at construction; every variable read and write goes
        /// through its VarManagerAgent.
        /// </summary>
        private IProjectAgent _projectAgent;

        #region 属性更新
        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under the
        /// type's default equality, so bindings only see real changes.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Works like the other overload, but onChanged runs after the field is stored and before
        /// PropertyChanged is raised, so handlers of the event already see its effects.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
        /// <summary>
        /// Progress values are fractions, and each wait-loop poll adds this 0.01. _progress_status
        /// serves both as the 4 percent cap on Upload's wait phase and as Math.Round's count of
        /// decimal places.
        /// </summary>
        private const double _progress_split = 0.01;
        private const int _progress_status = 4;
        /// <summary>
        /// Upload's reads share 96 percent, so 4 plus 96 fill the bar; Download's writes share
        /// _progress_download, which is 50 percent.
        /// </summary>
        private const int _progress_upload = 96;
        /// <summary>
        /// Milliseconds slept between polls and between transfers, and also the step subtracted
        /// from the wait budget.
        /// </summary>
        private const int _progress_timer = 100;

        /// <summary>
        /// With 100 ms steps, this 5000 ms budget allows at most 50 status polls.
        /// </summary>
        private const int _max_timer = 5_000; //最长假死5秒
        private const int _progress_download = 50;
        public ProgressWindow()
        {
            _projectAgent = ProjectAgentContainer.ProjectAgent;
            // Without an agent, InitializeComponent is skipped and the window has no loaded
            // content.
            if (_projectAgent == null) return;
            InitializeComponent();
        }

        internal void Upload(string moduleGuid, IList<uint> addressList, MotorParamControlViewModel motorListVM)
        {
            // An empty list returns before any task starts, so CloseProgressWin is not called from
            // here.
            if (!addressList.Any()) return;
            MahProgressBar.Value = 0;
            // Runs on a thread-pool task. Each UI change goes through Dispatcher.Invoke, which
            // blocks the task until the UI thread has run it, so the captured totalProgress is
            // read at its current value.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var encodeFunc = _projectAgent.VarManagerAgent.GetFunctionVariable(moduleGuid, Constant.MotorEncoderStatus);
                    // A missing status variable ends the upload at once with the encoder error
                    // message.
                    if (encodeFunc == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            motorListVM.CloseProgressWin();
                            motorListVM.ShowMessage("编码器状态异常！");
                        }, DispatcherPriority.Normal);
                        return;
                    }
                    int timerCount = _max_timer;
                    double totalProgress = 0d;
                    // The loop relies on each ReadFunctionVar call refreshing the value seen
                    // through encodeFunc. If the status is already Success, no poll runs and
                    // progress stays at 0.
                    while (encodeFunc.Value != EncoderRwStatus.Success && timerCount > 0)
                    {
                        _ = _projectAgent.VarManagerAgent.ReadFunctionVar(moduleGuid, Constant.MotorEncoderStatus, false);
                        Thread.Sleep(_progress_timer);
                        timerCount -= _progress_timer;

                        // Each poll adds 0.01 until the total reaches about 0.04, so a long wait
                        // never moves the bar past that point.
                        if (totalProgress < _progress_status / 100d)
                            totalProgress += _progress_split;

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MahProgressBar.Value = totalProgress;
                        }, DispatcherPriority.Normal);
                    }
                    // No success within the wait counts as an encoder failure, so no parameter is read.
                    if (encodeFunc.Value != EncoderRwStatus.Success)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            motorListVM.CloseProgressWin();
                            motorListVM.ShowMessage("编码器状态异常！");
                        }, DispatcherPriority.Normal);
                        return;
                    }
                    // Example: 7 addresses give 0.96 / 7 = 0.137142…, rounded to 0.1371 per read,
                    // so the reads add 0.9597 rather than 0.96.
                    var progressPer = (_progress_upload / 100d) / addressList.Count;
                    foreach (var address in addressList)
                    {
                        // The returned value is discarded; progress advances once the call
                        // returns.
                        _ = _projectAgent.VarManagerAgent.ReadVar(moduleGuid, address, false);
                        totalProgress += Math.Round(progressPer, _progress_status);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MahProgressBar.Value = totalProgress;
                        }, DispatcherPriority.Normal);
                        Thread.Sleep(_progress_timer);
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        motorListVM.CloseProgressWin();
                        motorListVM.ShowMessage("上传成功！");
                    }, DispatcherPriority.Normal);
                }
                catch (Exception ex)
                {
                    // The failure is reported through AppException before the window is closed and
                    // a message built from ex.Message is shown.
                    AppException.ThrowThreadException(new CommonException("MotorUpload", ex));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        motorListVM.CloseProgressWin();
                        motorListVM.ShowMessage("上传失败：" + ex.Message);
                    }, DispatcherPriority.Normal);
                }
            });
        }

        internal void Download(string moduleGuid, IList<Variable> varList, MotorParamControlViewModel motorListVM)
        {
            // Returns early on an empty list, as Upload does.
            if (!varList.Any()) return;
            MahProgressBar.Value = 0;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    double totalProgress = 0d;
                    foreach (var variable in varList)
                    {
                        //字符串类型处理
                        var dataType = variable.Parameter.DataType;
                        // String parameters write SettingStringValue; every other data type writes
                        // SettingValue.
                        if (dataType.Equals(DataType.String))
                            _ = _projectAgent.VarManagerAgent.WriteVar(moduleGuid, variable.Address, variable.SettingStringValue, true);
                        else
                            _ = _projectAgent.VarManagerAgent.WriteVar(moduleGuid, variable.Address, variable.SettingValue, true);

                        // Example: 3 variables give 0.5 / 3, rounded to 0.1667 per write, so the
                        // writes total 0.5001; 7 variables give 0.0714 each, for a total of
                        // 0.4998.
                        var progressPer = (_progress_download / 100d) / varList.Count;
                        totalProgress += Math.Round(progressPer, _progress_status);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MahProgressBar.Value = totalProgress;
                        }, DispatcherPriority.Normal);
                        Thread.Sleep(_progress_timer);
                    }
                    //下载完成发命令
                    var encodeFunc = _projectAgent.VarManagerAgent.GetFunctionVariable(moduleGuid, Constant.MotorEncoderStatus);
                    // The status variable is looked up only after all writes, so when it is
                    // missing the values have already been sent before the error is shown.
                    if (encodeFunc == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            motorListVM.CloseProgressWin();
                            motorListVM.ShowMessage("编码器状态异常！");
                        }, DispatcherPriority.Normal);
                        return;
                    }
                    // The Write command is issued through the view model, and one 100 ms pause
                    // precedes the first poll.
                    motorListVM.SetMotorEncoderStatus(MotorEncoderStatus.Write);
                    Thread.Sleep(_progress_timer);
                    int timerCount = _max_timer;
                    while (encodeFunc.Value != EncoderRwStatus.Success && timerCount > 0)
                    {
                        _ = _projectAgent.VarManagerAgent.ReadFunctionVar(moduleGuid, Constant.MotorEncoderStatus, false);
                        Thread.Sleep(_progress_timer);
                        timerCount -= _progress_timer;

                        // Polls add 0.01 only while the total is below 0.5. With 7 variables
                        // (0.4998), one step lifts it to 0.5098 and later polls add nothing, so
                        // the bar stays near half when the window closes.
                        if (totalProgress < _progress_download / 100d)
                            totalProgress += _progress_split;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MahProgressBar.Value = totalProgress;
                        }, DispatcherPriority.Normal);
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        motorListVM.CloseProgressWin();
                        // The final status picks the message: a timeout without Success reports
                        // the encoder error instead of completion.
                        motorListVM.ShowMessage(encodeFunc.Value == EncoderRwStatus.Success ? "下载完成！" : "编码器状态异常！");
                    }, DispatcherPriority.Normal);
                }
                catch (Exception ex)
                {
                    // As in Upload, the failure goes to AppException before the window closes and
                    // the message is shown.
                    AppException.ThrowThreadException(new CommonException("MotorDownload", ex));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        motorListVM.CloseProgressWin();
                        motorListVM.ShowMessage("下载失败：" + ex.Message);
                    }, DispatcherPriority.Normal);
                }
            });
        }

    }
}
