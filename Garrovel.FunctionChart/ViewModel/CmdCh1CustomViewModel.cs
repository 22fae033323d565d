/*
 * View model for the channel 1 custom command-source settings. It has eight input selections
 * (ON/OFF1, OFF2, OFF3, jog 1 and 2, run allow, fault reset, speed reverse), each a fixed
 * two-entry list with an index. It also has a three-entry priority mode between jog and ON/OFF1.
 * Each list is created once per instance and only read afterward. The index properties carry the
 * selection and raise PropertyChanged on every set so bindings refresh. All indexes start at 0,
 * the first entry, and nothing checks an index against its list's length.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Garrovel.FunctionChart.ViewModel
{
    /// <summary>
    /// 通道1命令源-自定义功能码设定
    /// </summary>
    public class CmdCh1CustomViewModel : INotifyPropertyChanged
    {
        #region - 构造函数 -
        /// <summary>
        /// 构 造 函 数
        /// </summary>
        public CmdCh1CustomViewModel() { }
        #endregion


        #region - 属 性 -
        /// <summary>
        /// ON/OFF1输入清单
        /// </summary>
        public List<string> OnOff1SourceItems { get; } = ["0 [无效]", "1 [有效]"];

        /// <summary>
        /// Backing field read and written only through OnOff1Index, as with each field in this
        /// class; a direct write would bypass change notification.
        /// </summary>
        private int _onOff1Index;
        public int OnOff1Index
        {
            get => _onOff1Index;
            set
            {
                // Stored unconditionally, so the same value assigned twice notifies twice, and a
                // value such as 5 or -1 is kept as is.
                _onOff1Index = value;
                OnPropertyChanged(nameof(OnOff1Index));
            }
        }


        /// <summary>
        /// OFF2输入清单
        /// </summary>
        public List<string> Off2SourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _off2Index;
        public int Off2Index
        {
            get => _off2Index;
            set
            {
                _off2Index = value;
                OnPropertyChanged(nameof(Off2Index));
            }
        }


        /// <summary>
        /// OFF3输入清单
        /// </summary>
        public List<string> Off3SourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _off3Index;
        public int Off3Index
        {
            get => _off3Index;
            set
            {
                _off3Index = value;
                OnPropertyChanged(nameof(Off3Index));
            }
        }


        /// <summary>
        /// 点动1输入清单
        /// </summary>
        public List<string> Jog1SourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _jog1Index;
        public int Jog1Index
        {
            get => _jog1Index;
            set
            {
                _jog1Index = value;
                OnPropertyChanged(nameof(Jog1Index));
            }
        }


        /// <summary>
        /// 点动2输入清单
        /// </summary>
        public List<string> Jog2SourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _jog2Index;
        public int Jog2Index
        {
            get => _jog2Index;
            set
            {
                _jog2Index = value;
                OnPropertyChanged(nameof(Jog2Index));
            }
        }


        /// <summary>
        /// 运行允许输入清单
        /// </summary>
        public List<string> RunAllowSourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _runAllowIndex;
        public int RunAllowIndex
        {
            get => _runAllowIndex;
            set
            {
                _runAllowIndex = value;
                OnPropertyChanged(nameof(RunAllowIndex));
            }
        }


        /// <summary>
        /// 故障复位输入清单
        /// </summary>
        public List<string> FaultResetSourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _faultResetIndex;
        public int FaultResetIndex
        {
            get => _faultResetIndex;
            set
            {
                _faultResetIndex = value;
                OnPropertyChanged(nameof(FaultResetIndex));
            }
        }


        /// <summary>
        /// 正反速输入清单
        /// </summary>
        public List<string> SpeedReverseSourceItems { get; } = ["0 [无效]", "1 [有效]"];

        private int _speedReverseIndex;
        public int SpeedReverseIndex
        {
            get => _speedReverseIndex;
            set
            {
                _speedReverseIndex = value;
                OnPropertyChanged(nameof(SpeedReverseIndex));
            }
        }


        /// <summary>
        /// 点动/ON-OFF1优先级
        /// </summary>
        public List<string> PriorityModeItems { get; } = ["0 [不区分优先级]", "1 [点动优先级高]", "2 [ON_OFF1(启停)优先级高]"];

        /// <summary>
        /// The matching range is 0..2 for the three PriorityModeItems entries, one wider than the
        /// other indexes in this class. The default of 0 selects the no-priority entry.
        /// </summary>
        private int _priorityModeIndex;
        public int PriorityModeIndex
        {
            get => _priorityModeIndex;
            set
            {
                _priorityModeIndex = value;
                OnPropertyChanged(nameof(PriorityModeIndex));
            }
        }
        #endregion


        #region - 事 件 -
        /// <summary>
        /// 属性事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Shared by every setter. The name is passed explicitly via nameof, so CallerMemberName
        /// only matters for a call without an argument. With no subscribers, the null-conditional
        /// skips the event.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
