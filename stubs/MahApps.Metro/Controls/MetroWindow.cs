// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain window; dialogs shown for it through DialogManager are plain message boxes.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
