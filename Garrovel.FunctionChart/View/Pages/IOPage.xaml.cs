/*
 * WPF user control code-behind whose constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class IOPage : UserControl
    {
        public IOPage()
        {
            InitializeComponent();
        }
    }
}
