/*
 * Holds one trigger record (index, time, condition, frequency) and wraps it in a view model for
 * one list row. The view model reads the record through null-guarded getters and forwards its two
 * commands to the owning list view model, which either opens the record's wave data by index or
 * removes this row.
 */
using System;
using Garrovel.UILibrary;
using Prism.Mvvm;
using System.Windows.Input;

namespace Garrovel.TriggerOsc.ViewModels
{
    public class TriggerDataInfo
    {
        public int Index { get; set; }
        public DateTime TriggerTime { get; set; }
        public string Condition { get; set; }

        public string Frequency{get;set;}
        
    }

    public class TriggerDataInfoViewModel : BindableBase
    {
        /// <summary>
        /// May be null; each getter then returns a placeholder: -1 for Index, DateTime.MinValue for
        /// TriggerTime, and an empty string for Condition and Frequency.
        /// </summary>
        private readonly TriggerDataInfo _triggerDataInfo;
        private ICommand _openWaveDataCommand;
        private ICommand _removeCommand;
        private readonly TriggerDataListControlViewModel _parent;

        public TriggerDataInfoViewModel(TriggerDataInfo triggerDataInfo, TriggerDataListControlViewModel parent)
        {
            _triggerDataInfo = triggerDataInfo;
            _parent = parent;
        }

        public int Index
        {
            get
            {
                if (_triggerDataInfo == null)
                {
                    return -1;
                }

                return _triggerDataInfo.Index;
            }
        }

        public DateTime TriggerTime
        {
            get
            {
                if (_triggerDataInfo == null)
                {
                    return DateTime.MinValue;
                }

                return _triggerDataInfo.TriggerTime;
            }
        }

        public string Condition
        {
            get
            {
                if (_triggerDataInfo == null)
                {
                    return string.Empty;
                }

                return _triggerDataInfo.Condition;
            }
        }


        public string Frequency
        {
            get
            {
                if (_triggerDataInfo == null)
                {
                    return string.Empty;
                }

                return _triggerDataInfo.Frequency;
            }
        }

        #region Command & Event

        /// <summary>
        /// Both commands are created on first access and then reused; the string command parameter
        /// is ignored by both handlers.
        /// </summary>
        public ICommand OpenWaveDataCommand =>
            _openWaveDataCommand ?? (_openWaveDataCommand = new RelayCommand<string>(OnOpenWaveData));

        public ICommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand<string>(OnRemove));

        private void OnOpenWaveData(string parameter)
        {
            // Passes Index rather than the row, so a row without a record sends -1 to the parent.
            _parent?.OpenWaveData(Index);
        }

        private void OnRemove(string parameter)
        {
            // Hands this row itself to the parent's Remove; without a parent both commands do
            // nothing.
            _parent?.Remove(this);
        }

        #endregion
    }
}
