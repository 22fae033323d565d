using System;
using Garrovel.UILibrary;
using System.Windows.Controls;

namespace Garrovel.ParameterList.Views
{
    /// <summary>
    /// UploadSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadSelectWindow : WindowBase
    {
        public UploadSelectWindow()
        {
            this.InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs after the base handler, once the window handle exists and TitleBarPanel is
            // built.
            this.TitleBar = this.TitleBarPanel;
        }
    }

}
