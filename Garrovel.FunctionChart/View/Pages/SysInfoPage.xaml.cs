/*
 * Code-behind for a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class SysInfoPage : UserControl
    {
        public SysInfoPage()
        {
            InitializeComponent();
        }
    }
}
