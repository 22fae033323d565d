using System.Collections.Generic;
using System.Windows.Controls;

namespace Garrovel.WpfDocking.Windows.Docking
{
    /// <summary>
    /// Holds DockItems and keeps the list of the floating windows its items have open.
    /// </summary>
    public class DockControl : ItemsControl
    {
        public List<FloatingWindow> FloatingWindows { get; } = new List<FloatingWindow>();
    }
}
