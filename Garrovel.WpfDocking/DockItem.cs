/*
 * ToggleFloating moves the item's content into a new FloatingWindow, which is owned by the item's
 * window and listed in the parent DockControl's FloatingWindows. A second call only closes that
 * window. The Closed handler then unlists the window and moves the content back, so docking again
 * always goes through the window closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garrovel.WpfDocking.Windows.Docking
{
    /// <summary>
    /// An item of a DockControl. Floating, its content sits in a FloatingWindow; closing that window
    /// docks it again.
    /// </summary>
    public class DockItem : ContentControl
    {
        private FloatingWindow _floatingWindow;

        public DockControl DockControl => ItemsControl.ItemsControlFromItemContainer(this) as DockControl;

        public void ToggleFloating()
        {
            if (_floatingWindow != null)
            {
                _floatingWindow.Close();
                return;
            }

            var content = this.Content;
            // The content is detached first because a WPF element can have only one logical
            // parent.
            this.Content = null;
            _floatingWindow = new FloatingWindow
            {
                Content = content,
                Owner = Window.GetWindow(this),
            };
            _floatingWindow.Closed += this.OnFloatingWindowClosed;
            this.DockControl.FloatingWindows.Add(_floatingWindow);
            _floatingWindow.Show();
        }

        private void OnFloatingWindowClosed(object sender, EventArgs e)
        {
            this.DockControl.FloatingWindows.Remove(_floatingWindow);
            var content = _floatingWindow.Content;
            _floatingWindow.Content = null;
            _floatingWindow = null;
            this.Content = content;
        }
    }
}
