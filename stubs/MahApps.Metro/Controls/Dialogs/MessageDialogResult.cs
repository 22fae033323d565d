// Stand-in for MahApps.Metro (not served here), written from its callers.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// The button a message dialog was closed with.
    /// </summary>
    public enum MessageDialogResult
    {
        Canceled = -1,
        Negative = 0,
        Affirmative = 1,
        FirstAuxiliary = 2,
        SecondAuxiliary = 3
    }
}
