// Stand-in for MahApps.Metro (not served here), written from its callers.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
        Negative = 0,
        Affirmative = 1,
    }
}
