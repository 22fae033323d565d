/*
 * Loads the page's XAML and gives each instance its own new CmdCh2AuxViewModel as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdCh2AuxPage : UserControl
    {
        public CmdCh2AuxPage()
        {
            InitializeComponent();
            this.DataContext = new CmdCh2AuxViewModel();
        }

    }
}
