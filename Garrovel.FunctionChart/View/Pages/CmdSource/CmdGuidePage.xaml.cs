using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    /// <summary>
    /// The command source diagram: the channel selectors and the channel 1/2 auxiliary and custom
    /// settings.
    /// </summary>
    public partial class CmdGuidePage : UserControl
    {
        public CmdGuidePage()
        {
            InitializeComponent();
        }
    }
}
