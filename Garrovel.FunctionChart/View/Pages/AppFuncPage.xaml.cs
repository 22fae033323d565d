/*
 * A WPF control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;


namespace Garrovel.FunctionChart.View.Pages
{
    /// <summary>
    /// AppFuncPage.xaml 的交互逻辑
    /// </summary>
    public partial class AppFuncPage : UserControl
    {
        public AppFuncPage()
        {
            // XAML-named elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
