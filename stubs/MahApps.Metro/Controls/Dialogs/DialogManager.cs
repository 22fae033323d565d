// Stand-in for MahApps.Metro (not served here), written from its callers.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows message dialogs for a MetroWindow. The stand-in shows a plain WPF message box
    /// owned by the window, queued on the window's dispatcher so the caller is not blocked;
    /// the returned task completes with the button the user chose.
    /// </summary>
    public static class DialogManager
    {
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            MetroDialogSettings used = settings ?? new MetroDialogSettings();
            return window.Dispatcher.InvokeAsync(() => Show(window, title, message, style, used)).Task;
        }

        private static MessageDialogResult Show(MetroWindow window, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            MessageBoxButton buttons;
            switch (style)
            {
                case MessageDialogStyle.AffirmativeAndNegative:
                    buttons = MessageBoxButton.OKCancel;
                    break;
                case MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary:
                case MessageDialogStyle.AffirmativeAndNegativeAndDoubleAuxiliary:
                    buttons = MessageBoxButton.YesNoCancel;
                    break;
                default:
                    buttons = MessageBoxButton.OK;
                    break;
            }

            MessageBoxResult defaultResult = ToMessageBoxResult(settings.DefaultButtonFocus, buttons);
            MessageBoxResult result = window.IsVisible
                ? MessageBox.Show(window, message ?? string.Empty, title ?? string.Empty, buttons, MessageBoxImage.None, defaultResult)
                : MessageBox.Show(message ?? string.Empty, title ?? string.Empty, buttons, MessageBoxImage.None, defaultResult);

            return ToDialogResult(result, buttons);
        }

        private static MessageBoxResult ToMessageBoxResult(MessageDialogResult focus, MessageBoxButton buttons)
        {
            if (buttons == MessageBoxButton.OK)
            {
                return MessageBoxResult.OK;
            }
            if (buttons == MessageBoxButton.OKCancel)
            {
                return focus == MessageDialogResult.Affirmative ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            }
            switch (focus)
            {
                case MessageDialogResult.Affirmative:
                    return MessageBoxResult.Yes;
                case MessageDialogResult.Negative:
                    return MessageBoxResult.No;
                default:
                    return MessageBoxResult.Cancel;
            }
        }

        private static MessageDialogResult ToDialogResult(MessageBoxResult result, MessageBoxButton buttons)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return MessageDialogResult.Affirmative;
                case MessageBoxResult.No:
                    return MessageDialogResult.Negative;
                case MessageBoxResult.Cancel:
                    // OK/Cancel: Cancel is the negative button. Yes/No/Cancel: Cancel is the auxiliary one.
                    return buttons == MessageBoxButton.YesNoCancel ? MessageDialogResult.FirstAuxiliary : MessageDialogResult.Negative;
                default:
                    return MessageDialogResult.Canceled;
            }
        }
    }
}
