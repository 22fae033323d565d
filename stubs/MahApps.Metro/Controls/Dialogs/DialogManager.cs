// Stand-in for MahApps.Metro (not served here), written from its callers.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows a message for a MetroWindow as a plain WPF message box, queued on the window's
    /// dispatcher so that the caller is not blocked; the task completes when it is closed.
    /// </summary>
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message)
        {
            return window.Dispatcher.InvokeAsync(() =>
            {
                var result = window.IsVisible ? MessageBox.Show(window, message, title) : MessageBox.Show(message, title);
                return result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative;
            }).Task;
        }
    }
}
