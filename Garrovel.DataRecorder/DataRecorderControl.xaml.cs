/*
 * Shows one of three child pages of the data recorder in ContentContainer: parameter settings (0),
 * file index (1) and curves (2). Each child control is made on first request and bound to the
 * matching child view model of the DataRecorderViewModel that the constructor sets as DataContext.
 * It is then linked back through that view model's Control property. Closing forwards OnClosed to
 * each child created so far.
 */
using Garrovel.UILibrary;
using System.CodeDom.Compiler;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// DataRecorderControl.xaml 的交互逻辑
    /// </summary>
    [PageProperty(PageId = "8B348B9D-9030-499F-9F0C-F14EE4F6DA5E")]
    public partial class DataRecorderControl : ModulePageView
    {
        private ParamSettingControl _paramSettingControl;
        private FileIndexControl _fileIndexControl;
        private CurveControl _curveControl;
        public DataRecorderControl()
        {
            InitializeComponent();

            // The Get methods below create nothing unless DataContext is a DataRecorderViewModel,
            // so this assignment must stay.
            var viewModel = new DataRecorderViewModel();
            viewModel.Control = this;
            DataContext = viewModel;
        }

        public override void OnLoadPage(string moduleGuid)
        {
            base.OnLoadPage(moduleGuid);
            
            // The curve page is shown first, so its CurveControl and chart host are created and
            // placed in the container before the parameter page replaces them about 10 ms later.
            // Dispatcher.Invoke moves that switch from the pool thread back to the UI thread.
            SwitchPageView(2);
            Task.Run(() =>
            {
                Thread.Sleep(10);
                Application.Current.Dispatcher.Invoke(() => { SwitchPageView(0); });
            });
        }

        /// <summary>
        /// An unknown page number, or a child that could not be made, leaves the current content in
        /// place.
        /// </summary>
        internal void SwitchPageView(int page)
        {
            object content = null;
            switch (page)
            {
                case 0:
                    content = GetParamSettingControl(); break;
                case 1:
                    content = GetFileIndexControl(); break;
                case 2:
                    content = GetCurveControl(); break;
            }

            if (content != null)
            {
                ContentContainer.Content = content;
            }
        }

        private object GetParamSettingControl()
        {
            // The control is cached after the first call, so every switch back to this page shows
            // the same instance and its state.
            if(_paramSettingControl == null)
            {
                var viewModel = DataContext as DataRecorderViewModel;
                if(viewModel != null)
                {
                    _paramSettingControl = new ParamSettingControl
                    {
                        DataContext = viewModel.ParamSettingViewModel
                    };

                    viewModel.ParamSettingViewModel.Control = _paramSettingControl;
                }
            }
            return _paramSettingControl;
        }

        private object GetCurveControl()
        {
            if (_curveControl == null)
            {
                var viewModel = DataContext as DataRecorderViewModel;
                if (viewModel != null)
                {
                    _curveControl = new CurveControl
                    {
                        DataContext = viewModel.CurveViewModel
                    };

                    viewModel.CurveViewModel.Control = _curveControl;
                }
            }
            return _curveControl;
        }

        private object GetFileIndexControl()
        {
            if (_fileIndexControl == null)
            {
                var viewModel = DataContext as DataRecorderViewModel;
                if (viewModel != null)
                {
                    _fileIndexControl = new FileIndexControl
                    {
                        DataContext = viewModel.FileIndexViewModel
                    };

                    viewModel.FileIndexViewModel.Control = _fileIndexControl;
                }
            }
            return _fileIndexControl;
        }

        public override void OnClosed()
        {
            base.OnClosed();

            _paramSettingControl?.OnClosed();
            _fileIndexControl?.OnClosed();
            _curveControl?.OnClosed();
        }
    }
}
