using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Garrovel.UILibrary
{
    /// <summary>
    /// Base of the dialogs: TitleBar is the element the window is dragged by, and the title bar
    /// buttons in the XAML use OnClose, OnMinimum and OnRestore.
    /// </summary>
    public class WindowBase : MetroWindow
    {
        private UIElement _titleBar;

        public UIElement TitleBar
        {
            get { return _titleBar; }
            set
            {
                _titleBar = value;
                _titleBar.MouseLeftButtonDown += OnTitleBarMouseLeftButtonDown;
            }
        }

        private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        protected void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected void OnMinimum(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        protected void OnRestore(object sender, RoutedEventArgs e)
        {
            this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }
    }
}
