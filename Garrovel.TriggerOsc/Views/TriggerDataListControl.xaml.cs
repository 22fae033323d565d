/*
 * Shows the received trigger records in a sortable list and relays between its view model and the
 * owning chart page. Added or cleared data goes to the view model, and a request to open a
 * record's wave data goes back up to the TriggerOscControl that created this list.
 */
using Garrovel.TriggerOsc.ViewModels;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Garrovel.TriggerOsc.Views
{
    public partial class TriggerDataListControl : UserControl
    {
        private readonly TriggerOscControl _parent;
        private readonly TriggerDataListControlViewModel _viewModel;

        public TriggerDataListControl(TriggerOscControl parent)
        {
            InitializeComponent();
            _parent = parent;
            _viewModel = new TriggerDataListControlViewModel(this);
            DataContext = _viewModel;
        }

        /// <summary>
        /// If the first sort description is on TriggerTime, all descriptions are replaced by one on
        /// TriggerTime in the opposite direction, so Descending becomes Ascending; otherwise
        /// sorting is unchanged and the view only refreshes. A missing grid or view source ends the
        /// handler quietly.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.FindName("userControlGrid01") is not Grid { } grid)
            {
                return;
            }

            if (grid.FindResource("cvsViewSource") is not CollectionViewSource { } viewSource)
            {
                return;
            }

            const string PROPERTY_TRIGGER_TIME = "TriggerTime";

            var desc = viewSource.SortDescriptions[0];
            if (desc.PropertyName == PROPERTY_TRIGGER_TIME)
            {
                viewSource.SortDescriptions.Clear();
                viewSource.SortDescriptions.Add(new(PROPERTY_TRIGGER_TIME,
                    desc.Direction == System.ComponentModel.ListSortDirection.Descending
                        ? System.ComponentModel.ListSortDirection.Ascending
                        : System.ComponentModel.ListSortDirection.Descending
                ));
            }

            viewSource.View.Refresh();
        }


        public void AddTriggerData(object triggerData)
        {
            _viewModel?.AddTriggerData(triggerData);
        }

        public void OpenWaveData(object triggerData)
        {
            _parent?.OpenWaveData(triggerData);
        }

        public void ClearAllTriggerData()
        {
            _viewModel?.ClearTriggerData();
        }
    }
}
