/*
 * Code-behind for a progress window that, as it starts to close, tells its view model to
 * unregister before the base closing logic runs.
 */
#region
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using Prism.Logging;
using Garrovel.CommonLibrary;
using Garrovel.TranslatorLibrary;
using Garrovel.UILibrary;
using Garrovel.ConfigData;
using Garrovel.GlobalizationData;
using Garrovel.ProjectAgent;
using Garrovel.ProjectEventAgent;
using Garrovel.ProjectInterface;
using Garrovel.ProjectData;
using Garrovel.ParamRefreshAgent;
using Garrovel.EthercatCommunicationParam.ViewModels;
#endregion

/// <summary>
///   Garrovel.EthercatCommunicationParam.Views
/// </summary>
namespace Garrovel.EthercatCommunicationParam.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : WindowBase
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The as cast gives null when no DataContext is set or it holds another type, and the
            // null-conditional call then skips UnRegister instead of throwing.
            var viewModel = this.DataContext as ProgressWindowViewModel;
            viewModel?.UnRegister();
            base.OnClosing(e);
        }
    }
}
