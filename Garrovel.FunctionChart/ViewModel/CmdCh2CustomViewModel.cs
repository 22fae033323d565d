/*
 * Holds nine integer selections for a command settings form and the fixed option lists offered for
 * them, and reports changes through INotifyPropertyChanged. Each setter stores the value and then
 * raises PropertyChanged with the property's name, so a bound view rereads it. The index
 * properties and the item lists share name stems, but nothing in this class ties one to the other
 * or checks one against the other.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Garrovel.FunctionChart.ViewModel
{
    public class CmdCh2CustomViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every index starts at 0, the first entry of its matching list, until a setter runs.
        /// </summary>
        private int _onOff1Index;
        private int _off2Index;
        private int _off3Index;
        private int _jog1Index;
        private int _jog2Index;
        private int _runAllowIndex;
        private int _faultResetIndex;
        private int _speedReverseIndex;
        private int _priorityModeIndex;

        public int OnOff1Index
        {
            get => _onOff1Index;
            // Setters store any int without a range or equality check, so -1 or 5 is kept as
            // given, and assigning the current value again still raises PropertyChanged.
            set
            {
                _onOff1Index = value;
                // The name is passed explicitly, which overrides CallerMemberName; it must match
                // the property name exactly or bindings on this property miss the change.
                OnPropertyChanged("OnOff1Index");
            }
        }

        public int Off2Index
        {
            get => _off2Index;
            set
            {
                _off2Index = value;
                OnPropertyChanged("Off2Index");
            }
        }

        public int Off3Index
        {
            get => _off3Index;
            set
            {
                _off3Index = value;
                OnPropertyChanged("Off3Index");
            }
        }

        public int Jog1Index
        {
            get => _jog1Index;
            set
            {
                _jog1Index = value;
                OnPropertyChanged("Jog1Index");
            }
        }

        public int Jog2Index
        {
            get => _jog2Index;
            set
            {
                _jog2Index = value;
                OnPropertyChanged("Jog2Index");
            }
        }

        public int RunAllowIndex
        {
            get => _runAllowIndex;
            set
            {
                _runAllowIndex = value;
                OnPropertyChanged("RunAllowIndex");
            }
        }

        public int FaultResetIndex
        {
            get => _faultResetIndex;
            set
            {
                _faultResetIndex = value;
                OnPropertyChanged("FaultResetIndex");
            }
        }

        public int SpeedReverseIndex
        {
            get => _speedReverseIndex;
            set
            {
                _speedReverseIndex = value;
                OnPropertyChanged("SpeedReverseIndex");
            }
        }

        public int PriorityModeIndex
        {
            get => _priorityModeIndex;
            set
            {
                _priorityModeIndex = value;
                OnPropertyChanged("PriorityModeIndex");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the calling member's name; with no handler
        /// attached, the ?. call does nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Each list is created per instance and its property has no setter, but the list itself
        /// can still be changed; these eight lists hold two entries each, so indices 0 and 1 name
        /// an entry.
        /// </summary>
        public List<string> OnOff1SourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> Off2SourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> Off3SourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> Jog1SourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> Jog2SourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> RunAllowSourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> FaultResetSourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        public List<string> SpeedReverseSourceItems { get; } = new List<string> { "0 [无效]", "1 [有效]" };
        /// <summary>
        /// This list has three entries, so PriorityModeIndex values 0 to 2 name an entry; its name
        /// lacks the Source part the other lists share.
        /// </summary>
        public List<string> PriorityModeItems { get; } = new List<string> { "0 [不区分优先级]", "1 [点动优先级高]", "2 [ON_OFF1(启停)优先级高]" };
    }
}
