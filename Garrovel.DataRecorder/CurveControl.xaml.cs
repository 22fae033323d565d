/*
 * Wraps an OscChartHost in a WPF user control. The constructor puts the host in HostContainer,
 * size changes copy the container's actual size onto it, and closing and loading data go straight
 * through to the host.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// CurveControl.xaml 的交互逻辑
    /// </summary>
    public partial class CurveControl : UserControl
    {
        private readonly OscChartHost _host;

        public CurveControl()
        {
            InitializeComponent();

            _host = new OscChartHost();
            HostContainer.Content = _host;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = HostContainer.ActualWidth;
            var height = HostContainer.ActualHeight;
            if (_host != null)
            {
                _host.Width = width;
                _host.Height = height;
            }
        }

        public void OnClosed()
        {
            _host?.CloseHostWnd();
        }

        public void LoadBlackBoxData(object continuousData)
        {
            // Any data already loaded is released before the new data is loaded.
            _host?.ReleaseBlackBoxData();
            _host?.LoadBlackBoxData(continuousData);
        }
    }
}
