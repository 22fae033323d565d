/*
 * Loads the page's XAML, then binds a new CmdCh1AuxViewModel as its DataContext, one per page
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdCh1AuxPage : UserControl
    {
        public CmdCh1AuxPage()
        {
            InitializeComponent();
            this.DataContext = new CmdCh1AuxViewModel();
        }
    }
}
