using System.Threading;
using Garrovel.UILibrary;

namespace Garrovel.FunctionChart.ViewModel
{
    /// <summary>
    /// View model of the command source page for one module: owns the terminal and keyboard view
    /// models. While the page is loaded, the keyboard values are read from the drive every second.
    /// </summary>
    public class CmdSourceViewModel : ModuleDataContextBase
    {
        private const int RefreshInterval = 1000;
        private Timer _refreshTimer;

        public CmdSourceViewModel()
        {
            this.CmdTerminalViewModel = new CmdTerminalViewModel();
            this.CmdKeyboardViewModel = new CmdKeyboardViewModel(this);
        }

        public CmdTerminalViewModel CmdTerminalViewModel { get; }

        public CmdKeyboardViewModel CmdKeyboardViewModel { get; }

        public override void OnInitialized()
        {
            this.CmdKeyboardViewModel.Refresh();
            _refreshTimer = new Timer(_ => this.CmdKeyboardViewModel.Refresh(), null, RefreshInterval, RefreshInterval);
        }

        public override void OnClosed()
        {
            _refreshTimer?.Dispose();
        }
    }
}
