/*
 * Code-behind for a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class MotorParamPage : UserControl
    {
        public MotorParamPage()
        {
            InitializeComponent();
        }
    }
}
