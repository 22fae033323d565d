/*
 * WPF user control code-behind; its constructor just builds the XAML-declared content.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class QuickDebugPage : UserControl
    {
        public QuickDebugPage()
        {
            InitializeComponent();
        }
    }
}
