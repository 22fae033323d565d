using Garrovel.FunctionChart.View.Pages.CmdSource;
using Prism.Mvvm;

namespace Garrovel.FunctionChart.ViewModel
{
    /// <summary>
    /// View model of the terminal page, which is also its Control.
    /// </summary>
    public class CmdTerminalViewModel : BindableBase
    {
        internal CmdTerminalPage Control { get; set; }
    }
}
