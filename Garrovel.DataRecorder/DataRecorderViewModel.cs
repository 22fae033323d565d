using Garrovel.UILibrary;
using System.Windows;
using System.Windows.Input;

namespace Garrovel.DataRecorder
{
    /// <summary>
    /// The page's view model: owns the view models of the three sub-pages and passes the module and
    /// the page's lifecycle on to them.
    /// </summary>
    internal class DataRecorderViewModel : ModuleDataContextBase
    {
        private ICommand _switchPageCommand;

        public DataRecorderViewModel()
        {
            ParamSettingViewModel = new ParamSettingViewModel();
            CurveViewModel = new CurveViewModel();
            FileIndexViewModel = new FileIndexViewModel(this);
        }

        internal DataRecorderControl Control { get; set; }
        public ParamSettingViewModel ParamSettingViewModel { get; }
        public CurveViewModel CurveViewModel { get; }
        public FileIndexViewModel FileIndexViewModel { get; }

        private ModuleDataContextBase[] Children => [ParamSettingViewModel, CurveViewModel, FileIndexViewModel];

        /// <summary>
        /// The parameter is the sub-page: "0" parameters, "1" file index, "2" chart.
        /// </summary>
        public ICommand SwitchPageCommand => _switchPageCommand ?? (_switchPageCommand = new RelayCommand<string>(p => SwitchPageView(int.Parse(p))));

        internal virtual void SwitchPageView(int page)
        {
            Control?.SwitchPageView(page);
        }

        /// <summary>
        /// Called from a worker task; the chart is loaded on the UI thread.
        /// </summary>
        internal virtual void LoadBlackBoxData(object continuousData)
        {
            Application.Current.Dispatcher.Invoke(() => CurveViewModel.LoadBlackBoxData(continuousData));
        }

        public override void OnInitialized()
        {
            base.OnInitialized();
            foreach (var child in Children)
            {
                child.ModuleGuid = ModuleGuid;
                child.OnInitialized();
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            foreach (var child in Children)
            {
                child.OnLoaded();
            }
        }

        public override void OnUnloaded()
        {
            foreach (var child in Children)
            {
                child.OnUnloaded();
            }
            base.OnUnloaded();
        }

        public override void OnClosed()
        {
            foreach (var child in Children)
            {
                child.OnClosed();
            }
            ParamSettingViewModel.OnClose();
            FileIndexViewModel.OnClose();
            base.OnClosed();
        }
    }
}
