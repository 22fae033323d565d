using System.Windows;

namespace Garrovel.WpfDocking.Windows.Docking
{
    /// <summary>
    /// The window holding a floating DockItem's content.
    /// </summary>
    public class FloatingWindow : Window
    {
    }
}
