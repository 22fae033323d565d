/*
 * WPF user control whose constructor only builds its content from XAML.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class FuncChartPage : UserControl
    {
        public FuncChartPage()
        {
            InitializeComponent();
        }
    }
}
