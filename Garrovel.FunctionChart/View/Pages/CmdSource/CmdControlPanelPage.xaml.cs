/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdControlPanelPage : UserControl
    {
        public CmdControlPanelPage()
        {
            InitializeComponent();
        }
    }
}
