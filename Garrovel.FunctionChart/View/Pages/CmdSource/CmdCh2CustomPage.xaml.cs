/*
 * Loads the page's XAML, then sets a freshly created CmdCh2CustomViewModel as DataContext for each
 * page instance.
 */
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdCh2CustomPage : UserControl
    {
        public CmdCh2CustomPage()
        {
            InitializeComponent();
            this.DataContext = new CmdCh2CustomViewModel();
        }

    }
}
