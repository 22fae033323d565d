/*
 * Keeps incoming trigger records in a dictionary keyed by a running number and mirrors each as a
 * bindable row in an observable list. AddTriggerData stores the record and builds its row. Remove
 * drops both by that number. OpenWaveData looks a record up by number and passes it to the owning
 * view control. The dictionary and the row list stay in step through these shared numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Garrovel.ProjectData;
using Garrovel.TriggerOsc.Views;
using Prism.Mvvm;

namespace Garrovel.TriggerOsc.ViewModels
{
    public class TriggerDataListControlViewModel : BindableBase
    { 
        private readonly TriggerDataListControl _control;
        /// <summary>
        /// Next key to hand out; it starts at 1 and ClearTriggerData does not reset it, so numbers
        /// are not reused after a clear.
        /// </summary>
        private int _index = 1;
        private readonly IDictionary<int, TriggerData> _triggerDataCollection = new Dictionary<int, TriggerData>();
        private readonly ObservableCollection<TriggerDataInfoViewModel> _triggerDataInfoViewModels = new ObservableCollection<TriggerDataInfoViewModel>();

        public TriggerDataListControlViewModel(TriggerDataListControl control)
        {
            _control = control;
        }

        public ObservableCollection<TriggerDataInfoViewModel> TriggerDataInfoViewModels => _triggerDataInfoViewModels;

        public void AddTriggerData(object data)
        {
            // The parameter is an untyped object, so anything that is not a TriggerData is ignored
            // without error.
            if (!(data is TriggerData triggerData))
            {
                return;
            }

            if (_triggerDataCollection == null || _triggerDataInfoViewModels == null)
            {
                return;
            }

            _triggerDataCollection.Add(_index, triggerData);
            var info = ConvertToTriggerDataInfo(_index, triggerData);
            // The counter advances right after use, so three adds give keys 1, 2 and 3.
            _index++;
            if (info != null)
            {
                TriggerDataInfoViewModels.Add(new TriggerDataInfoViewModel(info, this));
            }
        }

        private TriggerDataInfo ConvertToTriggerDataInfo(int index, TriggerData triggerData)
        {
            if (triggerData == null)
            {
                return null;
            }
            return new TriggerDataInfo()
            {
                Index = index,
                TriggerTime = triggerData.TriggerTime,
                Frequency = $"{triggerData.SamplingFrequency}kHz",
                Condition = triggerData.ConditionCollection.ToString()
            };
        }

        public void ClearTriggerData()
        {
            _triggerDataInfoViewModels?.Clear();
            _triggerDataCollection?.Clear();
        }

        public void Remove(TriggerDataInfoViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // The row's Index serves as the dictionary key that links the row back to its record.
            var key = item.Index;
            if (_triggerDataCollection != null)
            {
                if (_triggerDataCollection.ContainsKey(key))
                {
                    _triggerDataCollection.Remove(key);
                }
            }

            _triggerDataInfoViewModels?.Remove(item);
        }

        public void OpenWaveData(int index)
        {
            if (_triggerDataCollection != null)
            {
                if (_triggerDataCollection.ContainsKey(index))
                {
                    var triggerData = _triggerDataCollection[index];
                    // The waveform is opened by the view control, not here.
                    _control?.OpenWaveData(triggerData);
                }
            }
        }
    }
}
