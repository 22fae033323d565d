/*
 * WPF user control code-behind; the constructor just loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class FaultWarnPage : UserControl
    {
        public FaultWarnPage()
        {
            InitializeComponent();
        }
    }
}
