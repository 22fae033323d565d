/*
 * Loads the page's XAML and sets a new CmdCh1CustomViewModel as its DataContext, so each page
 * instance gets its own view model.
 */
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    /// <summary>
    /// 通道1自定义指令源页面
    /// </summary>
    public partial class CmdCh1CustomPage : UserControl
    {
        public CmdCh1CustomPage()
        {
            InitializeComponent();
            this.DataContext = new CmdCh1CustomViewModel();
        }
    }
}
