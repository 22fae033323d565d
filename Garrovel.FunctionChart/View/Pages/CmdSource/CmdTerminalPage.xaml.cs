/*
 * Code-behind for the terminal command page; it only loads the XAML-defined layout in its
 * constructor and holds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages.CmdSource
{
    public partial class CmdTerminalPage : UserControl
    {
        #region - 构造函数 -
        /// <summary>
        /// 构 造 函 数
        /// </summary>
        public CmdTerminalPage()
        {
            InitializeComponent();
        }
        #endregion
    }
}
