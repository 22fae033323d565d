// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A plain progress bar. Callers only set Value (inherited from RangeBase).
    /// </summary>
    public class MetroProgressBar : ProgressBar
    {
    }
}
