/*
 * Hosts a four-entry side navigation: clicks are routed by the clicked Border's Name to
 * NavigateToSubPage, which highlights the matching entry and swaps ContentContainer's content.
 * Sub-pages are created lazily on first visit and cached in fields, so returning to a section
 * reuses the same instance and whatever state it holds. When the host's DataContext is a
 * CmdSourceViewModel, the terminal and keyboard pages get the matching child view model as
 * DataContext and are handed back to it as its Control. The constructor opens the guide section.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Garrovel.FunctionChart.View.Pages.CmdSource;
using Garrovel.FunctionChart.ViewModel;

namespace Garrovel.FunctionChart.View.Pages
{
    public partial class CmdSourcePage : UserControl
    {
        public CmdSourcePage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since navigation uses ContentContainer and the
            // SideNav borders it creates.
            NavigateToSubPage("SideNav_Guide");
        }

        /// <summary>侧边导航点击事件</summary>
        private void SideNav_Click(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            // Only named Border senders navigate; the name doubles as the section key matched in
            // NavigateToSubPage.
            if (border?.Name != null)
            {
                NavigateToSubPage(border.Name);
            }
        }
        internal void NavigateToSubPage(string navName)
        {
            // Before the XAML parts exist nothing happens, not even highlighting.
            if (ContentContainer == null) return;

            // Highlighting runs before the switch, so an unrecognised name clears every highlight
            // but leaves the current content shown.
            UpdateSideNavHighlight(navName);

            switch (navName)
            {
                case "SideNav_Guide":
                    ContentContainer.Content = GetGuidePage();
                    break;
                case "SideNav_Terminal":
                    ContentContainer.Content = GetTerminalPage();
                    break;
                case "SideNav_Keyboard":
                    ContentContainer.Content = GetKeyboardPage();
                    break;
                case "SideNav_ControlPanel":
                    ContentContainer.Content = GetControlPanelPage();
                    break;
            }
        }

        #region 页面缓存

        /// <summary>
        /// Each stays null until its section is first opened, then lives as long as this host.
        /// </summary>
        private CmdGuidePage _guidePage;
        private CmdTerminalPage _terminalPage;
        private CmdKeyboardPage _keyboardPage;
        private CmdControlPanelPage _controlPanelPage;

        private CmdGuidePage GetGuidePage()
        {
            if (_guidePage == null)
                _guidePage = new CmdGuidePage();
            return _guidePage;
        }

        private CmdTerminalPage GetTerminalPage()
        {
            if (_terminalPage == null)
            {
                _terminalPage = new CmdTerminalPage();

                // 绑定 CmdTerminalViewModel 到控制区页面
                if (this.DataContext is CmdSourceViewModel cmdVm)
                {
                    _terminalPage.DataContext = cmdVm.CmdTerminalViewModel;
                    // 接线：终端页面的 CmdTerminalPage 本身就是运控终端控制区
                    cmdVm.CmdTerminalViewModel.Control = _terminalPage;
                }
            }
            return _terminalPage;
        }

        private CmdKeyboardPage GetKeyboardPage()
        {
            if (_keyboardPage == null)
            {
                _keyboardPage = new CmdKeyboardPage();

                if (this.DataContext is CmdSourceViewModel cmdVm)
                {
                    _keyboardPage.DataContext = cmdVm.CmdKeyboardViewModel;
                    // 接线：将 CmdKeyboardPage 注入 CmdKeyboardViewModel 的 Control
                    cmdVm.CmdKeyboardViewModel.Control = _keyboardPage;
                }
            }
            return _keyboardPage;
        }

        /// <summary>
        /// No DataContext is assigned here, unlike the terminal and keyboard pages.
        /// </summary>
        private CmdControlPanelPage GetControlPanelPage()
        {
            if (_controlPanelPage == null)
                _controlPanelPage = new CmdControlPanelPage();
            return _controlPanelPage;
        }

        #endregion

        /// <summary>更新侧边导航高亮</summary>
        private void UpdateSideNavHighlight(string activeName)
        {
            // Parsed on every call; each border gets a new brush, and exactly one is highlighted
            // only when activeName matches one of the four names.
            var activeBg = (Color)ColorConverter.ConvertFromString("#D6E4F0");
            var inactiveBg = Colors.Transparent;

            SideNav_Guide.Background = activeName == "SideNav_Guide"
                ? new SolidColorBrush(activeBg) : new SolidColorBrush(inactiveBg);
            SideNav_Terminal.Background = activeName == "SideNav_Terminal"
                ? new SolidColorBrush(activeBg) : new SolidColorBrush(inactiveBg);
            SideNav_Keyboard.Background = activeName == "SideNav_Keyboard"
                ? new SolidColorBrush(activeBg) : new SolidColorBrush(inactiveBg);
            SideNav_ControlPanel.Background = activeName == "SideNav_ControlPanel"
                ? new SolidColorBrush(activeBg) : new SolidColorBrush(inactiveBg);
        }
    }
}
