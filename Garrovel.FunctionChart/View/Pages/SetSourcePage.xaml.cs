/*
 * WPF user control whose constructor only loads the markup-declared layout.
 */
using System.Windows.Controls;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class SetSourcePage : UserControl
    {
        public SetSourcePage()
        {
            InitializeComponent();
        }
    }
}
