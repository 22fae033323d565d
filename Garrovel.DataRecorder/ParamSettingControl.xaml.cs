/*
 * Passes the selections in the control's source and destination trees to the ParamSettingViewModel
 * held in its DataContext, and does nothing if the DataContext is some other object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.DataRecorder
{
    public partial class ParamSettingControl : UserControl
    {
        public ParamSettingControl()
        {
            InitializeComponent();
        }

        private void OnSourceSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as ParamSettingViewModel;
            if (viewModel != null)
            {
                // Only leaf items count as a source, so selecting any other node clears the source
                // choice.
                var item = SourceTree.SelectedItem as LeafChannelItem;

                if (item is LeafChannelItem)
                {
                    viewModel.SourceSelectedChannelItem = item;
                }
                else
                {
                    viewModel.SourceSelectedChannelItem = null;
                }
            }
        }


        private void OnDestSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as ParamSettingViewModel;
            if (viewModel != null)
            {
                var item = DestTree.SelectedItem as ChannelItem;

                // A selection that is not a ChannelItem leaves the previous destination choice in
                // place rather than clearing it.
                if (item is ChannelItem)
                {
                    viewModel.DestSelectedChannelItem = item;
                }
            }
        }

        /// <summary>
        /// Has no body, so closing the control does no cleanup here.
        /// </summary>
        public void OnClosed()
        {
        }
    }
}
