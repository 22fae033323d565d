/*
 * View model for the channel 2 auxiliary command-source settings: OFF2, OFF3 and fault reset, each
 * with two source selections. Each selection is a fixed two-entry list plus an integer index. The
 * lists are built per instance and not changed afterward, while the index setters store the value
 * and raise PropertyChanged. Every index starts at 0, so the first entry is selected until it is
 * set. No bounds check links an index to its list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Garrovel.FunctionChart.ViewModel
{
    /// <summary>
    /// 通道2命令源-辅助功能码设定
    /// </summary>
    public class CmdCh2AuxViewModel : INotifyPropertyChanged
    {
        #region - 构造函数 -
        /// <summary>
        /// 构 造 函 数
        /// </summary>
        public CmdCh2AuxViewModel() { }
        #endregion


        #region - 属 性 -
        /// <summary>
        /// OFF2输入清单
        /// </summary>
        public List<string> Off2Src2Items { get; } = ["0 [无效]", "1 [有效]"];

        /// <summary>
        /// Backing field for Off2Src2Index. This class touches each backing field only through its
        /// property, which keeps change notification from being skipped.
        /// </summary>
        private int _off2Src2Index;
        public int Off2Src2Index
        {
            get => _off2Src2Index;
            set
            {
                // There is no equality check before storing, so re-assigning the current index
                // still raises the event; listeners should tolerate repeats.
                _off2Src2Index = value;
                OnPropertyChanged(nameof(Off2Src2Index));
            }
        }


        /// <summary>
        /// OFF2输入清单
        /// </summary>
        public List<string> Off2Src3Items { get; } = ["0 [无效]", "1 [有效]"];

        private int _off2Src3Index;
        public int Off2Src3Index
        {
            get => _off2Src3Index;
            set
            {
                _off2Src3Index = value;
                OnPropertyChanged(nameof(Off2Src3Index));
            }
        }


        /// <summary>
        /// OFF3输入清单
        /// </summary>
        public List<string> Off3Src2Items { get; } = ["0 [无效]", "1 [有效]"];

        private int _off3Src2Index;
        public int Off3Src2Index
        {
            get => _off3Src2Index;
            set
            {
                _off3Src2Index = value;
                OnPropertyChanged(nameof(Off3Src2Index));
            }
        }


        /// <summary>
        /// OFF3输入清单
        /// </summary>
        public List<string> Off3Src3Items { get; } = ["0 [无效]", "1 [有效]"];

        private int _off3Src3Index;
        public int Off3Src3Index
        {
            get => _off3Src3Index;
            set
            {
                _off3Src3Index = value;
                OnPropertyChanged(nameof(Off3Src3Index));
            }
        }


        /// <summary>
        /// 故障复位输入清单
        /// </summary>
        public List<string> FaultResetSrc2Items { get; } = ["0 [无效]", "1 [有效]"];

        private int _faultResetSrc2Index;
        public int FaultResetSrc2Index
        {
            get => _faultResetSrc2Index;
            set
            {
                _faultResetSrc2Index = value;
                OnPropertyChanged(nameof(FaultResetSrc2Index));
            }
        }


        /// <summary>
        /// 故障复位输入清单
        /// </summary>
        public List<string> FaultResetSrc3Items { get; } = ["0 [无效]", "1 [有效]"];

        private int _faultResetSrc3Index;
        public int FaultResetSrc3Index
        {
            get => _faultResetSrc3Index;
            set
            {
                _faultResetSrc3Index = value;
                OnPropertyChanged(nameof(FaultResetSrc3Index));
            }
        }
        #endregion


        #region - 事 件 -
        /// <summary>
        /// 属性事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Builds a new PropertyChangedEventArgs with the given name on each call. The setters
        /// always pass nameof, so CallerMemberName only supplies a name when the method is called
        /// without an argument. With no handler attached, nothing is raised.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
