/*
 * Holds one content area that switches between the native chart host and the trigger record list,
 * both created by LoadOscChartContainer for a module. Incoming trigger data is always added to the
 * list and, while auto-jump is on, is also loaded into the chart while the owner switches to the
 * chart panel. Host and list stay null until LoadOscChartContainer runs, so the other calls do
 * nothing before then.
 */
using System.Windows;
using Garrovel.UILibrary;

namespace Garrovel.TriggerOsc.Views
{
    public partial class TriggerOscControl : ModulePageView
    {
        private OscChartHost _host;
        private TriggerDataListControl _triggerDataListControl;
        /// <summary>
        /// Starts as true, so new trigger data opens in the chart until the owner turns this off.
        /// </summary>
        private bool _autoGoToWaveDataFlag = true;

        public TriggerOscControl()
        {
            InitializeComponent();
        }

        public void LoadOscChartContainer(string moduleGuid)
        {
            _host = new OscChartHost(moduleGuid);
            _triggerDataListControl = new TriggerDataListControl(this);
            OscChartContainer.Content = _host;
        }

        public TriggerSettingControl OwnerParent { get; set; }

        /// <summary>
        /// Index 0 shows the chart; every other index shows the record list.
        /// </summary>
        public void LoadOscChartView(int selectedIndex)
        {
            if (selectedIndex == 0)
            {
                OscChartContainer.Content = _host;
            }
            else
            {
                OscChartContainer.Content = _triggerDataListControl;
            }
        }

        public void SetAutoGoToWaveDataFlag(bool flag)
        {
            _autoGoToWaveDataFlag = flag;
        }

        public void ClearAllTriggerData()
        {
            _triggerDataListControl?.ClearAllTriggerData();
            _host?.ReleaseBlackBoxData();
        }

        /// <summary>
        /// The host gets the new size explicitly, then Size() makes sure its native window has a
        /// title.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double newWidth = e.NewSize.Width;
            double newHeight = e.NewSize.Height;

            if (_host != null)
            {
                _host.Width = newWidth;
                _host.Height = newHeight;
                _host.Size();
            }
        }

        public void OpenWaveData(object triggerData)
        {
            _host?.LoadBlackBoxData(triggerData);
            OwnerParent?.SelectTriggerDataPanelIndex(0);
        }

        public void LoadBlackBoxData(object triggerData)
        {
            _triggerDataListControl?.AddTriggerData(triggerData);

            if (_autoGoToWaveDataFlag)
            {
                _host?.LoadBlackBoxData(triggerData);
                OwnerParent?.SelectTriggerDataPanelIndex(0);
            }
        }

        public override void OnClosed()
        {
            _host?.CloseHostWnd();
            base.OnClosed();
        }
    }
}
